/*
 * UsableItem extends BaseItem with targeting, occasion, damage-formula fields and three id arrays.
 * It serialises them after the base fields in a fixed order that Item and Skill then extend. A set
 * of read-only properties classifies the item by checking whether scope or occasion falls in a
 * fixed list of codes, so several properties can be true at once, for example scope 3 gives
 * for_opponent, for_one, dual and need_selection. A scope of 0 makes every scope property false.
 */
using System;
using System.Linq;
using GenericsPlus;

namespace RPG
{
    public class UsableItem: BaseItem
    {
        public int scope;
        public int occasion;
        public int speed;
        public int animation_id;
        public int common_event_id;

        public int base_damage;
        /// <summary>
        /// The variance and the four multiplier fields are floats, and they are stored as
        /// single-precision values through ReadSingle and the matching float writes.
        /// </summary>
        public float variance = 20;
        public float atk_f;
        public float spi_f;
        public float def_f;
        public float agi_f;
        public bool physical_attack;
        public bool damage_to_mp;
        public bool absorb_damage;
        public bool ignore_defense;

        public int[] element_set;
        public int[] plus_state_set;
        public int[] minus_state_set;
        public UsableItem() { }

        public UsableItem(System.IO.BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// After the base fields come five Int32 values, base_damage, five floats, four booleans
        /// and then the three arrays, and binary_write must keep that same sequence.
        /// </summary>
        public override void binary_read(System.IO.BinaryReader br)
        {
            base.binary_read(br);
            scope = br.ReadInt32();
            occasion = br.ReadInt32();
            speed = br.ReadInt32();
            animation_id = br.ReadInt32();
            common_event_id = br.ReadInt32();
            base_damage = br.ReadInt32();
            variance = br.ReadSingle();
            atk_f = br.ReadSingle();
            spi_f = br.ReadSingle();
            def_f = br.ReadSingle();
            agi_f = br.ReadSingle();
            physical_attack = br.ReadBoolean();
            damage_to_mp = br.ReadBoolean();
            absorb_damage = br.ReadBoolean();
            ignore_defense = br.ReadBoolean();
            br.Read(ref element_set);
            br.Read(ref plus_state_set);
            br.Read(ref minus_state_set);
        }

        public override void binary_write(System.IO.BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(scope); bw.Write(occasion);
            bw.Write(speed); bw.Write(animation_id);
            bw.Write(common_event_id);
            bw.Write(base_damage); bw.Write(variance);
            bw.Write(atk_f); bw.Write(spi_f); 
            bw.Write(def_f); bw.Write(agi_f);
            bw.Write(physical_attack); bw.Write(damage_to_mp);
            bw.Write(absorb_damage); bw.Write(ignore_defense);

            bw.Write(element_set);
            bw.Write(plus_state_set);
            bw.Write(minus_state_set);
        }

        /// <summary>
        /// Opponent scopes are 1 through 6 and friend scopes are 7 through 11, so these two
        /// properties are never true together. Each access allocates a new array and searches it
        /// with LINQ Contains.
        /// </summary>
        public bool for_opponent
        {
            get { return (new int[] { 1, 2, 3, 4, 5, 6 }).Contains(scope); }
        }
        public bool for_friend
        {
            get { return (new int[] { 7, 8, 9, 10, 11 }).Contains(scope); }
        }
        public bool for_dead_friend
        {
            get { return (new int[] { 9, 10 }).Contains(scope); }
        }
        public bool for_user
        {
            get { return (new int[] { 11 }).Contains(scope); }
        }
        /// <summary>
        /// Counts overlap with the random flag, so scope 5 gives for_opponent, for_two and
        /// for_random all true, while scope 11 gives for_friend, for_one and for_user.
        /// </summary>
        public bool for_one
        {
            get { return (new int[] { 1, 3, 4, 7, 9, 11 }).Contains(scope); }
        }
        public bool for_two
        {
            get { return (new int[] { 5 }).Contains(scope); }
        }
        public bool for_three
        {
            get { return (new int[] { 6 }).Contains(scope); }
        }

        public bool for_random
        {
            get { return (new int[] { 4, 5, 6 }).Contains(scope); }
        }
        public bool for_all
        {
            get { return (new int[] { 2, 8, 10 }).Contains(scope); }
        }
        public bool dual
        {
            get { return (new int[] { 3 }).Contains(scope); }
        }
        /// <summary>
        /// Random single scope 4 and the user scope 11 are single-target scopes that do not need a
        /// selection.
        /// </summary>
        public bool need_selection
        {
            get { return (new int[] { 1, 3, 7, 9 }).Contains(scope); }
        }
        /// <summary>
        /// Occasion 0 allows both battle and menu use, 1 allows battle only, 2 allows menu only,
        /// and any other value allows neither.
        /// </summary>
        public bool battle_ok
        {
            get { return (new int[] { 0, 1 }).Contains(occasion); }
        }
        public bool menu_ok
        {
            get { return (new int[] { 0, 2 }).Contains(occasion); }
        }
    }
}
