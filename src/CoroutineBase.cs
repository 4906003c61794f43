/*
 * Runs a nested coroutine as a stack of enumerators: a yielded IEnumerator or IEnumerable is
 * pushed and run until it is exhausted, then popped so that the outer routine goes on. A yielded
 * CM.WaitForSeconds, CoroutineBase or AsyncOperation is kept in WaitingFor and checked at the
 * start of each later Step. CM calls Step once a frame and drops the coroutine once Step returns
 * false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A coroutine run by CM, independent of any MonoBehaviour. A coroutine that yields it waits until it has finished.
public class CoroutineBase : IEnumerator
{
	public int index;

	/// <summary>
	/// The top is the innermost routine being run; the bottom is the routine given to the
	/// constructor.
	/// </summary>
	private Stack<IEnumerator> Routines = new Stack<IEnumerator>();
	private object WaitingFor;
	private bool Running = true;

	public CoroutineBase(int index, IEnumerator routine)
	{
		this.index = index;
		Routines.Push(routine);
	}

	public bool isRunning()
	{
		return Running;
	}

	public void Destroy()
	{
		Running = false;
		Routines.Clear();
		WaitingFor = null;
	}

	private bool IsWaiting()
	{
		if(WaitingFor is CM.WaitForSeconds)
			return GameState.Time < ((CM.WaitForSeconds)WaitingFor).EndTime;
		if(WaitingFor is CoroutineBase)
			return ((CoroutineBase)WaitingFor).isRunning();
		if(WaitingFor is AsyncOperation)
			return !((AsyncOperation)WaitingFor).isDone;
		return false;
	}

	// runs the coroutine until its next yield; returns false once it has finished
	public bool Step()
	{
		if(!Running)
			return false;
		if(IsWaiting())
			return true;
		WaitingFor = null;
		while(Routines.Count > 0)
		{
			IEnumerator top = Routines.Peek();
			if(!top.MoveNext())
			{
				Routines.Pop();
				continue;
			}
			object current = top.Current;
			// A wait that is already over, such as a WaitForSeconds(0) or a finished coroutine,
			// costs no frame; the loop advances at once.
			if(current is CoroutineBase || current is CM.WaitForSeconds || current is AsyncOperation)
			{
				WaitingFor = current;
				if(IsWaiting())
					return true;
				WaitingFor = null;
				continue;
			}
			if(current is IEnumerator)
			{
				Routines.Push((IEnumerator)current);
				continue;
			}
			if(current is IEnumerable)
			{
				Routines.Push(((IEnumerable)current).GetEnumerator());
				continue;
			}
			// Any other yielded value, such as null or a number, only ends this frame's step.
			return Running;
		}
		// All routines are exhausted, which also ends the wait of any coroutine that yielded this
		// one.
		Running = false;
		return false;
	}

	object IEnumerator.Current
	{
		get { return null; }
	}

	/// <summary>
	/// Used as an IEnumerator, it reports only whether it is still running and never yields a
	/// value.
	/// </summary>
	bool IEnumerator.MoveNext()
	{
		return Running;
	}

	void IEnumerator.Reset()
	{
	}
}
