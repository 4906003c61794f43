using UnityEngine;

public class SavegamePreviewData
{
	public bool IsValid;
	public string Filename;
	public string Playername;
	public string Chapter;
	public string Date;
}
