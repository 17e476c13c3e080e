/*
 * Stores map-local switch flags, keyed by map, event and letter, in one dictionary that the
 * indexer reads and writes. getAllKeys and getAllData copy the keys and values into separate
 * lists. cleanup and reset_map shrink the dictionary: the first drops false flags, the second
 * drops every flag of one map.
 */
using System;
using System.Collections.Generic;
using GenericsPlus;
namespace Spyleaks_Xna
{
    /// <summary>
    /// Composite key; as a struct it compares field by field, so two keys match only when map,
    /// event and letter all match.
    /// </summary>
    public struct SelfSwitchKey
    {
        public int mapId;
        public int eventId;
        public char character;
        public SelfSwitchKey(int map_id, int event_id, char character )
        {
            mapId = map_id;
            eventId = event_id;
            this.character = character;
        }
    }

    /// A collection of map local switch (A ~ D) information. Referenced by $game_self_switches. 
    public class Game_SelfSwitches
    {
        /// RDictionary < SelfSwitchKey, bool >
        public RDictionary<SelfSwitchKey, bool> _data = new RDictionary<SelfSwitchKey, bool>();
        /// Called only once when starting the game.
        public Game_SelfSwitches()
        {
            _data = new RDictionary<SelfSwitchKey, bool>();
        }
        /// The map local switch (0 or 1) indicated by the key: [map ID,event ID,A ~ D].
        public bool this[SelfSwitchKey key]
        {
            get
            {
                return _data[key];
            }
            set
            {
                _data[key] = value;
            }
        }

        internal RList<SelfSwitchKey> getAllKeys()
        {
            return new RList<SelfSwitchKey>(_data.Keys);
        }
        internal RList<bool> getAllData()
        {
            return new RList<bool>(_data.Values);
        }

        internal void cleanup()
        {
            // The keys are copied to an array first so that entries can be removed inside the loop
            // without enumerating the collection being changed.
            SelfSwitchKey[] keys = new SelfSwitchKey[_data.Keys.Count];
            (_data.Keys).CopyTo(keys, 0);
            foreach (SelfSwitchKey key in keys)
            {
                // Only false flags are dropped, so afterwards every stored entry is true.
                if (!_data[key])
                {
                    _data.Remove(key);
                }
            }
        }

        public void reset_map(int map_id)
        {
            SelfSwitchKey[] keys = new SelfSwitchKey[_data.Keys.Count];
            (_data.Keys).CopyTo(keys, 0);
            for (int i =0; i<keys.Length;i++)
            {
                // For example, with keys (3,1,'A') and (4,1,'A'), reset_map(3) removes only the
                // first.
                if(keys[i].mapId == map_id)
                {
                    _data.Remove(keys[i]);
                }
            }
        }

    }
}
