/*
 * Holds a mission's default star awards for a win and a loss, plus its tasks. Initialize accepts
 * any data.
 */
using System;

[Serializable]
public class MissionQuestConfig {
    public const int TaskCount = 3;
    public int DefaultWinStars;
    public int DefaultLooseStars;
    public MissionTaskConfig[] Tasks;

    public bool Initialize(ref string message)
    {
        return true;
    }
}
