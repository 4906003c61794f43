// What the game is doing right now (GameState.Mode). The game's files name some states in
// several ways; names that mean the same state are one value.
public enum GameMode
{
	// normal play: the player walks, clicks and works; also the state after a dialog (Action, NoDialog)
	Normal = 0,
	Ingame = Normal,
	Play = Normal,
	ModeGame = Normal,
	GameRunning = Normal,
	Farm = Normal,
	Walking = Normal,
	Controling = Normal,
	BuildMode = Normal,
	Action = Normal,
	NoDialog = Normal,

	// a conversation shown by DialogControl
	Dialog,
	Dialogue = Dialog,

	// a scripted scene: Escape pauses it and offers GameState.SkipCutsceneFunction
	Cutscene,
	InCutscene = Cutscene,
	DoingSomething = Cutscene,

	// a cutscene paused with Escape
	CutscenePaused,

	// the in-game menu is open
	Paused,

	// paused while the notebook is shown (black bars)
	NotebookPaused,

	// a tutorial hint stopped the game until it is clicked
	TutorialPause,

	// a menu window (cooking menu) takes the clicks
	UI,

	// a level is being loaded
	Loading,

	// the map camera is in use
	MapMode,

	// editing tools
	Editor,

	// a scripted event that shows speech popups
	Event,

	// a high-resolution screenshot is being taken
	HqScreenshot
}
