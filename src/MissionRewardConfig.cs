/*
 * Maps game time to a reward through a table of time keys and values, interpolating linearly
 * between neighbouring keys.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionRewardConfig {

    public PairFloatInt[] TimeReward;

    public bool IsEmpty
    {
        get { return TimeReward == null || TimeReward.Length == 0; }
    }

    /// <summary>
    /// Needs a non-empty table (see IsEmpty) with keys in ascending order. Example: for keys 60→100
    /// and 120→40, a time of 90 gives progress 0.5 and a reward of 70, 30 gives 100, and 200 gives
    /// 40.
    /// </summary>
    public int GetReward(float time) {

        if (time <= TimeReward[0].Key)
        {
            return TimeReward[0].Value;
        }

        for (int i = 1; i < TimeReward.Length; i++)
        {
            float startTime = TimeReward[i - 1].Key;
            float endTime = TimeReward[i].Key;
            if (time >= startTime && time <= endTime) {
                float progress = (time - startTime) / (endTime - startTime);
                return Mathf.RoundToInt(Mathf.Lerp(TimeReward[i - 1].Value, TimeReward[i].Value, progress));
            }
        }

        return TimeReward[TimeReward.Length - 1].Value;
    }
}
