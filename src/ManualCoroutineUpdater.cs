using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steps routines itself, once per frame, so that they can be stopped from outside by the routine
/// they were started with. What StartManualCoroutine returns can be yielded on; it ends when the
/// routine finishes or is stopped.
/// </summary>
public class ManualCoroutineUpdater : MonoBehaviour
{
    private readonly List<Stack<IEnumerator>> running = new List<Stack<IEnumerator>>();

    public Coroutine StartManualCoroutine(IEnumerator routine)
    {
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        stack.Push(routine);
        running.Add(stack);
        return StartCoroutine(WaitWhileRunning(routine));
    }

    public void StopManualCoroutine(IEnumerator routine)
    {
        running.RemoveAll(stack => IsRoutine(stack, routine));
    }

    private IEnumerator WaitWhileRunning(IEnumerator routine)
    {
        while (running.Exists(stack => IsRoutine(stack, routine)))
        {
            yield return null;
        }
    }

    private static bool IsRoutine(Stack<IEnumerator> stack, IEnumerator routine)
    {
        IEnumerator[] frames = stack.ToArray();
        return frames.Length > 0 && frames[frames.Length - 1] == routine;
    }

    /// <summary>
    /// A routine yielding another routine runs that one to its end first.
    /// </summary>
    void Update()
    {
        foreach (Stack<IEnumerator> stack in running.ToArray())
        {
            if (!running.Contains(stack))
            {
                continue;
            }
            while (stack.Count > 0)
            {
                IEnumerator current = stack.Peek();
                if (!current.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                IEnumerator nested = current.Current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                break;
            }
            if (stack.Count == 0)
            {
                running.Remove(stack);
            }
        }
    }
}
