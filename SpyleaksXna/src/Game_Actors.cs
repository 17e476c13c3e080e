using GenericsPlus;

namespace Spyleaks_Xna
{
    /// A collection of actor information. Referenced by $game_actors.
    class Game_Actors
    {
        /// RDictionary<Game_actor id,Game_actor object>
        private RDictionary<int, Game_Actor> data;
        /// Call once when game starts.
        public Game_Actors()
        {
            data = new RDictionary<int, Game_Actor>();
        }
        /// The actor with the corresponding id.        
        public Game_Actor this[int actor_id]
        {
            get
            {
                if (data[actor_id] == null && Globals.data_actors[actor_id] != null)
                {
                    data[actor_id] = new Game_Actor(actor_id);
                }
                // An actor is created only the first time it is requested, and only if its
                // database entry exists. Otherwise the stored value is returned unchanged.
                return data[actor_id];
            }
        }
    }
}
