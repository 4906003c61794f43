using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Coroutine manager: runs coroutines that belong to no MonoBehaviour (tasks, chapters). They run once a frame
// on a runner object of the current scene and end with it.
public static class CM
{
	public class WaitForSeconds
	{
		public float EndTime;

		public WaitForSeconds(float seconds)
		{
			EndTime = GameState.Time + seconds;
		}
	}

	private class Runner : MonoBehaviour
	{
		void Update()
		{
			CM.Update();
		}

		void OnDestroy()
		{
			CM.DestroyAllCoroutines();
		}
	}

	private static List<CoroutineBase> Coroutines = new List<CoroutineBase>();
	private static Runner CurrentRunner;
	private static int NextIndex;

	public static CoroutineBase Start(IEnumerable routine)
	{
		return Start(routine.GetEnumerator());
	}

	public static CoroutineBase Start(IEnumerator routine)
	{
		if(CurrentRunner == null)
			CurrentRunner = new GameObject("Coroutine Manager").AddComponent<Runner>();
		CoroutineBase coroutine = new CoroutineBase(NextIndex++, routine);
		if(coroutine.Step())
			Coroutines.Add(coroutine);
		return coroutine;
	}

	private static void Update()
	{
		foreach(CoroutineBase coroutine in Coroutines.ToArray())
		{
			if(!coroutine.Step())
				Coroutines.Remove(coroutine);
		}
	}

	public static void DestroyAllCoroutines()
	{
		foreach(CoroutineBase coroutine in Coroutines)
			coroutine.Destroy();
		Coroutines.Clear();
	}
}
