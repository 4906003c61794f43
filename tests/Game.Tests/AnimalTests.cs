using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The animals of the farm: the cow, the chickens, the feeding trough and the treadmill.
public class AnimalTests
{
	private static Cow TheCow()
	{
		return (Cow)UnityEngine.Object.FindObjectOfType(typeof(Cow));
	}

	// the prologue's cow has no milk: a click makes the player talk to her, which makes her a little happier each time
	// while her milk slowly goes down, until she has enough to be milked: the milk goes into the player's hand
	[Fact]
	public void ClickingTheCowTalksToHerUntilSheHasMilkEnoughAndThenMilksHer()
	{
		List<float> milk = new List<float>();
		List<ItemType> hand = new List<ItemType>();
		Func<string> look = () => { milk.Add(TheCow().GetMilkLevel()); hand.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		object[] talk = { Start.On("object", "Cow(Clone)"), "frames 75", look };
		new Start().Here(GameTests.ToFarm(story: true), GameTests.AfterOpening, Start.On("object", "Cow(Clone)"), "frames 150", look,
			Enumerable.Repeat(talk, 10), Start.On("object", "Cow(Clone)"), "frames 150", look);

		// talked to, not milked: a little milk that goes down again until the next talk
		Assert.InRange(milk[0], 0.045f, 0.05f);
		Assert.InRange(milk[1] - milk[0], 0.04f, 0.0475f);
		Assert.True(milk[10] >= TheCow().MilkNeededForMilking, string.Join(" ", milk));
		Assert.DoesNotContain(ItemType.Milk, hand.Take(11));
		// milked: her milk is gone, five milk in the hand
		Assert.Equal(0f, milk[11]);
		Assert.Equal(ItemType.Milk, hand[11]);
		Assert.Equal(5, Control.GetPlayer().ObjectInHand.GetComponent<Collectable>().Amount);
	}
}
