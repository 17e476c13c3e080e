/*
 * Weapon stores a weapon's animation id, price, hit rate, stat and bonus values, four combat
 * flags, and its element and state id arrays, and it serialises them after the BaseItem fields.
 * The binary layout is fifteen Int32 values, then four booleans, then the two arrays through the
 * GenericsPlus overloads. Its layout starts with animation_id and uses hit where Armor uses eva,
 * so weapon and armor records are not interchangeable even though many field names match.
 */
using GenericsPlus;

namespace RPG
{
    public class Weapon : BaseItem
    {
        public int animation_id;
        public int price;
        public int hit = 95;
        public int atk;
        public int def;
        public int spi;
        public int agi;
        public int maxhp_plus;
        public int maxmp_plus;
        public int eva_plus;
        public int dmg_plus;
        public int cri_plus;
        public int mdmg_plus;
        public int ini_plus;
        public int res_plus;
        public bool two_handed;
        public bool fast_attack;
        public bool dual_attack;
        public bool critical_bonus;
        public int[] element_set;
        public int[] state_set;
        public Weapon() { }
        /// <summary>
        /// The bonus fields are interleaved two to a line, but the sequence is animation_id, price,
        /// hit, atk, def, spi, agi, maxhp_plus, maxmp_plus, eva_plus, dmg_plus, cri_plus,
        /// mdmg_plus, ini_plus and res_plus, which binary_read mirrors.
        /// </summary>
        public override void binary_write(System.IO.BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(animation_id);
            bw.Write(price);
            bw.Write(hit); bw.Write(atk);
            bw.Write(def); bw.Write(spi);
            bw.Write(agi); bw.Write(maxhp_plus); 
            bw.Write(maxmp_plus); bw.Write(eva_plus);
            bw.Write(dmg_plus); bw.Write(cri_plus);
            bw.Write(mdmg_plus); bw.Write(ini_plus);
            bw.Write(res_plus); bw.Write(two_handed);
            bw.Write(fast_attack); bw.Write(dual_attack);
            bw.Write(critical_bonus);
            bw.Write(element_set);
            bw.Write(state_set);
        }

        public Weapon(System.IO.BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// The fifteenth Int32, res_plus, is read on the same line as the first boolean,
        /// two_handed. Keeping this boundary in step with binary_write is what keeps the four flags
        /// and both arrays aligned.
        /// </summary>
        public override void binary_read(System.IO.BinaryReader br)
        {
          base.binary_read(br);
            animation_id = br.ReadInt32();
            price = br.ReadInt32();
            hit = br.ReadInt32(); atk = br.ReadInt32();
            def = br.ReadInt32(); spi = br.ReadInt32();
            agi = br.ReadInt32(); maxhp_plus = br.ReadInt32();
            maxmp_plus = br.ReadInt32(); eva_plus = br.ReadInt32();
            dmg_plus = br.ReadInt32(); cri_plus = br.ReadInt32();
            mdmg_plus = br.ReadInt32(); ini_plus = br.ReadInt32();
            res_plus = br.ReadInt32(); two_handed = br.ReadBoolean();
            fast_attack = br.ReadBoolean(); dual_attack = br.ReadBoolean();
            critical_bonus = br.ReadBoolean();
            br.Read(ref element_set);
            br.Read(ref state_set);
        }
    }
}
