/*
 * Small generic helpers: a test for any element common to two sequences, and variadic Max and Min
 * using Comparer<T>.Default.
 */
using System.Collections.Generic;

namespace Swift
{
    public class FuncUtil
	{
        /// <summary>
        /// Compares every pair with Equals, so the cost grows as the product of both lengths;
        /// elements of s1 must be non-null, and an empty sequence gives false.
        /// </summary>
        public static bool AnyDuplicated<T>(IEnumerable<T> s1, IEnumerable<T> s2)
        {
            foreach(T v1 in s1)
            {
                foreach(T v2 in s2)
                {
                    if(v1.Equals(v2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static T Max<T>(params T[] arr)
        {
            // arr needs at least one element because arr[0] is read first; the strict comparison
            // keeps the first of equal maxima, and Min does the same for minima.
            T max = arr[0];
            foreach(T v1 in arr)
            {
                if(Comparer<T>.Default.Compare(v1,max)>0)
                {
                    max = v1;
                }
            }
            return max;
        }

        public static T Min<T>(params T[] arr)
        {
            T min = arr[0];
            foreach (T v1 in arr)
            {
                if (Comparer<T>.Default.Compare(v1, min) < 0)
                {
                    min = v1;
                }
            }
            return min;
        }
    }
}
