/*
 * Extension helpers for filtering dictionaries and lists and for picking a list element by integer
 * weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class FCX
{
    public static List<T1> Find<T1, T2>(this Dictionary<T1, T2> dic, Func<T1, bool> filter)
    {
        var lst = new List<T1>();
        foreach (var item in dic)
        {
            // A null filter selects nothing and gives an empty list.
            if (filter != null && filter(item.Key) == true)
            {
                lst.Add(item.Key);
            }
        }
        return lst;
    }

    public static List<T> Select<T>(this List<T> lst, Func<T, bool> filter)
    {
        var result = new List<T>();
        for (var i = 0; i < lst.Count; i++)
        {
            if (filter != null && filter(lst[i]) == true)
            {
                result.Add(lst[i]);
            }
        }
        return result;
    }

    public static T RandomByWeight<T>(this List<T> targets, List<int> weights, System.Random r = null)
    {
        if (r == null)
        {
            r = new System.Random();
        }
        int weightSum = 0;
        // Draws val in [0, sum). With weights [1, 0, 3] and val 2, index 0 passes (running sum 1),
        // index 1 is skipped, and targets[2] is returned at sum 4. All-zero weights return
        // default(T). targets needs at least weights.Count entries.
        int val = r.Next(0, weights.Sum());
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] == 0)
                continue;
            weightSum += weights[i];
            if (weightSum > val)
            {
                return targets[i];
            }
        }
        return default(T);
    }
}
