// Stand-in for the Unity engine (not Unity's code): yield instructions, Coroutine, AsyncOperation and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Unity's AsyncOperation also has a priority property, which this stub leaves out.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_Progress; }
		}

		public bool allowSceneActivation = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Child,
			Async
		}

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_YieldFrame;
		internal double m_Until;
		internal AsyncOperation m_Async;
		internal List<Coroutine> m_Waiters;

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		internal enum Phase
		{
			Update,
			FixedUpdate,
			EndOfFrame
		}

		static readonly List<Coroutine> s_All = new List<Coroutine>();

		// Counts frames from their start (Time.frameCount only moves at the end), so a yield between two frames resumes in the next one.
		internal static int s_FrameIndex;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			GameObject go = owner.m_GameObject;
			if (owner.m_Destroyed || (object)go == null || go.m_Destroyed)
				return null;
			if (go.m_IsTemplate || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName ?? NameOf(routine);
			s_All.Add(co);
			Advance(co);
			return co;
		}

		// "<LoadLevelRoutine>d__12" -> "LoadLevelRoutine"
		static string NameOf(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			int open = n.IndexOf('<');
			int close = n.IndexOf('>');
			return open >= 0 && close > open ? n.Substring(open + 1, close - open - 1) : n;
		}

		// Runs the routine until it yields something to wait for, or ends.
		static void Advance(Coroutine co)
		{
			while (true)
			{
				if (co.m_Done)
					return;
				MonoBehaviour owner = co.m_Owner;
				if (owner.m_Destroyed || owner.m_GameObject.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
				{
					co.m_Done = true;
					return;
				}
				co.m_Wait = Coroutine.Wait.None;
				bool more;
				try
				{
					more = co.m_Routine.MoveNext();
				}
				catch (Exception e)
				{
					Engine.ReportException(owner.GetType().Name + "." + co.m_MethodName, e);
					more = false;
				}
				if (co.m_Done)
					return;
				if (!more)
				{
					Finish(co);
					return;
				}
				object y = co.m_Routine.Current;
				co.m_YieldFrame = s_FrameIndex;
				if (y == null)
				{
					co.m_Wait = Coroutine.Wait.NextFrame;
					return;
				}
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null)
				{
					co.m_Wait = Coroutine.Wait.Seconds;
					co.m_Until = Time.s_Time + wfs.m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					co.m_Wait = Coroutine.Wait.EndOfFrame;
					return;
				}
				if (y is WaitForFixedUpdate)
				{
					co.m_Wait = Coroutine.Wait.FixedUpdate;
					return;
				}
				Coroutine child = y as Coroutine;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					child = Start(owner, nested, null);
					if (child == null)
						continue;
				}
				if (child != null)
				{
					if (child.m_Done)
						continue;
					if (child.m_Waiters == null)
						child.m_Waiters = new List<Coroutine>();
					child.m_Waiters.Add(co);
					co.m_Wait = Coroutine.Wait.Child;
					return;
				}
				AsyncOperation op = y as AsyncOperation;
				if (op != null)
				{
					if (op.isDone)
						continue;
					co.m_Async = op;
					co.m_Wait = Coroutine.Wait.Async;
					return;
				}
				co.m_Wait = Coroutine.Wait.NextFrame;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			if (co.m_Waiters == null)
				return;
			foreach (Coroutine w in co.m_Waiters)
			{
				if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child)
					Advance(w);
			}
			co.m_Waiters = null;
		}

		internal static void Tick(Phase phase)
		{
			Coroutine[] snapshot = s_All.ToArray();
			int frame = s_FrameIndex;
			foreach (Coroutine co in snapshot)
			{
				if (co.m_Done)
					continue;
				bool resume = false;
				switch (co.m_Wait)
				{
					case Coroutine.Wait.NextFrame:
						resume = phase == Phase.Update && frame > co.m_YieldFrame;
						break;
					case Coroutine.Wait.Seconds:
						resume = phase == Phase.Update && frame > co.m_YieldFrame && Time.s_Time >= co.m_Until;
						break;
					case Coroutine.Wait.Async:
						resume = phase == Phase.Update && co.m_Async.isDone;
						break;
					case Coroutine.Wait.EndOfFrame:
						resume = phase == Phase.EndOfFrame;
						break;
					case Coroutine.Wait.FixedUpdate:
						resume = phase == Phase.FixedUpdate;
						break;
				}
				if (resume)
					Advance(co);
			}
			s_All.RemoveAll(c => c.m_Done);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_All)
				if ((object)co.m_Owner == owner)
					co.m_Done = true;
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_All)
				co.m_Done = true;
			s_All.Clear();
			s_FrameIndex = 0;
		}
	}
}
