// How much the game explains (GameState.TutorialMode).
public enum TutorialMode
{
	// no tutorial hints
	Off = 0,
	None = Off,

	// tutorial hints on: chosen in the difficulty menu (Advanced) or the options (Boxes); shown by Tutorial (Active) and the cooking game (CookingGame)
	Active,
	Advanced = Active,
	Boxes = Active,
	CookingGame = Active,

	// only the hints the story needs
	Minimal,

	// the demo version's tutorial
	DemoGame
}
