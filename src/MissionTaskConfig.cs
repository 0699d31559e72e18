/*
 * One mission task: a goal with its parameter, an optional time limit, and the stars it awards. A
 * GoalTime of zero or less means there is no limit.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionTaskConfig {
    public MissionTaskGoal Goal;
    public int Parameter;
    public float GoalTime;
    public int RewardStars;

    public bool CheckTime(float gameTime)
    {
        if (GoalTime > 0)
        {
            // The limit is inclusive: a gameTime equal to GoalTime still passes.
            return gameTime <= GoalTime;
        }
        return true;
    }

    public bool HaveTimeLimit
    {
        get { return GoalTime > 0; }
    }

}
