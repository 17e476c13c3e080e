/*
 * Stores on/off switches keyed by integer id; writes to ids above 5000 are dropped.
 */
using GenericsPlus;

namespace Spyleaks_Xna
{
	public class Game_Switches
	{
		public RDictionary<int, bool> data;
		public Game_Switches()
		{
        		data = new RDictionary<int, bool>();
		}
		
		public bool this[int switch_id]
        {
			get
			{
                return data[switch_id];
            }
            set
            {
                if (switch_id <= 5000)
				{
					data[switch_id] = value;
				}
			}
		}
		
		internal RList<int> getAllKeys()
        {
            return new RList<int>(data.Keys);
        }
        
        internal RList<bool> getAllData()
        {
            return new RList<bool>(data.Values);
		}
	}
}
