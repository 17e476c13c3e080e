/*
 * Exposes command labels read from the loaded system data's terms on every access, so they reflect
 * whatever data is currently loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RGSS_XNA;
using RPG;
using GenericsPlus;

namespace Spyleaks_Xna
{
    static class Vocab
    {
        // Title Screen Specific Commands 
        static internal string new_game         { get { return Globals.data_system.terms.new_game;      } }
        /// <summary>
        /// The @ prefix is needed because continue is a C# keyword.
        /// </summary>
        static internal string @continue        { get { return Globals.data_system.terms.@continue;     } }
        static internal string shutdown         { get { return Globals.data_system.terms.shutdown;      } }
        // Shared Commands
        static internal string game_end         { get { return Globals.data_system.terms.game_end;      } }
        static internal string save             { get { return Globals.data_system.terms.save;          } }
        static internal string to_title         { get { return Globals.data_system.terms.to_title;      } }
        static internal string cancel           { get { return Globals.data_system.terms.cancel;        } }
    }
}
