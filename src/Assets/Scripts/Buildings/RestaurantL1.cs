/*
 * Blocks the restaurant's wall cells for pathfinding at Start, as offsets from the floored
 * building position. The walls form the rectangle x -5..5, y -4..4, with (-5, 0) and (0, -4) left
 * walkable.
 */
using UnityEngine;

public class RestaurantL1 : BaseBuilding
{
	// Use this for initialization
	void Start()
	{
		AddWall(-5, 4);
		AddWall(-5, 3);
		AddWall(-5, 2);
		AddWall(-5, 1);
		AddWall(-5, -1);
		AddWall(-5, -2);
		AddWall(-5, -3);
		AddWall(-5, -4);
		AddWall(5, 4);
		AddWall(5, 3);
		AddWall(5, 2);
		AddWall(5, 1);
		AddWall(5, 0);
		AddWall(5, -1);
		AddWall(5, -2);
		AddWall(5, -3);
		AddWall(5, -4);
		AddWall(-4, 4);
		AddWall(-3, 4);
		AddWall(-2, 4);
		AddWall(-1, 4);
		AddWall(0, 4);
		AddWall(1, 4);
		AddWall(2, 4);
		AddWall(3, 4);
		AddWall(4, 4);
		AddWall(-4, -4);
		AddWall(-3, -4);
		AddWall(-2, -4);
		AddWall(-1, -4);
		AddWall(1, -4);
		AddWall(2, -4);
		AddWall(3, -4);
		AddWall(4, -4);
	}
}
