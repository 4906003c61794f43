/*
 * Quest condition that counts the objects tagged Soil against Amount and shows that count as
 * progress.
 */
using UnityEngine;

public class HaveSoilsQuest : BaseQuest
{
    string Description;

    int Amount;

    int Counter;

    public HaveSoilsQuest(string description, int amount, bool cacheResult)
        : base(cacheResult)
    {
        Description = description;
        Amount = amount;
    }

    float StartTime;

    protected override bool GetIsConditionMet()
    {
		GameObject[] soils = GameObject.FindGameObjectsWithTag("Soil");
        Counter = soils.Length;

        return (Counter >= Amount);
    }

    public override string GetDescription()
    {
        return Language.Get(Description) + " (" + Counter + "/" + Amount + ")";
    }

    public override void OnQuestAdded()
    {
        StartTime = GameState.Time;
    }

    public override bool DrawHelperText()
    {
        if (Counter > 0)
        {
            return false;
        }

        // Helper text appears only while no soil exists and more than 30 seconds of GameState.Time
        // have passed since OnQuestAdded set StartTime; a quest added at 100 shows it from just
        // after 130.
        return StartTime + 30 < GameState.Time;
    }

    public override string GetHelperText()
    {
        return Language.Get("QUEST_HELP_DOUBLECLICK_TO_DIG");
    }
}
