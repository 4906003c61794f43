/*
 * Each Log call writes one Unity log line, "[type] Class.Method", naming the method that called
 * Log.
 */
using UnityEngine;
using System.Diagnostics;

public enum DebugType
{
	Default, Normal, General, Generic, Full, Special, BaseCharacter, CookingGame, Dialog, Instantiate, ItemCreation,
	NPC, NotImplemented, ObjectLife, Player, SkipChapter, Story, Velretro
}

// Logs where it was called from (class and method), tagged with a debug type.
public static class DebugUtil
{
	public static void Log()
	{
		Write(DebugType.Default);
	}

	public static void Log(DebugType type)
	{
		Write(type);
	}

	private static void Write(DebugType type)
	{
		// Frame 2 skips Write and Log to reach their caller, so both Log overloads must call Write
		// directly.
		StackFrame caller = new StackFrame(2, false);
		System.Reflection.MethodBase method = caller.GetMethod();
		string where = method == null ? "?" : method.DeclaringType.Name + "." + method.Name;
		UnityEngine.Debug.Log("[" + type + "] " + where);
	}
}
