/*
 * Item adds a price, a consumable flag, HP and MP recovery values and a parameter change to
 * UsableItem, and it serialises them after the UsableItem and BaseItem fields.
 */
namespace RPG
{
    public class Item :UsableItem
    {
        public int price;
        public bool consumable = true;
        public int hp_recovery_rate;
        public int hp_recovery;
        public int mp_recovery_rate;
        public int mp_recovery;
        public int parameter_type;
        public int parameter_points;
        /// <summary>
        /// Setting scope to 7 makes a new item count as for_friend, for_one and need_selection in
        /// UsableItem. The remaining assignments repeat the field defaults.
        /// </summary>
        public Item()
        {
            scope = 7;
            price = 0;
            consumable = true;
            hp_recovery_rate = 0;
            hp_recovery = 0;
            mp_recovery_rate = 0;
            mp_recovery = 0;
            parameter_type = 0;
            parameter_points = 0;
        }
        public override void binary_write(System.IO.BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(price);
            bw.Write(consumable);
            bw.Write(hp_recovery_rate);
            bw.Write(hp_recovery);
            bw.Write(mp_recovery_rate);
            bw.Write(mp_recovery);
            bw.Write(parameter_type);
            bw.Write(parameter_points);
        }

        public Item(System.IO.BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// The eight Item fields follow the UsableItem fields in the stream, mirroring
        /// binary_write.
        /// </summary>
        public override void binary_read(System.IO.BinaryReader br)
        {
            base.binary_read(br);
            price = br.ReadInt32();
            consumable = br.ReadBoolean();
            hp_recovery_rate = br.ReadInt32();
            hp_recovery = br.ReadInt32();
            mp_recovery_rate = br.ReadInt32();
            mp_recovery = br.ReadInt32();
            parameter_type = br.ReadInt32();
            parameter_points = br.ReadInt32();
        }
    }
}
