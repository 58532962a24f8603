using System;

namespace A_Killers_Dream
{
    public static class MyMath
    {
        static Random random = new Random();

        /// <summary>
        /// Returns a whole number from min to max, both ends included.
        /// </summary>
        public static int GetRandomInteger(int min, int max)
        {
            return random.Next(min, max + 1);
        }
    }
}
