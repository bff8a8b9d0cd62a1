using System;
using System.Collections.Generic;

/// <summary>
/// Stable sorting for lists whose equal elements must keep their order.
/// </summary>
public static class SortUtil
{
    /// <summary>
    /// Sorts the list in place with a bubble sort (stable) and returns it.
    /// </summary>
    public static List<T> BubbleSort<T>(List<T> lst, Comparison<T> comparison)
    {
        for (int i = lst.Count - 1; i > 0; i--)
        {
            bool swapped = false;
            for (int j = 0; j < i; j++)
            {
                if (comparison(lst[j], lst[j + 1]) > 0)
                {
                    T tmp = lst[j];
                    lst[j] = lst[j + 1];
                    lst[j + 1] = tmp;
                    swapped = true;
                }
            }
            if (!swapped)
            {
                break;
            }
        }
        return lst;
    }
}
