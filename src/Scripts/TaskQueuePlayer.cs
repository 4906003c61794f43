using UnityEngine;
using System.Collections.Generic;

// The player's task queue: it shows the queued tasks as a row of icons along the top of the screen
// (64 pixels each, which is why BaseTask lets the player queue Screen.width / 64 - 1 tasks), the task
// being done first with its progress. Clicking an icon cancels that task.
public class TaskQueuePlayer : TaskQueue
{
	private const int IconSize = 64;
	private const int ItemIconSize = 32;
	private const int ProgressBarHeight = 6;

	private void OnGUI()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}

		List<BaseTask> tasks = GetTasks();
		float x = 0;
		for (int i = 0; i < tasks.Count; i++)
		{
			BaseTask task = tasks[i];
			if (task.GetType() == typeof(TaskQueueTask) || task.IsHidden() || task.IsInvisible() || task.IsAborted())
			{
				continue;
			}

			Rect iconRect = new Rect(x, 0, IconSize, IconSize);
			x += IconSize;

			if (task.GetIcon() != null)
			{
				GUI.DrawTexture(iconRect, task.GetIcon());
			}
			Texture2D itemTexture = GetItemTexture(task.GetIconItemType());
			if (itemTexture != null)
			{
				GUI.DrawTexture(new Rect(iconRect.xMax - ItemIconSize, iconRect.yMax - ItemIconSize, ItemIconSize, ItemIconSize), itemTexture);
			}
			if (i == 0 && task.GetTaskProgress() >= 0)
			{
				DrawProgress(iconRect, task.GetTaskProgress());
			}

			if (iconRect.Contains(GuiHelper.GetMousePosition()))
			{
				GameState.IsMouseOverGui = true;
				if (Event.current.type == EventType.MouseDown)
				{
					Character.RemoveTask(i);
					GameState.MouseDownUsed();
					Event.current.Use();
					return;
				}
			}
		}
	}

	private Texture2D GetItemTexture(ItemType type)
	{
		if (type == ItemType.None || type == ItemType.Unknown || Control.GetItemManager() == null)
		{
			return null;
		}
		InventoryData entry = Control.GetItemManager().GetEntry(type);
		if (entry == null)
		{
			return null;
		}
		return entry.Texture;
	}

	private void DrawProgress(Rect iconRect, float progress)
	{
		Rect bar = new Rect(iconRect.xMin + 4, iconRect.yMax - ProgressBarHeight - 2, iconRect.width - 8, ProgressBarHeight);
		GUI.color = Color.black;
		GUI.DrawTexture(bar, Helper.GetSolidTexture());
		GUI.color = Color.green;
		GUI.DrawTexture(new Rect(bar.xMin, bar.yMin, bar.width * Mathf.Clamp01(progress), bar.height), Helper.GetSolidTexture());
		GUI.color = Color.white;
	}
}
