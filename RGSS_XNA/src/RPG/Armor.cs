/*
 * Armor stores an armor's stat bonuses, four boolean traits and its element and state id arrays,
 * and converts them to and from a binary stream. Writing appends the BaseItem fields, then eight
 * Int32 values, then four booleans, then the two arrays, and reading consumes them in exactly that
 * order. The parameterless constructor leaves every field at its default, while the reader
 * constructor fills all fields from the stream.
 */
using GenericsPlus;

namespace RPG
{
   public class Armor:BaseItem
    {
        public int price;
        public int eva;
        public int atk;
        public int def;
        public int spi;
        public int agi;
        public int maxhp_plus;
        public int maxmp_plus;
        public bool prevent_critical;
        public bool half_mp_cost;
        public bool double_exp_gain;
        public bool auto_hp_recover;
        public int[] element_set;
        public int[] state_set;
        /// <summary>
        /// The base fields must be written before the armor fields because binary_read reads them
        /// first, and any field added here needs a matching read at the same position.
        /// </summary>
        public override void binary_write(System.IO.BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(price);
            bw.Write(eva);
            bw.Write(atk);
            bw.Write(def);
            bw.Write(spi); bw.Write(agi);
            bw.Write(maxhp_plus);
            bw.Write(maxmp_plus);
            bw.Write(prevent_critical);
            bw.Write(half_mp_cost);
            bw.Write(double_exp_gain);
            bw.Write(auto_hp_recover);
            bw.Write(element_set);
             bw.Write(state_set);
        }
        public Armor()
        { }

        public Armor(System.IO.BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// Calls are positional, with no tags, so reading a stream written with a different field
        /// order shifts every later value.
        /// </summary>
        public override void binary_read(System.IO.BinaryReader br)
        {
            base.binary_read(br);
            price = br.ReadInt32();
            eva = br.ReadInt32();
            atk = br.ReadInt32(); def = br.ReadInt32();
            spi = br.ReadInt32(); agi = br.ReadInt32();
            maxhp_plus = br.ReadInt32();
            maxmp_plus = br.ReadInt32();
            prevent_critical = br.ReadBoolean(); half_mp_cost = br.ReadBoolean();
            double_exp_gain = br.ReadBoolean();
            auto_hp_recover = br.ReadBoolean();
            br.Read(ref element_set);
             br.Read(ref state_set);
        }

    }
}
