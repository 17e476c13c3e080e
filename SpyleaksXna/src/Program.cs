/*
 * Shows the launch form first. Only if RunParams.run is set once that form closes does it try to
 * save options and then run the game.
 */
using System;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Spyleaks_Xna
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            RunParams.Setup();
            Application.Run(new LaunchForm());
            if (RunParams.run)
            {
                // Any failure while saving options is swallowed, so the game still starts.
                try{ Storage_Helper.try_save_options(); }
                catch { }
                using (var game = new Spyleaks_Game())
                    game.Run();
            }
        }
    }
}
