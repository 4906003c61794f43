using UnityEngine;

// Blocks a rectangle of grid cells for AStar while the object is there: Size cells along x and z, centred on the object (plus Offset)
public class BlockingAreaObject : MonoBehaviour
{
	public Vector2 Size = Vector2.one;
	public Vector2 Offset = Vector2.zero;
	public AStar.BlockingType Type = AStar.BlockingType.Permanent;

	private bool AddRemoveCalled = false;
	private bool IsBlocking = false;
	private AStar.BlockingType BlockedType;
	private int MinX;
	private int MinZ;
	private int Width;
	private int Depth;

	// an upgrade or obstacle that already set the blocking on its own start is left as it is
	private void Start()
	{
		if(!AddRemoveCalled)
			AddBlocking();
	}

	public void AddBlocking()
	{
		AddRemoveCalled = true;
		if(IsBlocking)
			RemoveBlocking();
		Width = Mathf.Max(1, Mathf.RoundToInt(Size.x));
		Depth = Mathf.Max(1, Mathf.RoundToInt(Size.y));
		BlockedType = Type;
		MinX = Mathf.RoundToInt(transform.position.x + Offset.x - (Width - 1) * 0.5f);
		MinZ = Mathf.RoundToInt(transform.position.z + Offset.y - (Depth - 1) * 0.5f);
		for(int x = MinX; x < MinX + Width; x++) {
			for(int z = MinZ; z < MinZ + Depth; z++) {
				AStar.Instance.AddToBlockingList(x, z, BlockedType);
			}
		}
		IsBlocking = true;
	}

	public void RemoveBlocking()
	{
		AddRemoveCalled = true;
		if(!IsBlocking)
			return;
		IsBlocking = false;
		for(int x = MinX; x < MinX + Width; x++) {
			for(int z = MinZ; z < MinZ + Depth; z++) {
				// something else may have taken the cell since
				if(AStar.Instance.GetBlockingType(new Vector3(x, 0f, z)) == BlockedType)
					AStar.Instance.RemoveFromBlockingList(x, z);
			}
		}
	}

	private void OnDestroy()
	{
		RemoveBlocking();
	}
}
