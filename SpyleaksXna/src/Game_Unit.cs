/*
 * Base for groups of battlers: subclasses supply members, and existing_members and dead_members
 * filter it by the exist and dead flags into a new list each time they are read.
 */
using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna {
    public abstract class Game_Unit {
        internal abstract RList<Game_Battler> members { get; }
        public virtual void initialize() { }
        internal virtual RList<Game_Battler> existing_members {
            get {
                var existing = new RList<Game_Battler>();
                foreach (Game_Battler battler in members) if (battler.exist)	existing.Add(battler);
                return existing;
            }
        }
        internal RList<Game_Battler> dead_members {
            get {
                var dead = new RList<Game_Battler>();
                foreach (Game_Battler battler in members) if (battler.dead)		dead.Add(battler);
                return dead;
            }
        }
    }
}
