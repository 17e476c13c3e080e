using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GenericsPlus;
using RGSS_XNA;
using RPG;
using SystemData = RGSS_XNA.RPG.System;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the placeholder textures and every Data/*.xnb the game loads into the Content folder
    /// given as the first argument. The data is the smallest set with which each part of the game
    /// can be played from the start.
    /// </summary>
    static class Program
    {
        const int FLOOR = 1536, WALL = 1, CRATE = 256 + 1;
        static string root;

        static void Main(string[] args)
        {
            root = args[0];
            // Missing stands in for every other picture. The others have the sizes their layouts
            // read: the title menu, the five level columns, the pause menu and the message back.
            texture("Graphics/Missing", 128, 128);
            texture("Graphics/System/PressStartBack", 640, 48);
            texture("Graphics/System/Title", 640, 360);
            texture("Graphics/System/MessageBack", 440, 104);
            texture("Graphics/Pictures/Start", 172, 136);
            texture("Graphics/Pictures/Level", 600, 336);
            texture("Graphics/Pictures/Pause", 176, 120);

            data("Data/System", "System", system());
            // Actor 0 is read too: a Game_Actor clamps its first HP and MP before it knows its id.
            data("Data/Actors", "Actors", new[] { actor(0, ""), actor(1, "Jules"), actor(2, "Kate"), actor(3, "Jules") });
            data("Data/Animations", "Animations", Enumerable.Range(0, 6).Select(i => i == 0 ? null : animation(i)).ToArray());
            data("Data/CommonEvents", "CommonEvents", new CommonEvent[] { new CommonEvent(), new CommonEvent { name = "Radio", list = L(msg(0, 2, "Radio: a common event speaks.")) } });
            map(1, templates());
            map(84, intro());
            map(61, first_level());
            map(36, level_1_1());
            map(101, shooter_stage());
            map(106, shooter_enemies());
        }

        static SystemData system()
        {
            SystemData s = new SystemData { game_title = "Spyleaks", start_map_id = 61, start_x = 1, start_y = 1 };
            s.elements = s.switches = s.variables = new string[] { "" };
            // Cursor, decision, cancel and buzzer. No sound ships, so they play as silence.
            s.sounds = new[] { "Cursor", "Decision", "Cancel", "Buzzer" }.Select(n => new SE(n, 80)).ToArray();
            s.terms = new SystemData.Terms { new_game = "New Game", @continue = "Continue", shutdown = "Shutdown", game_end = "Quit", to_title = "To Title", cancel = "Cancel" };
            // Empty layers are skipped, the floor lets through and the wall blocks.
            s.passages[0] = 0x10;
            s.passages[FLOOR] = 0x00;
            s.passages[WALL] = 0x0F;
            return s;
        }

        static Actor actor(int id, string name)
        {
            Actor a = new Actor { id = id, name = name, character_name = "$Hero" };
            // Level 1 max HP and MP: the shooter counts hits on 5 HP and fills its laser bar from MP.
            a.parameters[0, 1] = 5;
            a.parameters[1, 1] = 1000;
            return a;
        }

        static Animation animation(int id)
        {
            Animation a = new Animation { id = id, name = "Hit", animation1_name = "Hit", frame_max = 10 };
            // One growing cell per frame: pattern, x, y, zoom, angle, mirror, opacity, blend.
            a.frames = Enumerable.Range(0, 10).Select(i => new Frame { cell_max = 1, cell_data = new Table { sizex = 1, sizey = 8, sizez = 1, data = new[] { 0, 0, 0, 10 + 10 * i, 0, 0, 255, 1 } } }).ToArray();
            a.timings = new[] { new Timing { SE = new SE("Hit", 80), flash_scope = 1 } };
            return a;
        }

        // Templates sit on the 16x16 Map001 at the TileC cell of their id: 1 at (1,0), 64 at (0,8),
        // 65 at (1,8), 132 at (12,0).
        static Map templates()
        {
            Event crate = ev(1, 0, "CRATE", page(0, 1, "$Crate", c(355, "lock_player")));
            return map(16, 16, 0, crate, ev(0, 8, "BULLET", bullet("effect_narcotic_bullet")), ev(1, 8, "BULLET", bullet("effect_jamming_bullet")), ev(12, 0, "SPLIT", enemy(-1, 10, c1(214))));
        }

        // A map bullet flies forward; when it is blocked it hits what is in front and is deleted.
        static Event.Page bullet(string effect)
        {
            Event.Page p = page(4, 1, "!Bullet", c(111, 12, "current_event.move_failed"), c1(355, effect), c1(355, "delete_event"), c1(0), c(412));
            p.move_type = 3;
            p.move_frequency = 6;
            p.move_speed = 5;
            p.move_route = route(true, 12);
            return p;
        }

        // A shooter enemy: behaviour and radius, then what it does once its damage passes a limit.
        static Event.Page enemy(int behaviour, int damage, params EventCommand[] on_hit)
        {
            return page(4, 1, "$Enemy", c(355, "set_shooter_behaviour(" + behaviour + ",12)"), c(111, 12, "current_event.damage(" + damage + ")"), on_hit, c1(0), c(412));
        }

        static Map intro()
        {
            return map(20, 12, 0, ev(0, 0, "INTRO", page(3, 0, "", c(211, 0), c(222), msg(0, 1, "Somewhere, a file has leaked.", "An agent is sent to find it."), c(230, 60), c(221), c(354))));
        }

        static Map first_level()
        {
            Map m = map(20, 12, FLOOR,
                ev(0, 0, "START", page(3, 0, "", c(222), c(123, "A", 0)), self('A', page(0, 0, ""))),
                ev(3, 2, "NPC", page(0, 1, "$Npc", msg(0, 2, "Ready for the mission?"), c(102, new[] { "Yes", "No" }, 2),
                    c(402, 0), msg(1, 2, "Good. The exit is at the bottom right."), c1(0), c(402, 1), msg(1, 2, "Take your time."), c1(0), c(404))),
                ev(2, 4, "AMMO", page(1, 0, "!Ammo", c(122, 41, 41, 0, 0, 3), msg(0, 2, "3 rounds. Shoot with the Shoot key."))),
                ev(12, 4, "GUARD", page(0, 1, "$Guard", msg(0, 2, "Halt!")), self('D', page(0, 0, ""))),
                ev(2, 7, "PICTURE", page(0, 1, "$Sign", c(231, 1, "Photo", 0, 0, 100, 40, 100, 100, 255, 0),
                    c(232, 1, 0, 0, 360, 40, 150, 150, 255, 0, 60, true), c(230, 30), c(235, 1))),
                ev(4, 7, "SCREEN", page(0, 1, "$Sign", c(223, new Tone(-68, -68, 0, 0), 30, true), c(224, new Color(255, 255, 255, 170), 20, true),
                    c(225, 5, 5, 30, true), c(223, new Tone(0, 0, 0, 0), 30, true))),
                ev(6, 7, "TIMER", page(0, 1, "$Sign", c(124, 0, 90))),
                ev(8, 7, "ANIMATION", page(0, 1, "$Sign", c(212, 0, 1), c(213, -1, 1))),
                ev(10, 7, "RADIO", page(0, 1, "$Sign", c(117, 1))),
                ev(14, 1, "EVALUATOR", page(0, 1, "$Sign", c(355, "shoot_event_dir(64,2)"))),
                ev(14, 7, "TRAP", page(0, 1, "$Guard", msg(0, 2, "Caught!"), c(353))),
                ev(15, 10, "EXIT", page(1, 0, "!Door", c(355, "set_level(101)"), c(201, 0, 36, 15, 11, 8))));
            m.data[7, 2, 1] = CRATE;
            return m;
        }

        static Map level_1_1()
        {
            return map(22, 13, FLOOR,
                ev(0, 0, "START", page(3, 0, "", c(222), msg(0, 2, "Level 1-1."), c(123, "A", 0)), self('A', page(0, 0, ""))),
                ev(17, 11, "EXIT", page(1, 0, "!Door", c(201, 0, 101, 10, 9, 8))));
        }

        // The stage runs as a map first, which recovers the party (a restart keeps its HP) and
        // starts the shooter on the same map id; its enemies come from map 106. Switch 21 picks
        // the shooter's page, switch 22 ends it. In the shooter the event is held above the
        // screen: one that drifts off is deleted from the cached map.
        static Map shooter_stage()
        {
            Map m = map(20, 12, 0, ev(0, 0, "STAGE",
                page(3, 0, "", c(222), c(314, 0), c(121, 21, 21, 0), c(355, "setup_shooter")),
                sw(21, page(3, 0, "", c(355, "set_shooter_behaviour(-2,0)"), c(222), c(355, "$game_shootemap.set_target_game_speed(20)"), c(121, 22, 22, 0))),
                sw(22, page(0, 0, ""))));
            m.parallax_name = "Space";
            m.parallax_loop_y = true;
            m.parallax_sy = -8;
            return m;
        }

        // Rows spawn from the bottom up, one every two seconds; row 0 ends the stage.
        static Map shooter_enemies()
        {
            Map m = map(20, 10, 0,
                ev(10, 9, "RING", enemy(4, 20, c1(212, 0, 5), c1(214))),
                ev(8, 7, "GUNNER", enemy(3, 10, c1(214))),
                ev(12, 7, "GUNNER", enemy(3, 10, c1(214))),
                ev(10, 3, "SPLITTER", enemy(0, 20, c1(355, "split_current_event"), c1(214))),
                ev(10, 0, "END", page(3, 0, "", c(355, "set_shooter_behaviour(-2,0)"), c(230, 60), msg(0, 1, "Stage clear!"), c(354))));
            m.data[10, 5, 0] = 256 + 132;
            return m;
        }

        static Event ev(int x, int y, string name, params Event.Page[] pages)
        {
            return new Event { x = x, y = y, name = name, pages = pages };
        }

        static Event.Page page(int trigger, int priority, string character, params object[] list)
        {
            Event.Page p = new Event.Page { trigger = trigger, priority_type = priority, list = L(list) };
            p.graphic.character_name = character;
            return p;
        }

        static Event.Page self(char ch, Event.Page p)
        {
            p.condition.self_switch_valid = true;
            p.condition.self_switch_ch = ch;
            return p;
        }

        static Event.Page sw(int id, Event.Page p)
        {
            p.condition.switch1_valid = true;
            p.condition.switch1_id = id;
            return p;
        }

        // Commands and arrays of commands in order, closed by the code 0 terminator.
        static EventCommand[] L(params object[] items)
        {
            List<EventCommand> list = new List<EventCommand>();
            foreach (object o in items)
                if (o is EventCommand[]) list.AddRange((EventCommand[])o); else list.Add((EventCommand)o);
            list.Add(c(0));
            return list.ToArray();
        }

        // At the bottom in black, or in white at position 1 where the map under it is dark.
        static EventCommand[] msg(int indent, int position, params string[] lines)
        {
            EventCommand[] list = new[] { c(101, "", 0, 0, position) }.Concat(lines.Select(s => c(401, s))).ToArray();
            foreach (EventCommand e in list) e.indent = indent;
            return list;
        }

        static EventCommand c1(int code, params object[] ps)
        {
            EventCommand e = c(code, ps);
            e.indent = 1;
            return e;
        }

        // Each parameter goes into the list of its type, and types names that list, in order.
        static EventCommand c(int code, params object[] ps)
        {
            EventCommand e = new EventCommand { code = code, types = new int[ps.Length] };
            for (int i = 0; i < ps.Length; i++)
            {
                object p = ps[i];
                if (p is int) { e.types[i] = 0; (e.ints = e.ints ?? new RList<int>()).Add((int)p); }
                else if (p is string) { e.types[i] = 2; (e.strings = e.strings ?? new RList<string>()).Add((string)p); }
                else if (p is bool) { e.types[i] = 3; (e.bools = e.bools ?? new RList<bool>()).Add((bool)p); }
                else if (p is string[]) { e.types[i] = 8; (e.arrays = e.arrays ?? new RList<string[]>()).Add((string[])p); }
                else if (p is Color) { e.types[i] = 11; (e.colors = e.colors ?? new RList<Color>()).Add((Color)p); }
                else { e.types[i] = 12; (e.tones = e.tones ?? new RList<Tone>()).Add((Tone)p); }
            }
            return e;
        }

        static MoveRoute route(bool repeat, params int[] codes)
        {
            return new MoveRoute { repeat = repeat, skippable = true, list = codes.Concat(new[] { 0 }).Select(k => new MoveCommand { code = k }).ToArray() };
        }

        // A map of floor tiles walled in on layer 2, or of empty tiles when floor is 0. Events get
        // the ids 1, 2, ... in order.
        static Map map(int width, int height, int floor, params Event[] events)
        {
            Map m = new Map { width = width, height = height };
            m.data = new Table { sizex = width, sizey = height, sizez = 4, data = new int[width * height * 4] };
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    m.data[x, y, 0] = floor;
                    if (floor != 0 && (x == 0 || y == 0 || x == width - 1 || y == height - 1)) m.data[x, y, 2] = WALL;
                }
            for (int i = 0; i < events.Length; i++)
            {
                events[i].id = i + 1;
                m.events[i + 1] = events[i];
            }
            return m;
        }

        static void map(int id, Map m)
        {
            data(string.Format("Data/Map{0:000}", id), "Map", m);
        }

        static void data<T>(string name, string reader, T item) where T : IBinarizable
        {
            xnb(name, "RGSS_XNA.CustomReader_" + reader + ", RGSS_XNA", w => w.Write(item));
        }

        static void data<T>(string name, string reader, T[] items) where T : IBinarizable
        {
            xnb(name, "RGSS_XNA.CustomReader_" + reader + ", RGSS_XNA", w => w.Write(items));
        }

        // One flat texture of premultiplied half-transparent white, so placeholders drawn over each
        // other and white text on them stay visible.
        static void texture(string name, int width, int height)
        {
            xnb(name, "Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553", w =>
            {
                // SurfaceFormat.Color, width, height, one level and its RGBA bytes.
                w.Write(0);
                w.Write(width);
                w.Write(height);
                w.Write(1);
                w.Write(width * height * 4);
                w.Write(Enumerable.Repeat((byte)128, width * height * 4).ToArray());
            });
        }

        // The XNB container: "XNBw", version 5, no flags, the file size, one type reader (7-bit
        // count, name, version), no shared resources, then the object through reader 1.
        static void xnb(string name, string reader, System.Action<BinaryWriter> payload)
        {
            string path = Path.Combine(root, name + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8))
            {
                w.Write(Encoding.ASCII.GetBytes("XNBw"));
                w.Write((byte)5);
                w.Write((byte)0);
                w.Write(0);
                w.Write((byte)1);
                w.Write(reader);
                w.Write(0);
                w.Write((byte)0);
                w.Write((byte)1);
                payload(w);
                w.Seek(6, SeekOrigin.Begin);
                w.Write((int)ms.Length);
                w.Flush();
                File.WriteAllBytes(path, ms.ToArray());
            }
        }
    }
}
