/*
 * Gathers grid, search and scene-hierarchy helpers. The grid helpers round world x and z to whole
 * cells and ask AStar.Instance which cells are blocked. The GameObject helpers walk the transform
 * hierarchy or GetComponentsInChildren to apply one setting to an object and everything under it.
 * The GUI helpers draw with Unity's immediate-mode GUI and so belong in OnGUI. The only state is
 * the solid texture, created lazily and shared by every caller.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Helper
{
	/// <summary>
	/// Created on first use and then reused.
	/// </summary>
	private static Texture2D SolidTexture;

	// the farm is a grid of 1x1 cells on the ground plane
	public static Vector3 GetGridPosition(Vector3 position)
	{
		return GetGridPosition(position.x, position.z);
	}

	public static Vector3 GetGridPosition(float x, float z)
	{
		// Mathf.Round sends halves to the even number, so 0.5 gives 0 and 1.5 gives 2; the height
		// is dropped to 0.
		return new Vector3(Mathf.Round(x), 0f, Mathf.Round(z));
	}

	public static Texture2D GetSolidTexture()
	{
		if(SolidTexture == null)
		{
			// A 1x1 white texture can be tinted by GUI.color and stretched over any rect, as
			// Drawing.DrawLine does.
			SolidTexture = new Texture2D(1, 1);
			SolidTexture.name = "Solid";
			SolidTexture.SetPixel(0, 0, Color.white);
			SolidTexture.Apply();
		}
		return SolidTexture;
	}

	// the free cell next to target that is nearest to from; the target cell itself when none is free
	public static Vector3 GetNearestNeighbour(Vector3 target, Vector3 from, BaseCharacterWeight weight)
	{
		return GetNearestNeighbour(target, from, weight, false);
	}

	public static Vector3 GetNearestNeighbour(Vector3 target, Vector3 from, BaseCharacterWeight weight, bool includeDiagonals)
	{
		Vector3 center = GetGridPosition(target);
		Vector3 start = GetGridPosition(from);
		Vector3 best = center;
		float bestDistance = float.MaxValue;
		for(int x = -1; x <= 1; x++)
		{
			for(int z = -1; z <= 1; z++)
			{
				// Skips the centre and, unless diagonals are asked for, the four corners, leaving
				// four or eight cells.
				if((x == 0 && z == 0) || (!includeDiagonals && x != 0 && z != 0))
					continue;
				Vector3 cell = center + new Vector3(x, 0f, z);
				// The start cell is never rejected as blocked, so a character already standing
				// next to the target gets its own cell back at distance 0.
				if(cell != start && AStar.Instance.IsPositionBlocked(cell, weight))
					continue;
				float distance = (cell - start).sqrMagnitude;
				// A strict comparison keeps the first cell on ties, in loop order: x from -1
				// upwards, then z.
				if(distance < bestDistance)
				{
					bestDistance = distance;
					best = cell;
				}
			}
		}
		// Still the centre when every candidate was blocked.
		return best;
	}

	// the nearest cell around position (spiralling outwards) that nothing blocks
	public static Vector3 FindNearestFreePosition(Vector3 position)
	{
		Vector3 center = GetGridPosition(position);
		// Rings of growing radius, radius 0 being the centre itself; radius 31 is the last, so at
		// most a 63x63 square is searched.
		for(int radius = 0; radius < 32; radius++)
		{
			for(int x = -radius; x <= radius; x++)
			{
				for(int z = -radius; z <= radius; z++)
				{
					// Keeps only the ring's border: for radius 1, the 8 cells around the centre,
					// not the centre again.
					if(Mathf.Abs(x) != radius && Mathf.Abs(z) != radius)
						continue;
					Vector3 cell = center + new Vector3(x, 0f, z);
					if(!AStar.Instance.IsPositionBlocked(cell))
						return cell;
				}
			}
		}
		// Nothing is free within the square, so the centre is returned even though it is blocked.
		return center;
	}

	public static GameObject FindNearestGameObjectWithTag(Vector3 position, string tag)
	{
		// Every GameObject has a Transform, so with no predicate this is simply the nearest object
		// with the tag.
		return FindNearestGameObjectWithTag<Transform>(position, tag, null);
	}

	// the nearest object with the tag whose component T passes the predicate (any with T when there is none)
	public static GameObject FindNearestGameObjectWithTag<T>(Vector3 position, string tag, System.Func<T, bool> predicate = null) where T : Component
	{
		GameObject nearest = null;
		float nearestDistance = float.MaxValue;
		// Only active objects are found; with none, the result is null.
		foreach(GameObject candidate in GameObject.FindGameObjectsWithTag(tag))
		{
			T component = candidate.GetComponent<T>();
			if(component == null || (predicate != null && !predicate(component)))
				continue;
			float distance = (candidate.transform.position - position).sqrMagnitude;
			if(distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = candidate;
			}
		}
		return nearest;
	}

	public static Transform GetChildRecursively(Transform parent, string name)
	{
		// Depth first: a match deep inside an earlier child wins over a match in a later sibling.
		foreach(Transform child in parent)
		{
			if(child.name == name)
				return child;
			Transform found = GetChildRecursively(child, name);
			if(found != null)
				return found;
		}
		return null;
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		SetLayerRecursively(go, layer, new string[0]);
	}

	// objects on one of the kept layers keep their layer
	public static void SetLayerRecursively(GameObject go, int layer, string[] keptLayers)
	{
		// Compares layer names, so keptLayers holds names, not numbers; the children are visited
		// even when the parent keeps its layer.
		if(System.Array.IndexOf(keptLayers, LayerMask.LayerToName(go.layer)) < 0)
			go.layer = layer;
		foreach(Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer, keptLayers);
	}

	public static void SetVisibilityRecursively(GameObject go, bool visible)
	{
		// Passing true includes inactive children.
		foreach(Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
			renderer.enabled = visible;
	}

	public static void SetColliderEnabledRecursively(GameObject go, bool enabled)
	{
		foreach(Collider collider in go.GetComponentsInChildren<Collider>(true))
			collider.enabled = enabled;
	}

	public static void SetMaterialColorRecursively(Transform parent, Color color)
	{
		if(parent.renderer != null)
		{
			// Going through .materials gives this renderer its own material copies, so shared
			// materials stay unchanged.
			foreach(Material material in parent.renderer.materials)
				material.color = color;
		}
		foreach(Transform child in parent)
			SetMaterialColorRecursively(child, color);
	}

	public static void SetShaderOutlinesRecursively(GameObject go, bool enabled, Color color)
	{
		// A render queue of 0 leaves each material's render queue as it is.
		SetShaderOutlinesRecursively(go, enabled, color, 0);
	}

	public static void SetShaderOutlinesRecursively(GameObject go, bool enabled, Color color, Layer layer, bool includeInactive, float width)
	{
		// Layer values are render queues; Layer.Plants gives 2010.
		SetShaderOutlinesRecursively(go, enabled, color, (int)layer, includeInactive, width);
	}

	// the outline pass reads _OutlineColor and _Outline (its width); renderQueue 0 keeps the material's own
	public static void SetShaderOutlinesRecursively(GameObject go, bool enabled, Color color, int renderQueue, bool includeInactive = false, float width = 0.05f)
	{
		foreach(Renderer renderer in go.GetComponentsInChildren<Renderer>(includeInactive))
		{
			foreach(Material material in renderer.materials)
			{
				material.SetColor("_OutlineColor", color);
				// A width of 0 hides the outline; the color is set either way.
				material.SetFloat("_Outline", enabled ? width : 0f);
				if(renderQueue != 0)
					material.renderQueue = renderQueue;
			}
		}
	}

	// background, then the overlay cut to the filled part; the bar starts at leftBorder and ends rightBorder before the right edge
	public static void DrawProgressBar(Rect rect, Texture2D background, Texture2D overlay, float progress, int leftBorder)
	{
		// The same border on both sides.
		DrawProgressBar(rect, background, overlay, progress, leftBorder, leftBorder);
	}

	public static void DrawProgressBar(Rect rect, Texture2D background, Texture2D overlay, float progress, int leftBorder, int rightBorder)
	{
		GUI.DrawTexture(rect, background);
		// For a 200-wide rect, borders 10 and 10 and progress 0.5: 10 + 180 * 0.5 = 100 pixels.
		// Progress 0 still shows the 10-pixel left border of overlay.
		float filled = leftBorder + (rect.width - leftBorder - rightBorder) * Mathf.Clamp01(progress);
		// The group clips the full-width overlay to the filled width, so the overlay is cut, not
		// squeezed.
		GUI.BeginGroup(new Rect(rect.x, rect.y, filled, rect.height));
		GUI.DrawTexture(new Rect(0, 0, rect.width, rect.height), overlay);
		GUI.EndGroup();
	}
}
