using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ScratchTests
{
	private readonly ITestOutputHelper Out;
	public ScratchTests(ITestOutputHelper output) { Out = output; }
	[Fact]
	public void Probe()
	{
		Minion m = null;
		Func<string, Func<string>> log = n => Start.Look(() => { m = m ?? GameObject.FindObjectOfType<Minion>(); Out.WriteLine(n + " f" + Time.frameCount + " day " + Control.GetDaycycle().GetProgress() + " mode " + GameState.Mode + (m == null ? "" : " minion " + (m.transform.position.x + "," + m.transform.position.y + "," + m.transform.position.z) + " tent " + (m.GetHomeTent() == null ? "-" : m.GetHomeTent().name) + " wants " + m.WantsFoodType + " task " + m.GetComponent<BaseCharacter>().GetTaskQueue().GetCurrentTask())); });
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", Start.Look(() => { Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT1").Upgrade.OnUpgrade(); Control.GetStoryteller().OnUpgradeBuilt("UPGRADE_TENT1"); }),
			"key LeftShift+LeftControl+F5", "frames 2", "key M", "frames 2", log("spawn"), Start.On("texture", "Forward"),
			"frames 100", Start.Look(() => typeof(Minion).GetMethod("InhabitAvailableTent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(m, null)),
			Enumerable.Range(0, 60).SelectMany(i => new object[] { "move 100 " + (100 + i % 2), "frames 100", log("w" + i) }),
			Start.Look(() => { var c = Control.GetMainCamera().WorldToScreenPoint(m.collider.bounds.center); Out.WriteLine("screen " + c); }));
	}
}
