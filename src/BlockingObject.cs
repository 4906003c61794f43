using UnityEngine;

// Blocks the grid cell the object stands on for AStar while the object is there
public class BlockingObject : MonoBehaviour
{
	public AStar.BlockingType Type = AStar.BlockingType.Permanent;

	private bool AddRemoveCalled = false;
	private bool IsBlocking = false;
	private AStar.BlockingType BlockedType;
	private int BlockedX;
	private int BlockedZ;

	// an upgrade or obstacle that already set the blocking on its own start is left as it is
	private void Start()
	{
		if(!AddRemoveCalled)
			AddBlocking(Type);
	}

	public void AddBlocking(AStar.BlockingType type)
	{
		AddRemoveCalled = true;
		if(IsBlocking)
			RemoveBlocking();
		Vector3 gridPosition = Helper.GetGridPosition(transform.position);
		BlockedX = (int)gridPosition.x;
		BlockedZ = (int)gridPosition.z;
		BlockedType = type;
		AStar.Instance.AddToBlockingList(BlockedX, BlockedZ, type);
		IsBlocking = true;
	}

	public void RemoveBlocking()
	{
		AddRemoveCalled = true;
		if(!IsBlocking)
			return;
		IsBlocking = false;
		// something else may have taken the cell since
		if(AStar.Instance.GetBlockingType(new Vector3(BlockedX, 0f, BlockedZ)) == BlockedType)
			AStar.Instance.RemoveFromBlockingList(BlockedX, BlockedZ);
	}

	private void OnDestroy()
	{
		RemoveBlocking();
	}
}
