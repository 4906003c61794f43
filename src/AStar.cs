using UnityEngine;
using System.Collections.Generic;

// The walking grid of the farm: one cell per world unit, cell [x, z] is the world position (x, 0, z).
// Objects register the cells they stand on (blocking list), cells where no soil may be dug (no digging list)
// and cells kept free for someone (reserved list). Paths are searched with A* over the 8 neighbours of a cell;
// a diagonal step needs both cells beside it to be passable, so nobody cuts a corner.
public class AStar
{
	public enum BlockingType
	{
		NotBlocked,
		// set and removed by objects that come and go (carts, turrets, story blockades)
		Temporary,
		// terrain, walls and whatever else never moves
		Permanent,
		// objects of a built upgrade
		Designated,
		// fences
		Grid,
		// obstacles (stones, stumps, weeds)
		BlockViaNormalCharacters,
		// fence gates: only friends pass, the gate opens for them
		BlockEverything,
		// a dug soil patch: it can be walked on, but nothing else goes there
		IsHole
	}

	private const int Size = GameState.GridSize;
	// the steps' costs in thousandths, so that ways of one length cost exactly the same
	private const int StraightCost = 1000;
	private const int DiagonalCost = 1414;

	private static AStar instance;

	private BlockingType[,] BlockingList = new BlockingType[Size, Size];
	private bool[,] NoDiggingList = new bool[Size, Size];
	private bool[,] ReservedList = new bool[Size, Size];
	private int[,] PathIslands = new int[Size, Size];
	private bool PathIslandsCurrent = false;

	public static AStar Instance
	{
		get
		{
			if(instance == null)
				instance = new AStar();
			return instance;
		}
	}

	public void AddToBlockingList(int x, int y)
	{
		AddToBlockingList(x, y, BlockingType.Permanent);
	}

	public void AddToBlockingList(int x, int y, BlockingType type)
	{
		if(!IsInGrid(x, y))
			return;
		SetBlockingType(x, y, type);
	}

	public void RemoveFromBlockingList(int x, int y)
	{
		if(!IsInGrid(x, y))
			return;
		SetBlockingType(x, y, BlockingType.NotBlocked);
	}

	// the islands only change when friends can walk where they could not before, or the other way round
	private void SetBlockingType(int x, int y, BlockingType type)
	{
		if(BaseCharacterWeight.CanFriendsPass(BlockingList[x, y]) != BaseCharacterWeight.CanFriendsPass(type))
			PathIslandsCurrent = false;
		BlockingList[x, y] = type;
	}

	// a new level registers its own objects: forget those of the last one (blockings and reservations)
	public void ClearBlockingList()
	{
		BlockingList = new BlockingType[Size, Size];
		ReservedList = new bool[Size, Size];
		PathIslandsCurrent = false;
	}

	public void AddToNoDiggingList(int x, int y)
	{
		if(IsInGrid(x, y))
			NoDiggingList[x, y] = true;
	}

	public void ClearNoDiggingList()
	{
		NoDiggingList = new bool[Size, Size];
	}

	public void AddToReservedList(int x, int y)
	{
		if(IsInGrid(x, y))
			ReservedList[x, y] = true;
	}

	public void RemoveFromReservedList(int x, int y)
	{
		if(IsInGrid(x, y))
			ReservedList[x, y] = false;
	}

	public BlockingType[,] GetBlockingList()
	{
		return BlockingList;
	}

	public bool[,] GetNoDiggingList()
	{
		return NoDiggingList;
	}

	public bool[,] GetReservedList()
	{
		return ReservedList;
	}

	// cells outside of the grid count as permanently blocked
	public BlockingType GetBlockingType(Vector3 position)
	{
		int x = Mathf.RoundToInt(position.x);
		int y = Mathf.RoundToInt(position.z);
		if(!IsInGrid(x, y))
			return BlockingType.Permanent;
		return BlockingList[x, y];
	}

	// whether a character with this weight cannot walk on the cell (no weight: only free cells and soil are walkable)
	public bool IsPositionBlocked(Vector3 position, BaseCharacterWeight weight = null)
	{
		int x = Mathf.RoundToInt(position.x);
		int y = Mathf.RoundToInt(position.z);
		if(!IsInGrid(x, y))
			return true;
		return !CanPass(BlockingList[x, y], weight);
	}

	// nothing stands on the cell, nobody reserved it and the ground may be dug
	public bool IsPositionFree(Vector3 position)
	{
		int x = Mathf.RoundToInt(position.x);
		int y = Mathf.RoundToInt(position.z);
		if(!IsInGrid(x, y))
			return false;
		return BlockingList[x, y] == BlockingType.NotBlocked && !ReservedList[x, y] && !NoDiggingList[x, y];
	}

	public bool ArePathIslandsCurrent()
	{
		return PathIslandsCurrent;
	}

	// the areas a friendly character can walk between: 0 for cells nobody walks on, 1, 2... for each connected area
	public int[,] GetPathIslands()
	{
		if(!PathIslandsCurrent)
			UpdatePathIslands();
		return PathIslands;
	}

	// whether a friendly character can walk from one position to the other (or next to it when it stands on a blocked cell)
	public static bool PathExists(Vector3 from, Vector3 to)
	{
		int[,] islands = Instance.GetPathIslands();
		int fromIsland = Instance.GetIslandAtOrNextTo(islands, Mathf.RoundToInt(from.x), Mathf.RoundToInt(from.z), -1);
		if(fromIsland == 0)
			return false;
		return Instance.GetIslandAtOrNextTo(islands, Mathf.RoundToInt(to.x), Mathf.RoundToInt(to.z), fromIsland) == fromIsland;
	}

	public static IntVector2[] GetPath(Vector3 from, Vector3 to, BaseCharacterWeight weight)
	{
		return GetPath(from, to, weight, false);
	}

	// The cells to walk from 'from' to 'to', both included. When 'to' cannot be reached the path ends at the
	// reachable cell nearest to it. Empty when 'from' is outside of the grid.
	public static IntVector2[] GetPath(Vector3 from, Vector3 to, BaseCharacterWeight weight, bool debugPath)
	{
		IntVector2[] path = Instance.FindPath(Mathf.RoundToInt(from.x), Mathf.RoundToInt(from.z), Mathf.RoundToInt(to.x), Mathf.RoundToInt(to.z), weight);
		if(debugPath) {
			string cells = string.Empty;
			foreach(IntVector2 cell in path)
				cells += cell.ToString() + " ";
			Debug.Log("Path from " + from + " to " + to + ": " + cells);
		}
		return path;
	}

	private IntVector2[] FindPath(int startX, int startY, int goalX, int goalY, BaseCharacterWeight weight)
	{
		if(!IsInGrid(startX, startY))
			return new IntVector2[0];
		if(!IsInGrid(goalX, goalY)) {
			goalX = Mathf.Clamp(goalX, 0, Size - 1);
			goalY = Mathf.Clamp(goalY, 0, Size - 1);
		}

		int[,] cost = new int[Size, Size];
		int[,] cameFrom = new int[Size, Size];
		bool[,] closed = new bool[Size, Size];
		for(int x = 0; x < Size; x++) {
			for(int y = 0; y < Size; y++) {
				cost[x, y] = int.MaxValue;
				cameFrom[x, y] = -1;
			}
		}

		// of the cells that lie equally well, the one nearest to the goal goes first: of the ways of one length the path takes
		// the one that heads straight at the goal (its diagonal steps first)
		PriorityQueue<int, (int, int)> open = new PriorityQueue<int, (int, int)>();
		cost[startX, startY] = 0;
		int nearestDistance = Heuristic(startX, startY, goalX, goalY);
		open.Enqueue(startX * Size + startY, (nearestDistance, nearestDistance));
		int nearest = startX * Size + startY;

		while(open.Count > 0) {
			int current = open.Dequeue();
			int cx = current / Size;
			int cy = current % Size;
			if(closed[cx, cy])
				continue;
			closed[cx, cy] = true;

			int distance = Heuristic(cx, cy, goalX, goalY);
			if(distance < nearestDistance || (distance == nearestDistance && cost[cx, cy] < cost[nearest / Size, nearest % Size])) {
				nearest = current;
				nearestDistance = distance;
			}
			if(cx == goalX && cy == goalY)
				break;

			for(int dx = -1; dx <= 1; dx++) {
				for(int dy = -1; dy <= 1; dy++) {
					if(dx == 0 && dy == 0)
						continue;
					int nx = cx + dx;
					int ny = cy + dy;
					if(!IsInGrid(nx, ny) || closed[nx, ny] || !CanPass(BlockingList[nx, ny], weight))
						continue;
					if(dx != 0 && dy != 0 && (!CanPass(BlockingList[cx + dx, cy], weight) || !CanPass(BlockingList[cx, cy + dy], weight)))
						continue;
					int stepCost = (dx != 0 && dy != 0 ? DiagonalCost : StraightCost) + Mathf.RoundToInt(StraightCost * GetExtraCost(BlockingList[nx, ny], weight));
					int newCost = cost[cx, cy] + stepCost;
					if(newCost < cost[nx, ny]) {
						cost[nx, ny] = newCost;
						cameFrom[nx, ny] = current;
						int toGoal = Heuristic(nx, ny, goalX, goalY);
						open.Enqueue(nx * Size + ny, (newCost + toGoal, toGoal));
					}
				}
			}
		}

		List<IntVector2> path = new List<IntVector2>();
		int cell = nearest;
		while(cell != -1) {
			path.Add(new IntVector2(cell / Size, cell % Size));
			cell = cameFrom[cell / Size, cell % Size];
		}
		path.Reverse();
		return path.ToArray();
	}

	// the octile distance: the cheapest way on an empty grid
	private int Heuristic(int x, int y, int goalX, int goalY)
	{
		int dx = Mathf.Abs(goalX - x);
		int dy = Mathf.Abs(goalY - y);
		return StraightCost * Mathf.Max(dx, dy) + (DiagonalCost - StraightCost) * Mathf.Min(dx, dy);
	}

	private bool CanPass(BlockingType type, BaseCharacterWeight weight)
	{
		if(weight == null)
			return type == BlockingType.NotBlocked || type == BlockingType.IsHole;
		return weight.CanPass(type);
	}

	private float GetExtraCost(BlockingType type, BaseCharacterWeight weight)
	{
		if(weight == null)
			return 0f;
		return weight.GetExtraCost(type);
	}

	// islands are searched over the 4 neighbours: the diagonal steps a path may take never join two of them
	private void UpdatePathIslands()
	{
		PathIslands = new int[Size, Size];
		int island = 0;
		Stack<int> open = new Stack<int>();
		for(int x = 0; x < Size; x++) {
			for(int y = 0; y < Size; y++) {
				if(PathIslands[x, y] != 0 || !BaseCharacterWeight.CanFriendsPass(BlockingList[x, y]))
					continue;
				island++;
				PathIslands[x, y] = island;
				open.Push(x * Size + y);
				while(open.Count > 0) {
					int current = open.Pop();
					int cx = current / Size;
					int cy = current % Size;
					PushIslandNeighbour(open, cx + 1, cy, island);
					PushIslandNeighbour(open, cx - 1, cy, island);
					PushIslandNeighbour(open, cx, cy + 1, island);
					PushIslandNeighbour(open, cx, cy - 1, island);
				}
			}
		}
		PathIslandsCurrent = true;
	}

	private void PushIslandNeighbour(Stack<int> open, int x, int y, int island)
	{
		if(!IsInGrid(x, y) || PathIslands[x, y] != 0 || !BaseCharacterWeight.CanFriendsPass(BlockingList[x, y]))
			return;
		PathIslands[x, y] = island;
		open.Push(x * Size + y);
	}

	// the island of the cell; for a blocked cell the island of a neighbour (the preferred one when it is among them)
	private int GetIslandAtOrNextTo(int[,] islands, int x, int y, int preferred)
	{
		if(!IsInGrid(x, y))
			return 0;
		if(islands[x, y] != 0)
			return islands[x, y];
		int found = 0;
		for(int dx = -1; dx <= 1; dx++) {
			for(int dy = -1; dy <= 1; dy++) {
				if(!IsInGrid(x + dx, y + dy) || islands[x + dx, y + dy] == 0)
					continue;
				if(islands[x + dx, y + dy] == preferred)
					return preferred;
				if(found == 0)
					found = islands[x + dx, y + dy];
			}
		}
		return found;
	}

	private bool IsInGrid(int x, int y)
	{
		return x >= 0 && y >= 0 && x < Size && y < Size;
	}
}
