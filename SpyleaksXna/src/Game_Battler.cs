/*
 * Holds the hp and mp shared by all battlers, clamped by their setters into 0..maxhp and 0..maxmp.
 * maxhp and maxmp pass through to base_maxhp and base_maxmp, which subclasses may compute instead
 * of storing. dead follows only from hp being 0, and exist is its negation.
 */
using System;
using RGSS_XNA;
namespace Spyleaks_Xna
{
    public class Game_Battler
    {
        public bool _immortal;
        protected int _hp;
        protected int _mp;
		public decimal immunity_timer;
        public virtual int base_maxhp
        {
            get;set;
        }
        public virtual int base_maxmp
        {
            get;set;
        }
        public void initialize()
        {
            // mp is assigned first, then hp; each goes through its setter, so both end at 0
            // whatever the maxima are.
            hp = (mp = 0);
            _immortal = false;
        }
        public virtual int maxhp
        {
            get
            {
                return this.base_maxhp;
            }
            set
            {
                this.base_maxhp = value;
            }
        }
        public virtual int maxmp
        {
            get
            {
                return this.base_maxmp;
            }
            set
            {
                this.base_maxmp = value;
            }
        }
        public virtual int hp
        {
            get
            {
                return this._hp;
            }
            set
            {
                this._hp = Math.Max(Math.Min(value, this.maxhp), 0);
            }
        }
        public virtual int mp
        {
            get
            {
                return this._mp;
            }
            set
            {
                this._mp = Math.Max(Math.Min(value, this.maxmp), 0);
            }
        }
        public void recover_all()
        {
            // Because the setters clamp to the maxima, assigning the maxima fills both exactly; a
            // maxhp of 0 leaves the battler dead.
            this.hp = this.maxhp;
            this.mp = this.maxmp;
        }
        public bool dead
        {
            get
            {
                // The hp setter floors at 0, so any overkill (hp 10 taking 25) lands exactly on 0
                // and counts as dead.
                return this.hp == 0;
            }
        }
        public bool exist
        {
            get
            {
                return !this.dead;
            }
        }

		public virtual bool immune
		{
			get;set;
		}
        public virtual string name
        {
            get;set;
            }
    }
}
