using UnityEngine;

// a cell of the farm grid: x is the world x, y the world z of the cell
public struct IntVector2
{
	public int x;
	public int y;

	public IntVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
