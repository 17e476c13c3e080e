using System.IO;
using GenericsPlus;

namespace RPG
{
    /// <summary>
    /// A database event called by code 117 or started by its trigger (0 none, 1 autorun, 2
    /// parallel) while switch_id is ON.
    /// </summary>
    public class CommonEvent : IBinarizable
    {
        public string name = "";
        public int trigger;
        public int switch_id = 1;
        public EventCommand[] list = new EventCommand[] { };

        /// <summary>
        /// Field order must match binary_write: name, trigger, switch_id, list.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            name = br.ReadString();
            trigger = br.ReadInt32();
            switch_id = br.ReadInt32();
            br.Read(ref list);
        }
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(name);
            bw.Write(trigger);
            bw.Write(switch_id);
            bw.Write(list);
        }
    }
}
