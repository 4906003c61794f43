using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Dialogs, trading with the merchant, the craftsman's upgrades and the professor, played from the start.
public class TradingTests
{
	// what the dialog shows this frame: the current event's type (or "-" outside a dialog) and the figures in the dialog view
	private static string DialogState()
	{
		if(GameState.Mode != GameMode.Dialog)
			return "-";
		DialogEvent current = Dialog.GetControl().GetCurrentEvent();
		return (current == null ? "none" : current.Type.ToString()) + " " + Figures().Count();
	}

	// the figures moved into the dialog view (children of the dialog camera beside its fade plane), by their side
	private static IEnumerable<float> Figures()
	{
		return GameObject.Find("Camera Dialog").transform.Cast<Transform>().Where(t => t.name != "FadeOutPlane").Select(t => t.localPosition.x);
	}

	[Fact]
	public void MentorsDialogMovesTheFiguresInWaitsForItsTimeAndIsSkippedBySpace()
	{
		List<string> seen = new List<string>();
		List<float> figures = new List<float>();
		int textFrames = 0;
		// each frame: what the dialog shows; Space once the text has stood for 45 frames (1.5 s of its 3 s)
		Func<string> frame = () =>
		{
			seen.Add(DialogState());
			if(seen.Last().StartsWith("Text"))
			{
				textFrames++;
				if(textFrames == 10)
					figures.AddRange(Figures());
				if(textFrames == 45)
					return "key Space";
			}
			return "frames 1";
		};
		StoryChapter010Preface preface = null;
		string[] screen = null;
		new Start().Here(GameTests.ToFarm(story: true), GameTests.AfterOpening,
			Start.Look(() => preface = (StoryChapter010Preface)Control.GetStoryteller().CurrentChapter), Start.On("object", "Mentor"),
			Enumerable.Repeat(frame, 60), Start.Look(() => screen = GUI.HostDrawnLines().ToArray()), Enumerable.Repeat(frame, 60));

		// the text under the dialog's key, in a bubble of the owner on the right
		Assert.Contains(screen, line => line.StartsWith("label ") && line.EndsWith(" Welcome, neighbour! Go and say hello to the farmer next door."));
		Assert.NotNull(Start.Find(screen, "texture", "ArrowRight"));
		// mentor and player moved in (two figures in the dialog view), the text waited without a click, Space ended it
		List<string> dialog = seen.Where(s => s != "-").Distinct().ToList();
		Assert.Equal(new[] { "MoveIn 1", "MoveIn 2", "Text 2", "MoveOut 2" }, dialog);
		Assert.Equal(45, textFrames);
		Assert.Equal(new[] { -2.9f, 2.9f }, figures.OrderBy(x => x));
		Assert.True(preface.IsDialogFinished(preface.MentorWelcomeNeighbour));
		Assert.Equal("-", seen.Last());
		Assert.Empty(Figures());
	}
}
