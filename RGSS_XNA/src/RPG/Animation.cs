/*
 * Holds one animation, its frames of cell data and its timed sound and flash effects, each with a
 * binary form. Every type writes its fields in a fixed order and reads them back in exactly that
 * order, so a change to one method must be mirrored in its partner, or every later field is
 * misread. Animation nests the other two types: it writes its scalar fields, then the frames
 * array, then the timings array, each through the reader's and writer's Read(ref ...) and Write
 * overloads.
 */
using System.IO;
using GenericsPlus;
using RGSS_XNA;

namespace RPG
{
    public class Animation : IBinarizable
    {
        public int id = 0;
        public string name = "";
        public string animation1_name = "";
        public int animation1_hue = 0;
        public string animation2_name = "";
        public int animation2_hue = 0;
        public int position = 1;
        public int frame_max = 1;
        /// <summary>
        /// Starts as a one-slot array whose only element is null. timings starts as null until
        /// read.
        /// </summary>
        public Frame[] frames = new Frame[1];
        public Timing[] timings;

        public Animation() { }

        /// <summary>
        /// Builds the object directly from the stream in binary_read's field order.
        /// </summary>
        public Animation(BinaryReader br) { binary_read(br); }

        #region IBinarizable Members

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            animation1_name = br.ReadString();
            animation1_hue = br.ReadInt32();
            animation2_name = br.ReadString();
            animation2_hue = br.ReadInt32();
            position = br.ReadInt32();
            frame_max = br.ReadInt32();
            // Frames and timings come last and in this order, matching binary_write.
            br.Read(ref frames);
            br.Read(ref timings);
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(animation1_name);
            bw.Write(animation1_hue);
            bw.Write(animation2_name);
            bw.Write(animation2_hue);
            bw.Write(position);
            bw.Write(frame_max);
            bw.Write(frames);
            bw.Write(timings);
        }

        #endregion
    }

    public class Frame : IBinarizable
    {
        public int cell_max = 0;
        /// <summary>
        /// Defaults to a 0 by 0 table.
        /// </summary>
        public Table cell_data = new Table(0, 0);

        public Frame() { }

        /// <summary>
        /// Reads cell_max first, then the table, as binary_write writes them.
        /// </summary>
        public Frame(BinaryReader br) { binary_read(br); }

        #region IBinarizable Members

        public void binary_read(BinaryReader br)
        {
            cell_max = br.ReadInt32();
            br.Read(ref cell_data);
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(cell_max);
            bw.Write(cell_data);
        }
        #endregion
    }

    public class Timing : IBinarizable
    {

        public int frame = 0;
        public RPG.SE SE;
        public int flash_scope = 0;
        public Color flash_color = new Color(255F, 255F, 255F, 255F);
        public int flash_duration = 5;

        public Timing() { }

        public Timing(BinaryReader br) { binary_read(br); }
        
        #region IBinarizable Members

        public void binary_read(BinaryReader br)
        {
            frame = br.ReadInt32();
            // The sound effect sits between frame and flash_scope in both directions, and is read
            // into the field through a ref.
            br.Read(ref this.SE);
            flash_scope = br.ReadInt32();
            br.Read(ref flash_color);
            flash_duration = br.ReadInt32();
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(frame);
            bw.Write(SE);
            bw.Write(flash_scope);
            bw.Write(flash_color);
            bw.Write(flash_duration);
        }

        #endregion
    }
}
