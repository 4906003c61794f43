using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Farming on the farm of an endless game (issue 9): each job played from the start, tools taken from the HUD.
public class FarmingTests
{
	private static Soil SoilAt(int x, int z)
	{
		return Control.GetTerrain().GetSoil(new Vector3(x, 0, z));
	}

	[Fact]
	public void DoubleClickWithTheShovelDigsAPatchAndAClickWithItRemovesIt()
	{
		List<bool> dug = new List<bool>();
		Func<string> look = () => { dug.Add(SoilAt(32, 50) != null); return "frames 1"; };
		new Start().Here(GameTests.ToFarm(story: false), "key Alpha1", "frames 20", GameTests.ClickCell(32, 50), GameTests.ClickCell(32, 50), "frames 150", look,
			GameTests.ClickCell(32, 50), "frames 150", look);

		Assert.Equal(new[] { true, false }, dug);
		Assert.False(AStar.Instance.IsPositionBlocked(new Vector3(32, 0, 50)));
	}

	[Fact]
	public void SeedsFromTheirBagsAreSownOnPatches()
	{
		List<object> seen = new List<object>();
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "key Alpha1", "frames 20", GameTests.ClickCell(30, 54), GameTests.ClickCell(30, 54), "frames 120",
			GameTests.ClickCell(31, 54), GameTests.ClickCell(31, 54), "frames 120",
			Start.On("object", "Corn Seeds"), "frames 120", GameTests.ClickCell(30, 54), "frames 120",
			Start.On("object", "Gras Seeds"), "frames 120", GameTests.ClickCell(31, 54), "frames 120");

		Assert.Equal(PlantType.Corn, SoilAt(30, 54).GetPlant().GetComponent<NormalPlantData>().Type);
		Assert.NotNull(SoilAt(30, 54).GetPlant().GetComponent<NormalPlant>());
		Assert.NotNull(SoilAt(31, 54).GetPlant().GetComponent<GrasPlant>());
		Assert.Equal(4, GameObject.Find("Gras Seeds").GetComponent<Collectable>().Amount);
	}
}
