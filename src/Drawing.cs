using UnityEngine;

// Draws a line on the GUI: a stretched solid texture rotated around the line's start.
public static class Drawing
{
	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, int width)
	{
		Vector2 delta = pointB - pointA;
		float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
		Matrix4x4 savedMatrix = GUI.matrix;
		Color savedColor = GUI.color;
		GUI.color = color;
		GUIUtility.RotateAroundPivot(angle, pointA);
		GUI.DrawTexture(new Rect(pointA.x, pointA.y - width * 0.5f, delta.magnitude, width), Helper.GetSolidTexture());
		GUI.matrix = savedMatrix;
		GUI.color = savedColor;
	}
}
