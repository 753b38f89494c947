// Stand-in for the Unity engine's MonoBehaviour and its coroutines (Coroutine and the yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
        if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
        {
            Console.WriteLine("[Coroutine] " + methodName + " couldn't be started on " + name);
            return null;
        }
        return EngineHost.StartCoroutine(this, (IEnumerator)m.Invoke(this, EngineHost.Args(m, value)), methodName);
    }
    public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.m_Name == methodName);
    public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
    public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);
}

public class YieldInstruction { }

// A running coroutine: a stack of iterators (nested ones on top) and what it waits for.
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_Owner;
    internal string m_Name;
    internal readonly Stack<IEnumerator> m_Stack = new();
    internal object m_Wait;
    internal int m_WaitFrame;
    internal float m_Until;
    internal bool m_Done;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

// Run as a nested iterator: it yields a frame while keepWaiting is true.
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public void Reset() { }
}

public class AsyncOperation : YieldInstruction
{
    public virtual bool isDone => true;
}
