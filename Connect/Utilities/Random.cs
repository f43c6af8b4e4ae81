/*
 * Draws random booleans, floats and strings from one shared System.Random, locking it on each call
 * so callers on several threads never use it at once.
 */
using System.Linq;

namespace Connect.Utilities
{
    public static class Random
    {
        private const string Lower = "abcdefghijklmnopqrstuvwxyz0123456789";
        private const string Mixed = Lower + "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private static readonly System.Random random = new System.Random();

        public static bool Chance(double probability)
        {
            // NextDouble lies in [0, 1), so a probability of 0 never hits and 1 always does.
            lock (random) return random.NextDouble() < probability;
        }

        public static float Float(float min, float max)
        {
            lock (random) return min + (float) random.NextDouble() * (max - min);
        }

        public static string String(int length, bool mixedCase = true)
        {
            var chars = mixedCase ? Mixed : Lower;
            lock (random) return new string(Enumerable.Range(0, length).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }
    }
}
