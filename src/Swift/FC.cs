using System;

namespace Swift
{
    public static class FC
    {
        /// <summary>
        /// Whether the array holds the value; a null array holds nothing.
        /// </summary>
        public static bool Contains<T>(T[] array, T value)
        {
            return array != null && Array.IndexOf(array, value) >= 0;
        }
    }
}
