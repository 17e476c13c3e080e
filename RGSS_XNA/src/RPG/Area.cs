/*
 * Holds one area record (an id, a name, a map_id, a rectangle, encounter_list, an order value and
 * an expected level) and reads or writes it through IBinarizable. binary_write and binary_read use
 * the same field order, so a record written by one reads back with the other. Changing either
 * order breaks stored data.
 */
using GenericsPlus;
using Microsoft.Xna.Framework;
using System.IO;

namespace RPG
{
    public class Area : IBinarizable
    {
        public int id;
        public string name = "";
        public int map_id;
        public Rectangle rect = new Rectangle(0,0,0,0);
        public int[] encounter_list;
        public int expected_level = 1;

        public int order;

        /// <summary>
        /// Layout: int id, length-prefixed string name, int map_id, the rect's X, Y, Width and
        /// Height, then an int count followed by that many ints, then order and expected_level.
        /// encounter_list must be set first, because the default constructor leaves it null. A list
        /// {3, 7} writes 2, 3, 7.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(map_id);
            bw.Write(rect.X);
            bw.Write(rect.Y);
            bw.Write(rect.Width);
            bw.Write(rect.Height);
            bw.Write(encounter_list.Length);
            foreach(int n in encounter_list)
            {
                bw.Write(n);
            }
            bw.Write(order);
            bw.Write(expected_level);
        }

        public Area()
        {

        }

        /// <summary>
        /// Fills every field from the reader at construction, consuming one whole record.
        /// </summary>
        public Area(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            map_id = br.ReadInt32();
            rect = new Rectangle();
            rect.X = br.ReadInt32();
            rect.Y = br.ReadInt32();
            rect.Width = br.ReadInt32();
            rect.Height = br.ReadInt32();
            // The count sizes the array before the elements are read; a count of 0 gives an empty
            // array rather than null.
            int size = br.ReadInt32();
            encounter_list = new int[size];
            for(int i = 0; i < encounter_list.Length; i++)
            {
                encounter_list[i] = br.ReadInt32();
            }
            // order is read before expected_level to mirror binary_write, not the declaration
            // order.
            order = br.ReadInt32();
            expected_level = br.ReadInt32();
        }
    }
}
