/*
 * Shared base record for items, read from and written to a binary stream in a fixed field order
 * that derived classes can extend by overriding both virtual methods.
 */
using System;
using GenericsPlus;
using System.IO;

namespace RPG
{
    public class BaseItem : IBinarizable
    {
        public int id;
        public int icon_index;
        public int kind;
        public int priority;

        public String name = "";
        public String description = "";
        public String note = "";

        public BaseItem()
        {
            id = 0;
            name = "";
            icon_index = 0;
            description = "";
            note = "";
        }
        /// <summary>
        /// Because binary_read is virtual, a derived override runs here before the derived
        /// constructor's body.
        /// </summary>
        public BaseItem(BinaryReader br)
        {
            binary_read(br);
        }
        public virtual void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            icon_index = br.ReadInt32();
            description = br.ReadString();
            note = br.ReadString();
            kind = br.ReadInt32();
            priority = br.ReadInt32();
        }
        public virtual void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(icon_index);
            bw.Write(description);
            bw.Write(note);
            bw.Write(kind);
            bw.Write(priority);
        }
    }
}
