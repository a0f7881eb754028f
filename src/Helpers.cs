/*
 * Static utilities for time scale, random numbers, circle points, Resources prefabs and sprites, a
 * non-negative modulo, minute-second text and an in-place shuffle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Helpers
{
    public static void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    public static void TimeScaleOne()
    {
        SetTimeScale(1f);
    }

    public static int RandomIntFromRange(int min, int maxExclusive)
    {
        // Unity's int Range excludes the maximum, so (0, n) gives an index from 0 to n-1.
        return UnityEngine.Random.Range(min, maxExclusive);
    }

    public static float RandomFloatFromRangeInclusive(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// The point at fraction t (0..1) of the way round a circle.
    /// </summary>
    public static Vector3 CirclePoint(float t, float radius, Vector3 centre)
    {
        // A t of 0.25 gives a quarter turn, π/2 radians, so the point is the centre plus radius on
        // Y.
        double angle = t * 2 * Math.PI;
        return centre + new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius;
    }

    /// <summary>
    /// An instance of the asset of that name, parented.
    /// </summary>
    public static GameObject Create(string prefabName, Transform parent)
    {
        var instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName));
        // Assigning parent keeps the world position the instance got from the prefab.
        instance.transform.parent = parent;
        return instance;
    }

    public static T CreateInstance<T>(string prefabName, Transform parent) where T : Component
    {
        return Create(prefabName, parent).GetComponent<T>();
    }

    public static Sprite GetSprite(string name)
    {
        return Resources.Load<Sprite>(name);
    }

    public static int mod(int value, int divisor)
    {
        // mod(-1, 8) is (-1 + 8) % 8 = 7, where -1 % 8 alone is -1.
        return (value % divisor + divisor) % divisor;
    }

    public static string FormatTimeMinutesSeconds(int seconds)
    {
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Fisher–Yates: each slot from the end swaps with a random slot at or before it.
            int j = RandomIntFromRange(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
