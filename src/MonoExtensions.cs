/*
 * Runs an action after a delay in scaled time, via a coroutine on the given behaviour, so a time
 * scale of 0 holds it.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoExtensions
{
    public static void CallActionDelayed(this MonoBehaviour behaviour, Action action, float delay = 0f)
    {
        behaviour.StartCoroutine(DelayedAction(action, delay));
    }

    private static IEnumerator DelayedAction(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
