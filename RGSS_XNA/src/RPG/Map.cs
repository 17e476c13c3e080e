using System.IO;
using GenericsPlus;
using RGSS_XNA;

namespace RPG
{
    /// <summary>
    /// A map: its size, scrolling, music, parallax, the tile Table (x, y, layer) and its events by
    /// id.
    /// </summary>
    public class Map : IBinarizable
    {
        public int width, height;
        public int scroll_type;
        public bool disable_dashing;
        public bool autoplay_bgm, autoplay_bgs;
        public BGM bgm = new BGM();
        public BGS bgs = new BGS();
        public string parallax_name = "";
        public bool parallax_loop_x, parallax_loop_y;
        public int parallax_sx, parallax_sy;
        public Table data = new Table();
        public RDictionary<int, Event> events = new RDictionary<int, Event>();

        /// <summary>
        /// Field order must match binary_write: the scalars and music, the parallax, then data and
        /// events.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            width = br.ReadInt32();
            height = br.ReadInt32();
            scroll_type = br.ReadInt32();
            disable_dashing = br.ReadBoolean();
            autoplay_bgm = br.ReadBoolean();
            br.Read(ref bgm);
            autoplay_bgs = br.ReadBoolean();
            br.Read(ref bgs);
            parallax_name = br.ReadString();
            parallax_loop_x = br.ReadBoolean();
            parallax_loop_y = br.ReadBoolean();
            parallax_sx = br.ReadInt32();
            parallax_sy = br.ReadInt32();
            br.Read(ref data);
            br.Read(ref events);
        }
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(width);
            bw.Write(height);
            bw.Write(scroll_type);
            bw.Write(disable_dashing);
            bw.Write(autoplay_bgm);
            bw.Write(bgm);
            bw.Write(autoplay_bgs);
            bw.Write(bgs);
            bw.Write(parallax_name);
            bw.Write(parallax_loop_x);
            bw.Write(parallax_loop_y);
            bw.Write(parallax_sx);
            bw.Write(parallax_sy);
            bw.Write(data);
            bw.Write(events);
        }

        /// <summary>
        /// Drops the events made at run time (temp), leaving the ones the map was loaded with.
        /// </summary>
        public void clear_temp()
        {
            events.Remove_if((Event e) => e.temp);
        }

        public void OptimizeCommonEvents(CommonEvent[] common_events)
        {
            foreach (Event e in events.Values)
                e.OptimizeCommonEvents(common_events);
        }

        public int getValue(int x, int y, int layer)
        {
            return data.getValue(x, y, layer);
        }
    }
}
