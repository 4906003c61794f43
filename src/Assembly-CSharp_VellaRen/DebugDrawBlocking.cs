/*
 * Gives developer hotkeys and scene-view overlays for the pathfinding grid. Outside developer
 * mode, Update answers only the Ctrl+Shift+F5 toggle. Inside it, function and number keys change
 * game speed, plant growth and time of day, take screenshots, and save or load four quick slots,
 * each confirmed through a speech popup. OnDrawGizmos draws the blocking, reserved, no-digging and
 * path-island layers from AStar.Instance as cubes on a fixed 100 by 100 cell grid, each only while
 * its flag is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugDrawBlocking : MonoBehaviour
{
	public bool DrawBlockingList = false;
	public bool DrawReservecList = false;
	public bool DrawNoDiggingList = false;
	public bool DrawGrid = false;
	public bool DrawPathIslands = false;
    /// <summary>
    /// Copied from GameState.DishesAccepted in every Update, so the component shows the current
    /// count.
    /// </summary>
    public int CustomersAccepted;

    private int ScreenshotId = -1;

    void Update()
    {
        CustomersAccepted = GameState.DishesAccepted;

        if (GameState.DeveloperMode)
        {
            // The LeftShift guard keeps Ctrl+Shift+F5, the developer-mode toggle below, from also
            // resetting the speed.
            if (Input.GetKeyDown(KeyCode.F5) && !Input.GetKey(KeyCode.LeftShift))
            {
                Time.timeScale = 1f;
                Control.GetSpeechPopup().ShowTextbox("Game Speed is now 1x", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }
            if (Input.GetKeyDown(KeyCode.F6))
            {
                Time.timeScale = 3f;
                Control.GetSpeechPopup().ShowTextbox("Game Speed is now 3x", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }
            if (Input.GetKeyDown(KeyCode.F7))
            {
                Time.timeScale = 10f;
                Control.GetSpeechPopup().ShowTextbox("Game Speed is now 10x", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }
            if (Input.GetKeyDown(KeyCode.F8))
            {
                Time.timeScale = 20f;
                Control.GetSpeechPopup().ShowTextbox("Game Speed is now 20x", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }

            if (Input.GetKeyDown(KeyCode.F9))
            {
                GameState.GrowSpeedModifier = 1f;
                Control.GetSpeechPopup().ShowTextbox("Plants are now growing at regular speed", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                GameState.GrowSpeedModifier = 50f;
                Control.GetSpeechPopup().ShowTextbox("Plants are now growing very fast", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }

            if (Input.GetKeyDown(KeyCode.F12))
            {
                // A lone F12 only shows a hint. The capture runs as a coroutine because it spans
                // several frames.
                if (Input.GetKey(KeyCode.LeftShift))
                    StartCoroutine(this.TakeScreenshot());
                else
                    Control.GetSpeechPopup().ShowTextbox("Shift + F12 to take a high res screenshot", 2f, Screen.height * 0.7f, Color.white, Color.black);
            }

            // SetProgress takes a fraction of the day cycle; 0, 0.25, 0.5 and 0.75 are used for
            // morning, noon, evening and night.
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                Control.GetDaycycle().SetProgress(0f);
                Control.GetSpeechPopup().ShowTextbox("Set daytime to morning", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }

            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                Control.GetDaycycle().SetProgress(0.25f);
                Control.GetSpeechPopup().ShowTextbox("Set daytime to noon", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }

            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                Control.GetDaycycle().SetProgress(0.5f);
                Control.GetSpeechPopup().ShowTextbox("Set daytime to evening", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                Control.GetDaycycle().SetProgress(0.75f);
                Control.GetSpeechPopup().ShowTextbox("Set daytime to night", 4f, Screen.height * 0.7f, Color.white, Color.black);
            }
			
			// Each quick slot uses one key both ways: the plain key saves and Ctrl+Shift plus the
			// key loads.
			SaveLoad(KeyCode.F1, "Quicksave 1");
			SaveLoad(KeyCode.F2, "Quicksave 2");
			SaveLoad(KeyCode.F3, "Quicksave 3");
			SaveLoad(KeyCode.F4, "Quicksave 4");
        }

        // Checked outside the developer-mode block so the toggle works in both states. When the
        // mode is switched on, the hotkeys above were already skipped this frame, so they start
        // working on the next frame.
        if (Input.GetKeyDown(KeyCode.F5) && Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl))
        {
            GameState.DeveloperMode = !GameState.DeveloperMode;
            if (GameState.DeveloperMode)
                Control.GetSpeechPopup().ShowTextbox("Developer Mode on", 3f, Screen.height * 0.8f, Color.white, Color.black);
            else
                Control.GetSpeechPopup().ShowTextbox("Developer Mode off", 3f, Screen.height * 0.8f, Color.white, Color.black);
        }
    }
	
	private void SaveLoad(KeyCode code, string name)
	{
		if (Input.GetKeyDown(code))
        {
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl))
            {
                LevelLoader.LoadSavegame(name);
            }
            else
            {
				// The confirmation appears only when SaveGame returns true. The KeyCode
				// concatenates as its name, giving "Saved to quickslot F1".
				if (Control.GetSavegameManager().SaveGame(name))
					Control.GetSpeechPopup().ShowTextbox("Saved to quickslot " + code + ". (Ctrl + Shift + " + code + " to load)", 5f, Screen.height * 0.7f, Color.white, Color.black);
            }
        }
	}

    /// <summary>
    /// Picks the first free FFYL####.png name. The editor uses a fixed folder. A build uses a
    /// Screenshots folder next to the data folder: two levels up on macOS to leave the app bundle,
    /// one level up elsewhere. Returns an empty string when all 10000 numbers are taken.
    /// </summary>
    private string GetScreenshotFilename()
    {
        string path = "E:\\Unity Projects\\FarmForYourLife\\Screenshots\\";
        if (!Application.isEditor)
        {
            path = Application.dataPath;
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                path += "/../../Screenshots/";
            }
            else
            {
                path += "/../Screenshots/";
            }
        }

        if (!System.IO.Directory.Exists(path))
            System.IO.Directory.CreateDirectory(path);

        ScreenshotId = 0;

        //First check which files exist:
        List<string> FileList = new List<string>(System.IO.Directory.GetFiles(path));
        bool[] FilesUsed = new bool[10000];
        foreach (var file in FileList)
        {
            if (file.Length < 8)
                continue;
            // Reads the four characters before a four-character extension, so "FFYL0042.png"
            // yields "0042" and marks slot 42 as used, whatever the file's prefix.
            string numberSubstring = file.Substring(file.Length - 8, 4);
            int fileNumber;
            // Four characters parse to at most 9999, which fits the 10000-slot array. A string
            // like "-123" parses as negative and is skipped.
            if (!int.TryParse(numberSubstring, out fileNumber) || fileNumber < 0)
                continue;
            FilesUsed[fileNumber] = true;
        }

        //Find the id of a unused slot:
        for (int i = 0; i < FilesUsed.Length; i++)
        {
            if (FilesUsed[i] == false)
            {
                return path + "FFYL" + i.ToString("0000") + ".png";
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Switches to GameMode.HqScreenshot and yields once so that a frame renders in that mode
    /// before the capture. Errors while preparing the folder are caught and reported through the
    /// empty-filename message, which also restores Normal mode.
    /// </summary>
    private IEnumerator TakeScreenshot()
    {
        GameState.Mode = GameMode.HqScreenshot;
        yield return null;

        string filename = string.Empty;
        try
        {
            filename = GetScreenshotFilename();
        }
        catch (System.Exception)
        {
            // no folder for the screenshots: told below
        }
        if (filename == string.Empty)
        {
            Control.GetSpeechPopup().ShowTextbox("Couldn't find location to save the screenshot", 4f, Screen.height * 0.7f, Color.white, Color.black);
            GameState.Mode = GameMode.Normal;
            yield break;
        }

        // The second argument is Unity's supersize factor, so the image is four times the screen
        // resolution in each dimension. Unity writes the capture at the end of the frame, hence
        // the yield before the mode is restored.
        Application.CaptureScreenshot(filename, 4);
        yield return null;

        GameState.Mode = GameMode.Normal;
        yield return null;

        Control.GetSpeechPopup().ShowTextbox("Screenshot saved to '" + filename + "'", 4f, Screen.height * 0.7f, Color.white, Color.black);
    }

	/// <summary>
	/// Each layer method returns at once unless its flag is set. All layers except the grid also
	/// need AStar.Instance.
	/// </summary>
	void OnDrawGizmos()
	{
		DoDrawBlockingList();
		DoDrawReservedList();
		DoDrawNoDiggingList();
		DoDrawGrid();
		DoDrawPathIslands();
	}

	/// <summary>
	/// Covers every overlay flag except DrawGrid.
	/// </summary>
	void HideAllDrawings()
	{
		DrawBlockingList = false;
		DrawReservecList = false;
		DrawNoDiggingList = false;
		DrawPathIslands = false;
	}

	void ShowAllDrawings()
	{
		DrawBlockingList = true;
		DrawReservecList = true;
		DrawNoDiggingList = true;
		DrawPathIslands = true;
	}

	void DoDrawBlockingList()
	{
		if (!this.DrawBlockingList)
			return;

		if (AStar.Instance == null)
			return;

		// Indexes a fixed 0-99 range on both axes, so the AStar grid must be at least 100 by 100.
		// Each cell is a unit cube centred on its integer coordinates, and blocking types without
		// a case below are not drawn.
		AStar.BlockingType[,] blocked = AStar.Instance.GetBlockingList();

		for (int x = 0; x < 100; x++)
		{
			for (int y = 0; y < 100; y++)
			{
				switch (blocked[x, y])
				{
					case AStar.BlockingType.Permanent:
						Gizmos.color = new Color(1f, 0f, 0f, 0.4F); // transparent red
						Gizmos.DrawCube(new Vector3(x, 0.5f, y), new Vector3(1f, 1f, 1f));
						break;
					case AStar.BlockingType.Temporary:
						Gizmos.color = new Color(1f, 0f, 0.3f, 0.4F); // transparent red
						Gizmos.DrawCube(new Vector3(x, 0.5f, y), new Vector3(1f, 1f, 1f));
						break;
					case AStar.BlockingType.Grid:
						Gizmos.color = new Color(0.7f, 0f, 0.8f, 0.4F); // transparent purple
						Gizmos.DrawCube(new Vector3(x, 0.5f, y), new Vector3(1f, 1f, 1f));
						break;
				}
			}
		}
	}

	void DoDrawNoDiggingList()
	{
		if (!DrawNoDiggingList)
			return;

		if (AStar.Instance == null)
			return;

		bool[,] noDigging = AStar.Instance.GetNoDiggingList();

		Gizmos.color = new Color(0f, 0f, 1f, 0.4F); // transparent blue

		for (int x = 0; x < 100; x++)
		{
			for (int y = 0; y < 100; y++)
			{
				if (noDigging[x, y])
				{
					// These cubes are half-height, from 0 to 0.5 up, while the other layers draw
					// unit-high cubes.
					Gizmos.DrawCube(new Vector3(x, 0.25f, y), new Vector3(1f, 0.5f, 1f));
				}
			}
		}
	}

	void DoDrawReservedList()
	{
		if (!DrawReservecList)
			return;

		if (AStar.Instance == null)
			return;

		bool[,] reserved = AStar.Instance.GetReservedList();

		Gizmos.color = new Color(0f, 1f, 0f, 0.4F); // transparent green

		for (int x = 0; x < 100; x++)
		{
			for (int y = 0; y < 100; y++)
			{
				if (reserved[x, y])
				{
					Gizmos.DrawCube(new Vector3(x, 0.5f, y), new Vector3(1f, 1f, 1f));
				}
			}
		}
	}

	void DoDrawGrid()
	{
		if (!DrawGrid)
			return;
		int minX = 0;
		int maxX = 99;
		int minY = 0;
		int maxY = 99;

		Gizmos.color = new Color(1f, 1f, 1f, 0.15f);

		//Create horizontal lines:
		for (int x = minX; x <= maxX; x++)
		{
			// The 0.5 offset puts the lines on cell borders, since cells are drawn centred on
			// integer coordinates. Lines run from 0.5 to 99.5.
			Gizmos.DrawLine(new Vector3(x + 0.5f, 0f, minY + 0.5f), new Vector3(x + 0.5f, 0f, maxY + 0.5f));
		}

		//Create vertical lines:
		for (int y = minY; y <= maxY; y++)
		{
			Gizmos.DrawLine(new Vector3(minX + 0.5f, 0f, y + 0.5f), new Vector3(maxX + 0.5f, 0f, y + 0.5f));
		}
	}
	
	/// <summary>
	/// Id -1 is faint white and 0 is fully transparent. Ids 1 to 6 get distinct colours, and every
	/// higher id shares translucent black.
	/// </summary>
	Color GetIslandColor(int islandId)
	{
		switch (islandId)
		{
			case -1: return new Color(1f, 1f, 1f, 0.2f);
			case 0: return new Color(0f, 0f, 0f, 0f);
			case 1: return new Color(1f, 0f, 0f, 0.4f);
			case 2: return new Color(0f, 1f, 0f, 0.4f);
			case 3: return new Color(0f, 0f, 1f, 0.4f);
			case 4: return new Color(1f, 1f, 0f, 0.4f);
			case 5: return new Color(1f, 0f, 1f, 0.4f);
			case 6: return new Color(0f, 1f, 1f, 0.4f);
		}
		return new Color(0f, 0f, 0f, 0.4f);
	}
	
	void DoDrawPathIslands()
	{
		if (!DrawPathIslands)
			return;

		// Nothing is drawn while AStar reports the island map as not current.
		if (AStar.Instance == null || !AStar.Instance.ArePathIslandsCurrent())
			return;

		int[,] pathIslands = AStar.Instance.GetPathIslands();
		for (int x = 0; x < 100; x++)
		{
			for (int y = 0; y < 100; y++)
			{
				// Cells with id 0 are skipped outright, which matches the transparent colour
				// GetIslandColor gives them.
				if (pathIslands[x, y] != 0)
				{
					Gizmos.color = GetIslandColor(pathIslands[x, y]);
					Gizmos.DrawCube(new Vector3(x, 0.5f, y), new Vector3(1f, 1f, 1f));
				}
			}
		}
	}
}
