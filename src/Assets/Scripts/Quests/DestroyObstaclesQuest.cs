/*
 * Counts obstacles destroyed since the quest was created: the constructor records how many tagged
 * obstacles already have no hitpoints, and each check subtracts that baseline from a fresh count.
 * The description shows progress using the count from the most recent check.
 */
using UnityEngine;

public class DestroyObstaclesQuest: BaseQuest
{
	string Description;

    string ObstacleTag;

    int DestroyedObstaclesOnQuestStart;

	int NumberOfObstaclesToDestroy;

	int CurrentDestroyedObstacles;

    public DestroyObstaclesQuest(string description, string obstacleTag, int numberOfObstaclesToDestroy, bool cacheResult)
        :base(cacheResult)
    {
        Description             = description;
        NumberOfObstaclesToDestroy    = numberOfObstaclesToDestroy;
        ObstacleTag             = obstacleTag;

        DestroyedObstaclesOnQuestStart = CountDestroyedObstacles();
    }

    private int CountDestroyedObstacles()
    {
        GameObject[] foundObstacles = GameObject.FindGameObjectsWithTag(ObstacleTag);

        int destroyedObstacles = 0;
        foreach (GameObject obstacle in foundObstacles)
        {
            EnvironmentObstacle envObstacle = obstacle.GetComponent<EnvironmentObstacle>();
            // Tagged objects without an EnvironmentObstacle are ignored.
            if (envObstacle != null && envObstacle.Hitpoints <= 0)
            {
                destroyedObstacles++;
            }
        }

        return destroyedObstacles;
    }

    protected override bool GetIsConditionMet()
    {
        CurrentDestroyedObstacles = CountDestroyedObstacles();
        // With 2 destroyed at start, 5 now and 3 required, 5 - 2 = 3 meets the goal.
        return ((CurrentDestroyedObstacles - DestroyedObstaclesOnQuestStart) >= NumberOfObstaclesToDestroy);
    }

    public override string GetDescription()
    {
         return Language.Get(Description) + " (" + (CurrentDestroyedObstacles - DestroyedObstaclesOnQuestStart) + "/" + NumberOfObstaclesToDestroy + ")";
    }
}
