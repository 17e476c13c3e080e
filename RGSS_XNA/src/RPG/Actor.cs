/*
 * Game-data record for one actor: field initializers and the parameterless constructor supply
 * defaults and fill a 6-by-100 parameter table, while binary_read and binary_write move the same
 * fields through a binary stream in one fixed order that both methods must keep identical.
 */
using GenericsPlus;
using System.IO;

namespace RPG
{
    public class Actor : IBinarizable
    {
        public int id,class_id = 1,initial_level = 1,exp_basis = 25,exp_inflation = 35;
        public int character_index, weapon_id, face_index, armor1_id, armor2_id, armor3_id, armor4_id;
        public string name = "",character_name = "", face_name = "";
        public RGSS_XNA.Table parameters = new RGSS_XNA.Table(6,100);
        public bool two_swords_style,fix_equipment,auto_battle,super_guard,pharmacology,critical_bonus;

        /// <summary>
        /// Stores six values per level index i at data[p + 6 * i]; each division is integer and
        /// applied after the multiply, so i = 1 gives 450, 90, 16, 16, 22, 22 and i = 10 gives 900,
        /// 180, 27, 27, 45, 45.
        /// </summary>
        public Actor()
        {
            for (int i = 0; i < 100; i++)
            {
                parameters.data[0 + 6 * i] = 400 + i * 50;
                parameters.data[1 + 6 * i] = 80 + i * 10;
                parameters.data[2 + 6 * i] = 15 + i * 5 / 4;
                parameters.data[3 + 6 * i] = 15 + i * 5 / 4;
                parameters.data[4 + 6 * i] = 20 + i * 5 / 2;
                parameters.data[5 + 6 * i] = 20 + i * 5 / 2;
            }
        }
        /// <summary>
        /// Field initializers still run before binary_read, but the per-level fill done by the
        /// parameterless constructor does not.
        /// </summary>
        public Actor(BinaryReader br)
        {
            binary_read(br);
        }
        /// <summary>
        /// Strings are read length-prefixed, as BinaryWriter.Write(string) stores them; reading in
        /// any order other than that of binary_write would shift every later value.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            class_id = br.ReadInt32();
            initial_level = br.ReadInt32();
            exp_basis = br.ReadInt32();
            exp_inflation = br.ReadInt32();
            character_name = br.ReadString();
            character_index = br.ReadInt32();
            face_name = br.ReadString();
            face_index = br.ReadInt32();
            br.Read(ref parameters);
            weapon_id = br.ReadInt32();
            armor1_id = br.ReadInt32();
            armor2_id = br.ReadInt32();
            armor3_id = br.ReadInt32();
            armor4_id = br.ReadInt32();
            two_swords_style = br.ReadBoolean();
            fix_equipment = br.ReadBoolean();
            auto_battle = br.ReadBoolean();
            super_guard = br.ReadBoolean();
            pharmacology = br.ReadBoolean();
            critical_bonus = br.ReadBoolean();
        }
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(class_id);
            bw.Write(initial_level);
            bw.Write(exp_basis);
            bw.Write(exp_inflation);
            bw.Write(character_name);
            bw.Write(character_index);
            bw.Write(face_name);
            bw.Write(face_index);
            bw.Write(parameters);
            bw.Write(weapon_id);
            bw.Write(armor1_id);
            bw.Write(armor2_id);
            bw.Write(armor3_id);
            bw.Write(armor4_id);
            bw.Write(two_swords_style);
            bw.Write(fix_equipment);
            bw.Write(auto_battle);
            bw.Write(super_guard);
            bw.Write(pharmacology);
            bw.Write(critical_bonus);
        }
    }
}
