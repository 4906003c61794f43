using UnityEngine;

// The bikers ride at the farm and break through its fences: a fence is passable for them, but dear,
// so that the path crosses a fence only where there is no way around it
public class BikerAttackWeight : BaseCharacterWeight
{
	private const float FenceCost = 20f;

	public override bool CanPass(AStar.BlockingType type)
	{
		if(type == AStar.BlockingType.Grid)
			return true;
		return base.CanPass(type);
	}

	public override float GetExtraCost(AStar.BlockingType type)
	{
		if(type == AStar.BlockingType.Grid)
			return FenceCost;
		return base.GetExtraCost(type);
	}
}
