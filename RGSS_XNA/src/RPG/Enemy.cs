/*
 * Enemy holds one enemy definition: its stats, two drop entries, element and state rank tables, an
 * action list, a note, tags and a few flags. It serialises through a fixed sequence of binary
 * fields. The field initialisers only matter for an Enemy built with the parameterless
 * constructor, because binary_read assigns every field. The nested Action and DropItem classes
 * each have their own read and write methods, which the enemy's methods reach through the
 * GenericsPlus Read(ref) and Write overloads applied to drop_item1, drop_item2 and actions.
 */
using System;
using System.Collections.Generic;
using GenericsPlus;

namespace RPG
{
    public class Enemy : GenericsPlus.IBinarizable
    {
        public int id;
        public string name = "";
        public string battler_name = "";
        public int battler_hue;
        public int maxhp = 10;
        public int maxmp = 10;
        public int atk = 10;
        public int def = 10;
        public int spi = 10;
        public int agi = 10;
        public int hit = 95;
        public int eva = 5;
        public int exp;
        public int gold;
        public int cri;
        public int retribution_factor;
        public int syphon_factor;
        /// <summary>
        /// Each enemy starts with two separate DropItem instances, so changing one drop never
        /// affects the other.
        /// </summary>
        public DropItem drop_item1 = new DropItem();
        public DropItem drop_item2 = new DropItem();
        public bool nomana;
        public bool levitate;
        public bool has_critical;
        public bool hiddenHp;
        /// <summary>
        /// A fresh enemy gets small one-argument rank tables, and reading the enemy replaces them
        /// with whatever tables the stream holds.
        /// </summary>
        public RGSS_XNA.Table element_ranks = new RGSS_XNA.Table(1);
        public RGSS_XNA.Table state_ranks = new RGSS_XNA.Table(1);
        public Action[] actions = new Action[1];
        public string note = "";
        public int priority;
        public int weapon = -1;
        public List<string> tags = new List<string>();



        public Enemy()
        {

        }

        public Enemy(System.IO.BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// The layout is positional, and it does not follow declaration order: weapon, hiddenHp and
        /// priority come after note, and tags come last. binary_write emits the same sequence, so
        /// the two methods must be edited together.
        /// </summary>
        public void binary_read(System.IO.BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            maxhp = br.ReadInt32(); maxmp = br.ReadInt32();
            atk = br.ReadInt32(); def = br.ReadInt32();
            spi = br.ReadInt32(); agi = br.ReadInt32();
            hit = br.ReadInt32(); eva = br.ReadInt32();
            exp = br.ReadInt32(); gold = br.ReadInt32();
            cri = br.ReadInt32(); retribution_factor = br.ReadInt32(); syphon_factor = br.ReadInt32();
            // The ref overloads assign the deserialised objects to these fields, so the defaults
            // from the initialisers are dropped.
            br.Read(ref drop_item1); br.Read(ref drop_item2);
            nomana = br.ReadBoolean(); levitate = br.ReadBoolean(); has_critical = br.ReadBoolean();
            br.Read(ref element_ranks);
            br.Read(ref state_ranks);
            br.Read(ref actions);
            note = br.ReadString();
            // An enemy built without reading keeps weapon at -1, and a read overwrites it with the
            // stored value.
            weapon = br.ReadInt32();
            hiddenHp = br.ReadBoolean();
            priority = br.ReadInt32();
            br.Read(ref tags);
        }
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(maxhp); bw.Write(maxmp);
            bw.Write(atk); bw.Write(def);
            bw.Write(spi); bw.Write(agi);
            bw.Write(hit); bw.Write(eva);
            bw.Write(exp); bw.Write(gold);
            bw.Write(cri); bw.Write(retribution_factor); bw.Write(syphon_factor);
            bw.Write(drop_item1); bw.Write(drop_item2);
            bw.Write(nomana); bw.Write(levitate); bw.Write(has_critical);
            bw.Write(element_ranks);
            bw.Write(state_ranks);
            bw.Write(actions);
            bw.Write(note);
            bw.Write(weapon);
            bw.Write(hiddenHp);
            bw.Write(priority);
            bw.Write(tags);
        }
        /// <summary>
        /// Action has no IBinarizable declaration and no base class, and its seven Int32 fields are
        /// read and written in the same order. Default values apply only to actions built with the
        /// parameterless constructor.
        /// </summary>
        public class Action
        {
            public int kind;
            public int basic;
            public int skill_id = 1;
            public int condition_type;
            public int condition_param1;
            public int condition_param2;
            public int rating = 5;
            public Action()
            {

            }
            public Action(System.IO.BinaryReader br)
            {
                binary_read(br);
            }
            public void binary_read(System.IO.BinaryReader br)
            {
                kind = br.ReadInt32();
                basic = br.ReadInt32();
                skill_id = br.ReadInt32();
                condition_type = br.ReadInt32();
                condition_param1 = br.ReadInt32();
                condition_param2 = br.ReadInt32();
                rating = br.ReadInt32();
            }
            /// <summary>
            /// This is true only when kind equals 1, so every other kind value gives false.
            /// </summary>
            public bool skill()
            {
                return kind == 1;
            }

            internal void binary_write(System.IO.BinaryWriter bw)
            {
                bw.Write(kind);
                bw.Write(basic);
                bw.Write(skill_id);
                bw.Write(condition_type);
                bw.Write(condition_param1);
                bw.Write(condition_param2);
                bw.Write(rating);
            }
        }

        /// <summary>
        /// DropItem always stores all three id fields together with kind and denominator, so the
        /// record keeps the same five-Int32 size whatever kind holds.
        /// </summary>
        public class DropItem : GenericsPlus.IBinarizable
        {
            public int kind;
            public int item_id = 1;
            public int weapon_id = 1;
            public int armor_id = 1;
            public int denominator = 1;
            public DropItem() { }
            public DropItem(System.IO.BinaryReader br)
            {
                this.binary_read(br);
            }
            public void binary_read(System.IO.BinaryReader br)
            {
                kind = br.ReadInt32();
                item_id = br.ReadInt32(); weapon_id = br.ReadInt32();
                armor_id = br.ReadInt32();
                denominator = br.ReadInt32();
            }
            public void binary_write(System.IO.BinaryWriter bw)
            {
                bw.Write(kind);
                bw.Write(item_id); bw.Write(weapon_id);
                bw.Write(armor_id);
                bw.Write(denominator);
            }
        }
    }
}
