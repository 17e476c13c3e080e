/*
 * Stores game variables as integers in a dictionary keyed by variable id, with writes limited to
 * ids up to 5000.
 */
using System;
using GenericsPlus;
namespace Spyleaks_Xna
{
    internal class Game_Variables
    {

        public RDictionary<int, int> data = new RDictionary<int, int>();
        public int this[int variable_id]
        {
            get
            {
                return data[variable_id];
            }
            set
            {
                // Id 5000 is accepted and 5001 throws before anything is stored; negative ids pass
                // this check.
                if (variable_id > 5000)
                {
                    throw new Exception();
                }
                data[variable_id] = value;
            }
        }
    }
}
