using UnityEngine;

// The rules by which AStar finds a path for one character: the cells it may walk on and what they cost on top of the step
public class BaseCharacterWeight
{
	public GameObject Owner;

	public virtual bool CanPass(AStar.BlockingType type)
	{
		switch(type) {
		case AStar.BlockingType.NotBlocked:
		case AStar.BlockingType.IsHole:
			return true;
		case AStar.BlockingType.BlockEverything:
			// a fence gate opens for friends (FenceGateTrigger)
			return IsOwnerFriend();
		default:
			return false;
		}
	}

	// soil is walked around when there is another way, so are the gates
	public virtual float GetExtraCost(AStar.BlockingType type)
	{
		switch(type) {
		case AStar.BlockingType.IsHole:
			return 0.5f;
		case AStar.BlockingType.BlockEverything:
			return 1f;
		default:
			return 0f;
		}
	}

	// the cells that some friendly character can walk on
	public static bool CanFriendsPass(AStar.BlockingType type)
	{
		return type == AStar.BlockingType.NotBlocked || type == AStar.BlockingType.IsHole || type == AStar.BlockingType.BlockEverything;
	}

	protected bool IsOwnerFriend()
	{
		if(Owner == null)
			return false;
		BaseCharacter character = Owner.GetComponent<BaseCharacter>();
		return character != null && character.FightTeam == FightTeamType.Friend;
	}
}
