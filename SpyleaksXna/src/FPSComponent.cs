/*
 * Estimates frames per second on each update from a ring buffer of the last average_count tick
 * gaps between updates, and tracks the highest and lowest estimates seen, with max starting at 0
 * and min at int.MaxValue.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Spyleaks_Xna
{
    class FPSComponent : GameComponent
    {
        public int value, max, min;
        private int average_count;
        private double[] steps;
        private int index;
        private Int64 last_ticks;

        public FPSComponent(Game game, int average_count)
            : base(game)
        {
            this.average_count = average_count;
            steps = new double[average_count];
            index = 0;
            min = int.MaxValue;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            var ticks = gameTime.TotalGameTime.Ticks;
            steps[index] = ticks - last_ticks;
            last_ticks = ticks;
            index = ((index + 1) % average_count);
            // Ticks are 100 ns, so 1e7 of them make a second; a mean gap of 166667 ticks gives 60.
            value = (int)(1e7 / (steps.Sum() / average_count));
            max = Math.Max(max, value);
            min = Math.Min(min, value);
        }
    }
}
