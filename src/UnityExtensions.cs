/*
 * Helpers: a LayerMask layer test, a by-name lookup of a direct child that also finds inactive
 * objects, and an in-place Fisher–Yates shuffle using System.Random.
 */
using System;
using System.Linq;
using UnityEngine;

public static class UnityExtensions
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        // True when OR-ing the layer bit in leaves the mask unchanged.
        return mask == (mask | (1 << layer));
    }
    public static GameObject FindInactive(this Transform parent, string name)
    {
        return Resources.FindObjectsOfTypeAll<GameObject>().Where(x => x.transform.parent == parent && x.name == name).FirstOrDefault();
    }
    public static void Shuffle<T>(this System.Random rng, T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }
}
