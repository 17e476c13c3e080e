using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna {
    /// <summary>
    /// Base for groups of battlers. Subclasses supply members; the filtered lists below are rebuilt
    /// on every access, so callers get a fresh list each time.
    /// </summary>
    public abstract class Game_Unit {
        internal abstract RList<Game_Battler> members { get; }
        public virtual void initialize() { }
        internal virtual RList<Game_Battler> existing_members {
            get {
                var new_ = new RList<Game_Battler>();
                foreach (Game_Battler i in members) if (i.exist)	new_.Add(i);
                return new_;
            }
        }
        internal RList<Game_Battler> dead_members {
            get {
                var new_ = new RList<Game_Battler>();
                foreach (Game_Battler i in members) if (i.dead)		new_.Add(i);
                return new_;
            }
        }
    }
}
