using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Calls a callback after a delay in scaled seconds. The callback's target may be gone by then;
/// callers check for that themselves.
/// </summary>
public class ExecutionDelayer : GenericSingletonBehaviour<ExecutionDelayer>
{
    public override string GetName()
    {
        return "ExecutionDelayer";
    }

    public void ExecuteInSeconds(float seconds, Action callback)
    {
        StartCoroutine(ExecuteAfter(seconds, callback));
    }

    private IEnumerator ExecuteAfter(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }
}
