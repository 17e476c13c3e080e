/*
 * Represents a party member whose data comes from the database entry at
 * Globals.data_actors[actor_id]. The constructor zeroes hp and mp through the base initialize,
 * then setup copies the name and graphics and restores hp and mp to their maxima. Max hp and max
 * mp are read live from the actor's parameter table, so a change there changes the caps at once.
 * The overridden hp and mp setters clamp like the base class but also flag the party for refresh
 * when the stored value changes.
 */
using System;
using RGSS_XNA;
using RPG;
namespace Spyleaks_Xna
{
    public class Game_Actor : Game_Battler
    {
        public string character_name;
        public int character_index;
        public string face_name;
        public int face_index;
        private int actor_id;
		/// <summary>
		/// True while immunity_timer is above zero; setting true starts the timer at 45 and setting
		/// false clears it.
		/// </summary>
		public override bool immune
		{
			get 
			{ 
			return this.immunity_timer > 0;
			}			
			set
			{
					if(value)
						immunity_timer = 45;
					else
						immunity_timer = 0;
			}
		}
        public override int mp
        {
            get
            {
                return this._mp;
            }
            set
            {
                int last_mp = this._mp;
                // Clamped into 0..maxmp: with maxmp 30, writing 45 stores 30 and writing -4 stores
                // 0.
                this._mp = Math.Max(Math.Min(value, this.maxmp), 0);
                // The party refresh is requested only on a real change, so writing the current
                // value again (for example hp at max being set to max) triggers nothing.
                if (last_mp != this._mp)
                {
                    Globals.game_party.need_refresh = true;
                }
            }
        }
        public override int hp
        {
            get
            {
                return this._hp;
            }
            set
            {
                int last_hp = this._hp;
                this._hp = Math.Max(Math.Min(value, this.maxhp), 0);
                if (last_hp != this._hp)
                {
                    Globals.game_party.need_refresh = true;
                }
            }
        }
        public Game_Actor(int actor_id)
        {
            this.initialize();
            this.setup(actor_id);
			// Set after setup so a freshly built actor always starts without immunity.
			immunity_timer = 0;
        }
        public void setup(int actor_id)
        {
            Actor a = Globals.data_actors[actor_id];
            this.actor_id = actor_id;
            this.name = a.name;
            this.character_name = a.character_name;
            this.character_index = a.character_index;
            this.face_name = a.face_name;
            this.face_index = a.face_index;
            this.recover_all();
        }
        public bool is_actor
        {
            get
            {
                return true;
            }
        }
        public int id
        {
            get
            {
                return this.actor_id;
            }
        }
        public int index
        {
            get
            {
                // Compares by reference, so this is the actor's position in the party member list,
                // or -1 when it is not a member.
                return Globals.game_party.members.FindIndex((Game_Battler b) =>
                    {
                        return b == this;
                    });
            }
        }
        public Actor actor
        {
            get
            {
                return Globals.data_actors[this.actor_id];
            }
        }
        public override int base_maxhp
        {
            get
            {
                // Row 0 of the parameter table feeds max hp and row 1 feeds max mp, both from
                // column 1.
                return this.actor.parameters[0, 1];
            }
        }
        public override int base_maxmp
        {
            get
            {
                return this.actor.parameters[1, 1];
            }
        }
        /// <summary>
        /// Only the displayed graphics change here; a later setup call copies them back from the
        /// database entry.
        /// </summary>
        public void set_graphic(string character_name, int character_index, string face_name, int face_index)
        {
            this.character_name = character_name;
            this.character_index = character_index;
            this.face_name = face_name;
            this.face_index = face_index;
        }
        public bool use_sprite
        {
            get
            {
                return false;
            }
        }
    }
}
