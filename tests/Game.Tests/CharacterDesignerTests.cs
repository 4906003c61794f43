using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The character designer (Story / Endless in the main menu) and its difficulty menu, run through the start.
public class CharacterDesignerTests
{
	// Input lines read by the start one by one; a line given as a function is made when the start reads it,
	// from what the game shows then (or it looks at the game and gives a "#" comment line).
	private class LiveLines : TextReader
	{
		private readonly Queue<Func<string>> Lines;

		public LiveLines(IEnumerable<Func<string>> lines)
		{
			Lines = new Queue<Func<string>>(lines);
		}

		public override string ReadLine()
		{
			return Lines.Count > 0 ? Lines.Dequeue()() : null;
		}
	}

	// runs the start here, so that the game can be looked at during and after the run
	private static string[] Play(params object[] lines)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", new Start().DataPath);
		UnityEngine.Random.seed = 3;
		IEnumerable<Func<string>> all = lines.SelectMany(line => line as Func<string>[] ?? new[] { line as Func<string> ?? (() => (string)line) });
		StringWriter output = new StringWriter();
		Driver.Run(new LiveLines(all), output);
		return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	private static Func<string> Click(string kind, string text)
	{
		return () => Start.Click(GUI.HostDrawnLines().ToArray(), kind, text);
	}

	private static Func<string> Look(Action look)
	{
		return () => { look(); return "#"; };
	}

	private static object[] ToDesigner(string mode)
	{
		return new object[] { "frames 90", Click("button", mode), "frames 30" };
	}

	// the '>' (or '<') button of a designer row, found by the row's label (column 1: the colour beside it)
	private static Func<string> Step(string label, int shift = 1, int column = 0)
	{
		return () =>
		{
			string line = Start.Find(GUI.HostDrawnLines().ToArray(), "label", label);
			int[] rect = line.Split(' ')[1].Split(',').Select(int.Parse).ToArray();
			return "click " + (column * 210 + (shift > 0 ? rect[0] + 130 : rect[0] - 20)) + " " + (rect[1] + 20);
		};
	}

	// what a character wears: attachment file and texture variation per position, texture file per layer
	private static Dictionary<string, string> LookOf(BaseCharacter character)
	{
		Dictionary<string, string> look = new Dictionary<string, string>();
		foreach(CharacterAttachmentData data in character.GetAttachments().GetCurrentData().Where(d => d != null))
			look[data.Layer.ToString()] = data.Filename + "#" + data.TextureVariationIndex;
		foreach(CharacterTextureData data in character.GetFaceTextures().Concat(character.GetClothTextures()))
			look[data.Layer.ToString()] = data.Filename;
		return look;
	}

	private static BaseCharacter Doll(string gender)
	{
		return GameObject.Find("Doll " + gender).GetComponent<BaseCharacter>();
	}

	// the character shows what it wears: attachments on its bones with their texture, layer textures on its materials
	private static void AssertShown(BaseCharacter character)
	{
		foreach(CharacterAttachmentData data in character.GetAttachments().GetCurrentData().Where(d => d != null))
		{
			Transform shown = Helper.GetChildRecursively(character.transform, "Attachment " + data.Layer);
			Assert.Same(data.Textures[data.TextureVariationIndex], shown.renderer.material.mainTexture);
			Assert.Equal(data.Layer == AttachmentPosition.Neck ? "Neck" : "Head", shown.parent.name);
		}
		List<Texture> layers = character.GetAnimatedObject().transform.GetChild(0).renderer.materials
			.SelectMany(m => Enumerable.Range(1, 4).Select(i => m.GetTexture(i == 1 ? "_MainTex" : "_MainTex" + i))).ToList();
		foreach(CharacterTextureData data in character.GetFaceTextures().Concat(character.GetClothTextures()))
			Assert.Contains(data.Texture, layers);
	}

	[Fact]
	public void NameGenderEveryPartAndRandomizeChangeTheDoll()
	{
		string[] parts = { "Hair", "Hair color", "Beard", "Beard color", "Eyebrows", "Eyes", "Nose", "Mouth", "Jacket", "Shirt", "Trousers", "Shoes", "Head", "Face", "Neck" };
		Dictionary<string, string> male = null, female = null, femaleStepped = null;
		Play(ToDesigner("Story"), Look(() => { male = LookOf(Doll("Male")); female = LookOf(Doll("Female")); }),
			"type Bob 1!", parts.Select(p => Step(p)).ToArray(), Step("Head", 1, 1),
			Click("button", "Female"), "type Alice", Step("Hair", -1), Look(() => femaleStepped = LookOf(Doll("Female"))),
			Click("button", "Random"));

		CharacterDesignerGui designer = UnityEngine.Object.FindObjectOfType<CharacterDesignerGui>();
		Assert.Equal("Bob 1", designer.MaleName);
		Assert.Equal("Alice", designer.FemaleName);
		Assert.True(Doll("Female").transform.position.y > Doll("Male").transform.position.y + 50, "the female doll is shown");

		Dictionary<string, string> changed = LookOf(Doll("Male"));
		foreach(string part in new[] { "Hair", "FacialHair", "Eyebrows", "Eyes", "Nose", "Mouth", "Jacket", "Shirt", "Pants", "Shoes", "Head", "Face", "Neck" })
			Assert.True(male.GetValueOrDefault(part) != changed.GetValueOrDefault(part), part + " did not change: " + male.GetValueOrDefault(part));
		// the colour buttons step hair and beard to their next texture, the hat to its second one
		Assert.Equal((int.Parse(male["Hair"].Split('#')[1]) + 1) % 4, int.Parse(changed["Hair"].Split('#')[1]));
		Assert.EndsWith("#1", changed["Head"]);
		Assert.NotEqual(female["Hair"], femaleStepped["Hair"]);
		Assert.NotEqual(femaleStepped.OrderBy(p => p.Key), LookOf(Doll("Female")).OrderBy(p => p.Key));
		AssertShown(Doll("Male"));
		AssertShown(Doll("Female"));
	}
}
