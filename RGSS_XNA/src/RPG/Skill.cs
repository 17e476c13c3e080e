/*
 * Skill adds an MP cost, a hit value and two message strings to UsableItem, and it appends them
 * after the inherited fields when reading or writing.
 */
using System;

namespace RPG
{
    public class Skill : UsableItem
    {
        public int mp_cost;
        public int hit = 100;
        public string message1 = "";
        public string message2 = "";

        public Skill()
        {

        }

        /// <summary>
        /// This sets only the inherited name and icon_index, so every other field keeps its
        /// default, for example hit at 100.
        /// </summary>
        public Skill(String name, int icon_indx)
        {
            this.name = name;
            icon_index = icon_indx;
        }


        public Skill(System.IO.BinaryReader br)
        {
            binary_read(br);
        }
        public override void binary_read(System.IO.BinaryReader br)
        {
            base.binary_read(br);
            mp_cost = br.ReadInt32();
            hit = br.ReadInt32();
            message1 = br.ReadString();
            message2 = br.ReadString();
        }

        public override void binary_write(System.IO.BinaryWriter bw)
        {
          base.binary_write(bw);
          bw.Write(mp_cost);
          bw.Write(hit);
          bw.Write(message1);
          bw.Write(message2);
        }

        ///Custom code: Empty skill
        public bool isEmptySkill()
        {
            // A name that is exactly " - EMPTY - " or the empty string counts as empty.
            return name == " - EMPTY - " || name == "";
        }
    }
}
