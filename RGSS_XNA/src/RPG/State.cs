/*
 * Holds one status condition's settings and converts them to and from a binary stream. binary_read
 * and binary_write share one field order, grouped by type rather than by declaration: the ten
 * integers, the element and state id arrays, six flags, then the name, the four messages and the
 * note. Any change to one method has to be mirrored in the other, or every field after it shifts.
 */
using System.IO;
using RGSS_XNA;
using GenericsPlus;

namespace RPG
{
    public class State : IBinarizable
    {
        public int id = 0;

        /// <summary>
        /// Declared second but stored after all the flags, just before message1.
        /// </summary>
        public string name = "";

        public int icon_index = 0;

        public int restriction = 0;

        public int priority = 5;

        public int hold_turn = 0;

        public int auto_release_prob = 0;

        public int atk_rate = 100;

        public int def_rate = 100;

        public int spi_rate = 100;

        public int agi_rate = 100;

        /// <summary>
        /// Declared before the arrays but stored as the fifth of the six flags, after
        /// reduce_hit_ratio.
        /// </summary>
        public bool battle_only = true;

        /// <summary>
        /// Both id arrays stay null when the parameterless constructor is used.
        /// </summary>
        public int[] element_set;

        public int[] state_set;

        public bool nonresistance = false;

        public bool offset_by_opposite = false;

        public bool slip_damage = false;

        public bool reduce_hit_ratio = false;

        public bool release_by_damage = false;

        public string message1 = "";

        public string message2 = "";

        public string message3 = "";

        public string message4 = "";

        public string note = "";

        public State() { }

        /// <summary>
        /// Reads every field from the stream, overwriting the defaults above.
        /// </summary>
        public State(BinaryReader br)
        {
            binary_read(br);
        }

        #region IBinarizable Members

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            icon_index = br.ReadInt32();
            restriction = br.ReadInt32();
            priority = br.ReadInt32();
            hold_turn = br.ReadInt32();
            auto_release_prob = br.ReadInt32();
            atk_rate = br.ReadInt32();
            def_rate = br.ReadInt32();
            spi_rate = br.ReadInt32();
            agi_rate = br.ReadInt32();
            // The two arrays sit between the integers and the flags in both directions.
            br.Read(ref element_set);
            br.Read(ref state_set);
            nonresistance = br.ReadBoolean();
            offset_by_opposite = br.ReadBoolean();
            slip_damage = br.ReadBoolean();
            reduce_hit_ratio = br.ReadBoolean();
            battle_only = br.ReadBoolean();
            release_by_damage = br.ReadBoolean();
            name = br.ReadString();
            message1 = br.ReadString();
            message2 = br.ReadString();
            message3 = br.ReadString();
            message4 = br.ReadString();
            note = br.ReadString();
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(icon_index);
            bw.Write(restriction);
            bw.Write(priority);
            bw.Write(hold_turn);
            bw.Write(auto_release_prob);
            bw.Write(atk_rate);
            bw.Write(def_rate);
            bw.Write(spi_rate);
            bw.Write(agi_rate);
            bw.Write(element_set);
            bw.Write(state_set);
            bw.Write(nonresistance);
            bw.Write(offset_by_opposite);
            bw.Write(slip_damage);
            bw.Write(reduce_hit_ratio);
            bw.Write(battle_only);
            bw.Write(release_by_damage);
            bw.Write(name);
            bw.Write(message1);
            bw.Write(message2);
            bw.Write(message3);
            bw.Write(message4);
            bw.Write(note);
        }

        #endregion
    }
}
