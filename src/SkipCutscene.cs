// A chapter's way to jump to the end of the cutscene that is playing (GameState.SkipCutsceneFunction,
// called by the in-game menu's skip button); returns whether the screen should fade in again.
public delegate bool SkipCutscene();
