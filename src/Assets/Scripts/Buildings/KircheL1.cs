/*
 * Blocks this building's wall cells for pathfinding at Start, each given as an offset from the
 * floored building position; at (20.7, 0, 15.2), AddWall(-6, 6) blocks (14, 21). Cells left out,
 * such as (-6, 2) and (-2, -3), stay walkable.
 */
using UnityEngine;

public class KircheL1 : BaseBuilding
{
	// Use this for initialization
	void Start()
	{	
		AddWall(-6, 6);
		AddWall(-6, 5);
		AddWall(-6, 4);
		AddWall(-6, 1);
		AddWall(-6, 0);
		AddWall(-6, -1);
		AddWall(-6, -2);
		AddWall(-6, -3);
		AddWall(5, 4);
		AddWall(6, 4);
		AddWall(6, 3);
		AddWall(6, 2);
		AddWall(6, 1);
		AddWall(6, 0);
		AddWall(6, -1);
		AddWall(6, -2);
		AddWall(6, -3);
		AddWall(6, -4);
		AddWall(-5, 6);
		AddWall(-4, 6);
		AddWall(-3, 6);
		AddWall(-2, 6);
		AddWall(-1, 6);
		AddWall(0, 6);
		AddWall(1, 6);
		AddWall(2, 6);
		AddWall(3, 6);
		AddWall(3, 5);
		AddWall(-5, -3);
		AddWall(-4, -3);
		AddWall(-3, -3);
		AddWall(-1, -3);
		AddWall(0, -3);
		AddWall(1, -3);
		AddWall(2, -3);
		AddWall(3, -3);
		AddWall(4, -3);
		AddWall(5, -3);
		AddWall(3, 7);
		AddWall(3, 8);
		AddWall(4, 8);
		AddWall(5, 8);
		AddWall(6, 8);
		AddWall(7, 8);
		AddWall(7, 7);
		AddWall(7, 6);
		AddWall(7, 5);
		AddWall(7, 4);
	}
}
