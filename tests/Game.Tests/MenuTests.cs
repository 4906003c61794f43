using System.Linq;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootShowsTheMainMenu()
	{
		string[] screen = new Start().Run("frames 90", "screen");
		foreach(string button in new[] { "Story", "Endless game", "Load game", "Options", "Credits", "Exit" })
			Assert.NotNull(Start.Find(screen, "button", button));
		Assert.Null(Start.Find(screen, "button", "Resume"));
		Assert.Contains("scene MainMenu", screen);
	}
}
