/*
 * Keeps the party roster as a list of actor ids that index Globals.game_actors, plus gold and an
 * item-id-to-count table. Member and item lists are rebuilt on each read, so changing them does
 * not change the party; all_dead relies on the base existing_members filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna {
    public class Game_Party : Game_Unit {
        /// <summary>
        /// Cap checked by add_actor; the starting and intro setups assign the list directly and do
        /// not check it.
        /// </summary>
        public static int MAX_MEMBERS = 4;
        public int gold, steps, last_item_id, last_actor_index, last_target_index;
        public List<int> actors;
        public SDictionary<int, int> _items;
        public bool need_refresh;
        public Game_Party() {
            initialize();
        }
        public override void initialize() {
            this.gold              = 0;
            this.steps             = 0;
            this.last_item_id      = 0;
            this.last_actor_index  = 0;
            this.last_target_index = 0;
            this.actors            = new List<int>();
            this._items             = new SDictionary<int,int>();
        }
        internal Game_Actor member(int i) {
            return Globals.game_actors[this.actors[i]];
        }
        internal override RList<Game_Battler> members {
            get {
                var members = new RList<Game_Battler>();
                foreach (var i in actors) members.Add(Globals.game_actors[i]);
                return members;
            }
        }
        /// <summary>
        /// Requires at least one actor; with an empty roster the list index throws.
        /// </summary>
        public Game_Actor hero { get { return Globals.game_actors[this.actors[0]]; } }
        /// <summary>
        /// Only ids whose count is above zero are listed, so items at zero stay in the table but
        /// are hidden here.
        /// </summary>
        internal List<RPG.BaseItem> items {
            get {
                var items = new List<RPG.BaseItem>();
                foreach (var i in _items.Keys) {
                    if (_items[i] > 0) items.Add(Globals.data_items[i]);
                }
                return items;
            }
        }
        public void setup_starting_members() {
            actors = new List<int>(Globals.data_system.party_members);
        }
        public void setup_intro() {
            actors = new List<int>();
            actors.Add(3);
        }
        public void add_actor(int actor_id) {
            // A full party or a duplicate id is ignored, with no player refresh.
            if (actors.Count < MAX_MEMBERS && !actors.Contains(actor_id)) {
                actors.Add(actor_id);
                Globals.game_player.refresh();
            }
        }
        public void remove_actor(int actor_id) {
            // The player is refreshed even when the id was not in the party.
            actors.Remove(actor_id);
            Globals.game_player.refresh();
        }
        public void gain_gold(int n) {
            // Clamped to 0..9999999, so 100 gold minus 250 gives 0, not -150.
            gold = Math.Min(Math.Max(this.gold + n, 0), 9999999);
        }
        public void lose_gold(int n) {
            gain_gold(-n);
        }
        public bool all_dead { get { return existing_members.Count == 0; } }
    }
}
