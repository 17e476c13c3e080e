/*
 * One skill learned at a given level, stored as two integers: level first, then skill_id.
 */
using System.IO;
using RGSS_XNA;
using GenericsPlus;

namespace RPG
{
    public class Learning : IBinarizable
    {
        public int level = 1;

        public int skill_id = 1;

        /// <summary>
        /// This is the only constructor, so a Learning is built from a stream.
        /// </summary>
        public Learning(BinaryReader br) { binary_read(br); }

        #region IBinarizable Members

        public void binary_read(BinaryReader br)
        {
            level = br.ReadInt32();
            skill_id = br.ReadInt32();
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(level);
            bw.Write(skill_id);
        }

        #endregion
    }
}
