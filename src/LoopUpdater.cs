using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a number of frames, on a hidden runner object made on first use.
/// </summary>
public class LoopUpdater : MonoBehaviour
{
    private static LoopUpdater runner;

    public static void WaitForFrames(int frames, Action action)
    {
        if (runner == null)
        {
            runner = new GameObject("LoopUpdater").AddComponent<LoopUpdater>();
        }
        runner.StartCoroutine(WaitAndRun(frames, action));
    }

    private static IEnumerator WaitAndRun(int frames, Action action)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }
}
