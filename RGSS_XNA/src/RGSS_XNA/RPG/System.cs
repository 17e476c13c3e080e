/*
 * Holds the game-wide system settings: title, starting party and position, name tables for
 * elements, switches and variables, vehicle setups, music and sound effects, and UI terms. A new
 * object starts with defaults, and the settings load and save in binary form through BinaryReader
 * and BinaryWriter. Each class here reads and writes its fields in one fixed order, and
 * binary_write must emit exactly the sequence that binary_read consumes. That order differs from
 * the declaration order, so follow the methods, not the field list. Nested objects and arrays go
 * through generic Read(ref) and Write calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using System.IO;
using RPG;
using GenericsPlus;

namespace RGSS_XNA.RPG
{
    public class System : IBinarizable
    {
        public int version_id = 0;
        public int start_x = 0;
        public int start_y = 0;
        public int battler_hue = 0;
        public string game_title = "";
        public int[] party_members = new int[] { 1 };
        /// <summary>
        /// Each default name table has two slots: null at index 0 and an empty string at index 1;
        /// binary_read replaces them.
        /// </summary>
        public string[] elements = new string[] { null, "" };
        public string[] switches = new string[] { null, "" };
        public string[] variables = new string[] { null, "" };
        /// <summary>
        /// Holds 8192 entries by default; binary_read may replace it with the stored table.
        /// </summary>
        public Table passages = new Table(8192);
        public Vehicle boat = new Vehicle();
        public Vehicle ship = new Vehicle();
        public Vehicle airship = new Vehicle();
        public BGM title_bgm = new BGM();
        public BGM battle_bgm = new BGM();
        public ME battle_end_me = new ME();
        public ME gameover_me = new ME();
        /// <summary>
        /// Twenty null slots until binary_read fills the array.
        /// </summary>
        public SE[] sounds = new SE[20];
        /// <summary>
        /// binary_read and binary_write neither read nor write test_battlers, so a System built
        /// from a stream keeps this one null slot.
        /// </summary>
        public TestBattler[] test_battlers = new TestBattler[1];
        public int test_troop_id = 1;
        public int start_map_id = 1;
        public Terms terms = new Terms();
        public string battler_name = "";
        public int edit_map_id = 1;
        /// <summary>
        /// Starting character, position and music for one vehicle, stored in the order name, index,
        /// bgm, map id, x, y.
        /// </summary>
        public class Vehicle : IBinarizable
        {
        	public int character_index = 0;
        	public int start_map_id = 0;
        	public int start_x = 0;
        	public int start_y = 0;
        	public string character_name = "";
            public BGM bgm = new BGM();
            /// <summary>
            /// Builds a vehicle straight from the stream, consuming exactly the fields that
            /// binary_read lists.
            /// </summary>
            public Vehicle(BinaryReader br)
            {
                binary_read(br);
            }
            public void binary_read(BinaryReader br)
            {
                character_name = br.ReadString();
                character_index = br.ReadInt32();
                // Passed by ref, so the helper can put a new BGM in place of the default one.
                br.Read(ref bgm);
                start_map_id = br.ReadInt32();
                start_x = br.ReadInt32();
                start_y = br.ReadInt32();
            }
        	public Vehicle()
        	{
        	    
        	}
            
            /// <summary>
            /// Mirrors binary_read field for field; reordering one side without the other shifts
            /// every later value in the stream.
            /// </summary>
            public void binary_write(BinaryWriter bw)
            {
                bw.Write(character_name);
                bw.Write(character_index);
                bw.Write(bgm);
                bw.Write(start_map_id);
                bw.Write(start_x);
                bw.Write(start_y);
            }
        }
	    public class TestBattler
	    {
		    private int actor_id = 1;
		    private int level = 1;
		    private int weapon_id = 0;
		    private int armor1_id = 0;
		    private int armor2_id = 0;
		    private int armor3_id = 0;
		    private int armor4_id = 0;
	    }
	    /// <summary>
	    /// Thirty-three display strings, each stored in BinaryWriter's length-prefixed string
	    /// format in the order listed.
	    /// </summary>
	    public class Terms : IBinarizable
	    {
		    public string level = "";     // Level
		    public string level_a = "";   // Level (abbr.)
		    public string hp = "";        // HP
		    public string hp_a = "";      // HP (abbr.)
		    public string mp = "";        // MP
		    public string mp_a = "";      // MP (abbr.)
		    public string atk = "";       // ATK
		    public string def = "";       // DEF
		    public string spi = "";       // SPI
		    public string agi = "";       // AGI
		    public string weapon = "";    // Weapon
		    public string armor1 = "";    // Shield
		    public string armor2 = "";    // Head
		    public string armor3 = "";    // Body
		    public string armor4 = "";    // Accessory
		    public string weapon1 = "";   // Right-hand
		    public string weapon2 = "";   // Left-hand
		    public string attack = "";    // Attack
		    public string skill = "";     // Skill
		    public string guard = "";     // Guard
		    public string item = "";      // Item
		    public string equip = "";     // Equip
		    public string status = "";    // Status
		    public string save = "";      // Save
		    public string game_end = "";  // Quit Game
		    public string fight = "";     // Fight
		    public string escape = "";    // Escape
		    public string new_game = "";  // New Game
		    public string @continue = ""; // Continue
		    public string shutdown = "";  // Shut Down
		    public string to_title = "";  // To title
		    public string cancel = "";    // Cancel
		    public string gold = "";      // Gold
            
            /// <summary>
            /// Reading constructor that fills all the strings from the stream at once.
            /// </summary>
            public Terms(BinaryReader br)
            {
                binary_read(br);
            }
            
		    /// <summary>
		    /// Adding a term means inserting it at the same position here and in binary_write; data
		    /// saved in the old layout will then be misread from that point on.
		    /// </summary>
		    public void binary_read(BinaryReader br)
		    {
		        level = br.ReadString();
		        level_a = br.ReadString();
		        hp = br.ReadString();
		        hp_a = br.ReadString();
		        mp = br.ReadString();
		        mp_a = br.ReadString();
		        atk = br.ReadString();
		        def = br.ReadString();
		        spi = br.ReadString();
		        agi = br.ReadString();
		        weapon = br.ReadString();
		        armor1 = br.ReadString();
		        armor2 = br.ReadString();
		        armor3 = br.ReadString();
		        armor4 = br.ReadString();
		        weapon1 = br.ReadString();
		        weapon2 = br.ReadString();
		        attack = br.ReadString();
		        skill = br.ReadString();
		        guard = br.ReadString();
		        item = br.ReadString();
		        equip = br.ReadString();
		        status = br.ReadString();
		        save = br.ReadString();
		        game_end = br.ReadString();
		        fight = br.ReadString();
		        escape = br.ReadString();
		        new_game = br.ReadString();
		        @continue = br.ReadString();
		        shutdown = br.ReadString();
		        to_title = br.ReadString();
		        cancel = br.ReadString();
		        gold = br.ReadString();
		    }
		    public Terms()
		    {
		        
		    }
            
            /// <summary>
            /// Writes in the same order as binary_read; a null field would make BinaryWriter.Write
            /// throw ArgumentNullException, and every default here is an empty string.
            /// </summary>
            public void binary_write(BinaryWriter bw)
            {
                bw.Write(level);    // Level
                bw.Write(level_a);  // Level (abbr.)
                bw.Write(hp);       // HP
                bw.Write(hp_a);     // HP (abbr.)
                bw.Write(mp);       // MP
                bw.Write(mp_a);     // MP (abbr.)
                bw.Write(atk);      // ATK
                bw.Write(def);      // DEF
                bw.Write(spi);      // SPI
                bw.Write(agi);      // AGI
                bw.Write(weapon);   // Weapon
                bw.Write(armor1);   // Shield
                bw.Write(armor2);   // Head
                bw.Write(armor3);   // Body
                bw.Write(armor4);   // Accessory
                bw.Write(weapon1);  // Right-hand
                bw.Write(weapon2);  // Left-hand
                bw.Write(attack);   // Attack
                bw.Write(skill);    // Skill
                bw.Write(guard);    // Guard
                bw.Write(item);     // Item
                bw.Write(equip);    // Equip
                bw.Write(status);   // Status
                bw.Write(save);     // Save
                bw.Write(game_end); // Quit Game
                bw.Write(fight);    // Fight
                bw.Write(escape);   // Escape
                bw.Write(new_game); // New Game
                bw.Write(@continue);// Continue
                bw.Write(shutdown); // Shut Down
                bw.Write(to_title); // To title
                bw.Write(cancel);   // Cancel
                bw.Write(gold);     // Gold
            }
	    }
        /// <summary>
        /// Keeps the field defaults, for creating system data without a stream.
        /// </summary>
        public System()
        {
            
        }
        /// <summary>
        /// Loads everything from the stream; the reader must sit at the start of a record written
        /// by binary_write.
        /// </summary>
        public System(BinaryReader br)
        {
            binary_read(br);
        }
        /// <summary>
        /// Reads the title and version first, then the name tables, passages, vehicles, audio and
        /// sounds, then the starting position, terms, battler name and hue. start_x and start_y
        /// come after start_map_id here, not near the top as declared.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            game_title = br.ReadString();
            version_id = br.ReadInt32();
            // Each ref call lets the helper replace the default array or object with the one read
            // from the stream.
            br.Read(ref party_members);
            br.Read(ref elements);
            br.Read(ref switches);
            br.Read(ref variables);
            br.Read(ref passages);
            br.Read(ref boat);
            br.Read(ref ship);
            br.Read(ref airship);
            br.Read(ref title_bgm);
            br.Read(ref battle_bgm);
            br.Read(ref battle_end_me);
            br.Read(ref gameover_me);
            br.Read(ref sounds);
            // test_troop_id sits between the sound array and the start location, so the plain
            // integers are not grouped together in the stream.
            test_troop_id = br.ReadInt32();
            start_map_id = br.ReadInt32();
            start_x = br.ReadInt32();
            start_y = br.ReadInt32();
            br.Read(ref terms);
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            edit_map_id = br.ReadInt32();
        }
        /// <summary>
        /// Writes in exactly the order binary_read consumes; a field added to one method but not
        /// the other misaligns every value after it.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(game_title);
            bw.Write(version_id);
            bw.Write(party_members);
            bw.Write(elements);
            bw.Write(switches);
            bw.Write(variables);
            bw.Write(passages);
            bw.Write(boat);
            bw.Write(ship);
            bw.Write(airship);
            bw.Write(title_bgm);
            bw.Write(battle_bgm);
            bw.Write(battle_end_me);
            bw.Write(gameover_me);
            bw.Write(sounds);
            bw.Write(test_troop_id);
            bw.Write(start_map_id);
            bw.Write(start_x);
            bw.Write(start_y);
            bw.Write(terms);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(edit_map_id);
        }
	}
}
