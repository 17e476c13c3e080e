/*
 * Stores one character class and converts it to and from a binary stream. binary_write and
 * binary_read share one field order that differs from the declaration order: id, position, the
 * weapon and armor id arrays, the two names, the validity flag, the two rank tables, then the
 * learnings.
 */
using System.IO;
using RGSS_XNA;
using GenericsPlus;

namespace RPG
{
    public class Class : IBinarizable
    {
        public int id;
        public string name = "";
        public int position;
        public string skill_name = "";
        public bool skill_name_valid;
        public int[] weapon_set;
        public int[] armor_set;
        public Table element_ranks = new Table(1);
        public Table state_ranks = new Table(1);
        public Learning[] learnings;

        /// <summary>
        /// Leaves weapon_set, armor_set and learnings null.
        /// </summary>
        public Class() { }


        #region IBinarizable Members

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(position);
            bw.Write(weapon_set);
            bw.Write(armor_set);
            bw.Write(name);
            bw.Write(skill_name);
            bw.Write(skill_name_valid);
            bw.Write(element_ranks);
            bw.Write(state_ranks);
            bw.Write(learnings);
        }

        #endregion

        /// <summary>
        /// Reading constructor; fills every field through binary_read.
        /// </summary>
        public Class(BinaryReader br) { binary_read(br); }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            position = br.ReadInt32();
            br.Read(ref weapon_set);
            br.Read(ref armor_set);
            name = br.ReadString();
            skill_name = br.ReadString();
            skill_name_valid = br.ReadBoolean();
            br.Read(ref element_ranks);
            br.Read(ref state_ranks);
            br.Read(ref learnings);
        }
    }
}
