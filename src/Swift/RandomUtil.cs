using System;

namespace Swift
{
    /// <summary>
    /// Shared random source; the upper bound is excluded, so RandomRange(1, 101) gives 1 to 100.
    /// </summary>
    public class RandomUtil : SingleInstance<RandomUtil>
    {
        private readonly System.Random random = new System.Random();

        private RandomUtil()
        {
        }

        public int RandomRange(int min, int max)
        {
            return this.random.Next(min, max);
        }

        /// <summary>
        /// 0 up to max - 1.
        /// </summary>
        public int Random(int max)
        {
            return this.random.Next(max);
        }
    }
}
