/*
 * Keeps progress and options in two binary files in the working directory. Save.rvdata holds one
 * int, the highest level index reached: try_save overwrites it and try_load reads it back, and
 * continue_enabled only checks that the file exists. Options.rvdata holds the fullscreen flag,
 * then a count and int key and value pairs for Controls, then the same for Buttons.
 * try_load_options reads them in the same order.
 */
using System;
using System.IO;
namespace Spyleaks_Xna
{
	internal static class Storage_Helper
	{
		public static void try_save(int level_index)
		{
			Globals.max_level_index = level_index;
			// FileMode.Create truncates any earlier save, so the file always holds exactly the
			// last index written.
			FileStream stream = File.Open("Save.rvdata",FileMode.Create,FileAccess.Write);
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(Globals.max_level_index);
			stream.Close();
		}
        internal static bool continue_enabled()
        {
            return File.Exists("Save.rvdata");
        }
        internal static int try_load()
        {
            // Throws if the file is missing, so continue_enabled should be checked first.
            using (FileStream stream = File.Open("Save.rvdata", FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                // Reads back the 4-byte int written by try_save.
                return br.ReadInt32 ();
            }
        }
        public static void try_save_options()
        {
            FileStream stream = File.Open("Options.rvdata", FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(RunParams.fullscreen);
            // Each count is written before its pairs, so the reader knows how many pairs to read.
            bw.Write(RunParams.Controls.Count);
            foreach (var item in RunParams.Controls)
            {
                bw.Write(item.Key);
                // Enum values are stored as their int values, and the loader casts them back.
                bw.Write((int)item.Value);
            }
            bw.Write(RunParams.Buttons.Count);
            foreach (var item in RunParams.Buttons)
            {
                bw.Write(item.Key);
                bw.Write((int)item.Value);
            }
            bw.Close();
            stream.Close();
        }

        internal static void try_load_options()
        {
            // The file is closed even when a read throws partway.
            using (FileStream stream = File.Open("Options.rvdata", FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                RunParams.fullscreen = br.ReadBoolean();
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var key = br.ReadInt32();
                    var value = (Microsoft.Xna.Framework.Input.Keys)br.ReadInt32();
                    // Assigned by key, so entries read from the file overwrite existing ones while
                    // keys not in the file keep their current values.
                    RunParams.Controls[key] = value;
                }
                count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var key = br.ReadInt32();
                    var value = (Microsoft.Xna.Framework.Input.Buttons)br.ReadInt32();
                    RunParams.Buttons[key] = value;
                }
                br.Close();
            }
        }
	}
}
