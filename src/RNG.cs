#region Using Statements
using System;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// The game's one random number generator. Both bounds are taken: GetRandomInt(0, count - 1)
    /// gives a valid index of a list of count items.
    /// </summary>
    public static class RNG
    {
        private static Random mRandom = new Random();

        public static int GetRandomInt(int min, int max)
        {
            return mRandom.Next(min, max + 1);
        }
        //
        public static float GetRandomFloat(float min, float max)
        {
            return min + ((float)mRandom.NextDouble() * (max - min));
        }
        // end class RNG
    }
}
