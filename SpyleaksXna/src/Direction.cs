namespace Spyleaks_Xna
{
    /// <summary>
    /// Facing directions as numpad digits, the values of Game_Character.direction.
    /// </summary>
    static class Direction
    {
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 6;
        public const int Up = 8;
    }
}
