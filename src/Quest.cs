/// <summary>
/// Tracks three mission tasks for one hero during a game and turns their outcome into stars saved
/// to the profile. The constructor loads the current mission's quest config. It marks tasks the
/// profile already lists as completed as NotAssigned and the rest as InProgress. Update, called
/// with game time, moves InProgress tasks to Completed or Failed from hero stats and time limits.
/// EndGame runs a last Update, settles the remaining tasks by the victory flag, adds stars to the
/// profile and saves it.
/// </summary>
public class Quest 
{
	private Hero _Hero;
	private MissionQuestConfig _QuestConfig;
	private QuestTaskState[] _TasksState;
	private bool _Victory;
	private float _GameTime;

	private int _Stars;

	public Quest(Hero hero)
    {
		_Hero = hero;

		MissionPackConfig pack = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero);
		int index = Profile.Instance.CurrentMission;
		_QuestConfig = pack.Get(index).Quest;


		MissionData data = Profile.Instance.SelectedHeroData.GetMission(index);
		_TasksState = new QuestTaskState[3];
		for (int i = 0; i < _TasksState.Length; i++)
		{
			// Tasks completed earlier become NotAssigned, so they are not checked or rewarded
			// again.
			_TasksState[i] = data.CompletedTasks[i] ? QuestTaskState.NotAssigned : QuestTaskState.InProgress;
		}
	}

	public bool AllNotAssigned()
	{
		for (int i = 0; i < _TasksState.Length; i++)
		{
			if (_TasksState[i] != QuestTaskState.NotAssigned)
				return false;
		}
		return true;
	}

	public QuestTaskState GetState(int taskIndex)
	{
		return _TasksState[taskIndex];
	}

    public int GetParameter(int taskIndex)
    {
        // Returns the hero stat that the task measures; Win and unknown goals give -1.
        MissionTaskConfig task = _QuestConfig.Tasks[taskIndex];
        switch (task.Goal)
        {
		    case MissionTaskGoal.KillMobs:
			    return _Hero.Stats.KilledMobs;
		    case MissionTaskGoal.KillTurrets:
                return _Hero.Stats.KilledTurrets;
		    case MissionTaskGoal.EarnMoney:
                return (int)_Hero.Stats.TotalMoney;
            case MissionTaskGoal.DieLimit:
                return _Hero.Stats.Deathes;
            case MissionTaskGoal.TurretLooseLimit:
                return _Hero.Stats.TurretLooses;
            default:
        	    return -1;
        }        
    }

	public Hero Hero
    {
        get { return _Hero; }
    }

	public void Update(float gameTime)
	{
		_GameTime = gameTime;
		for (int i = 0; i < _TasksState.Length; i++)
		{
			QuestTaskState state = _TasksState[i];
			if (state != QuestTaskState.InProgress)
				continue;

			MissionTaskConfig task = _QuestConfig.Tasks[i];
			switch (task.Goal)
			{			
				case MissionTaskGoal.Win:
					if (!task.CheckTime(_GameTime))
					{
						state = QuestTaskState.Failed;
					}
					break;
				case MissionTaskGoal.KillMobs:
					if (!task.CheckTime(_GameTime))
					{
						state = QuestTaskState.Failed;
					}
					else if (task.Parameter <= _Hero.Stats.KilledMobs)
					{
						state = QuestTaskState.Completed;
					}
					break;
				case MissionTaskGoal.KillTurrets:
					if (!task.CheckTime(_GameTime))
					{
						state = QuestTaskState.Failed;
					}
					else if (task.Parameter <= _Hero.Stats.KilledTurrets)
					{
						state = QuestTaskState.Completed;
					}
					break;
				case MissionTaskGoal.EarnMoney:
					if (!task.CheckTime(_GameTime))
					{
						state = QuestTaskState.Failed;
					}
					else if (task.Parameter <= _Hero.Stats.TotalMoney)
					{
						state = QuestTaskState.Completed;
					}
					break;
				case MissionTaskGoal.DieLimit:
					// Limit goals fail once the count goes over the parameter: with a limit of 3,
					// the fourth death fails the task.
					if (task.Parameter < _Hero.Stats.Deathes)
					{
						state = QuestTaskState.Failed;
					}
					else if (task.HaveTimeLimit && !task.CheckTime(_GameTime))
					{
						// With a time limit, the task completes once CheckTime returns false while
						// the count is still within the limit.
						state = QuestTaskState.Completed;
					}
					break;
				case MissionTaskGoal.TurretLooseLimit:
					if (task.Parameter < _Hero.Stats.TurretLooses)
					{
						state = QuestTaskState.Failed;
					}
					else if (task.HaveTimeLimit && !task.CheckTime(_GameTime))
					{
						state = QuestTaskState.Completed;
					}
					break;
				default:

					break;
			}

			// The array is written only when the state changes.
			if (state != QuestTaskState.InProgress)
			{
				_TasksState[i] = state;
			}
		}
	}
	
	public void EndGame(float gameTime, bool victory) 
	{
		_GameTime = gameTime;
		_Victory = victory;

		// The final Update settles the time and count checks before the end-of-game rules run.
		Update(gameTime);
		CheckQuestEndGame();
	}

	public MissionQuestConfig Config 
	{
		get { return _QuestConfig; }
	}

	public QuestTaskState[] TasksStates 
	{
		get { return _TasksState; }		
	}

	public int Stars
	{
		get { return _Stars; }
	}

	private void CheckQuestEndGame()
	{
		if (_Victory)
		{
			for (int i = 0; i < _TasksState.Length; i++)
			{
				MissionTaskConfig task = _QuestConfig.Tasks[i];

				if (_TasksState[i] != QuestTaskState.InProgress)
					continue;

				switch (task.Goal)
				{
					case MissionTaskGoal.Win:
						if (!task.CheckTime(_GameTime))
						{
							_TasksState[i] = QuestTaskState.Failed;
						}
						else
						{
							_TasksState[i] = QuestTaskState.Completed;
						}
						break;

					case MissionTaskGoal.DieLimit:
						// Limit tasks without a time limit are judged here by their final counts;
						// timed limit tasks that are still InProgress keep that state.
						if (!task.HaveTimeLimit)
						{
							_TasksState[i] = task.Parameter >= _Hero.Stats.Deathes ? QuestTaskState.Completed : QuestTaskState.Failed;
						}
						break;

					case MissionTaskGoal.TurretLooseLimit:
						if (!task.HaveTimeLimit)
						{
							_TasksState[i] = task.Parameter >= _Hero.Stats.TurretLooses ? QuestTaskState.Completed : QuestTaskState.Failed;
						}
						break;
					// Count goals still InProgress at victory fail, because the Update just run
					// found their target unmet.
					default:
						_TasksState[i] = QuestTaskState.Failed;
						break;
				}
			}
			
			for (int i = 0; i < _TasksState.Length; i++)
			{
				if (_TasksState[i] == QuestTaskState.Completed)
				{
					_Stars += _QuestConfig.Tasks[i].RewardStars;
				}
			}


			int index = Profile.Instance.CurrentMission;
			MissionData data = Profile.Instance.SelectedHeroData.GetMission(index);

			// DefaultWinStars applies only when the completed tasks add up to zero stars, for
			// example when every task was already NotAssigned.
			if (_Stars == 0)
			{
				_Stars = _QuestConfig.DefaultWinStars;
			}

			for (int i = 0; i < _TasksState.Length; i++)
			{
				if (_TasksState[i] == QuestTaskState.Completed)
				{
					// Only new completions are written to the profile's mission data; flags set in
					// earlier games stay set.
					data.CompletedTasks[i] = true;				
				}
			}

		}
		else
		{
			// On defeat every task still InProgress fails, and task rewards are not counted.
			for (int i = 0; i < _TasksState.Length; i++)
			{
				if (_TasksState[i] == QuestTaskState.InProgress)
				{
					_TasksState[i] = QuestTaskState.Failed;
				}
			}
			// Defeat gives DefaultLooseStars whatever the task states are.
			_Stars = _QuestConfig.DefaultLooseStars;
		}

		// The stars go into the profile total, which is saved in both outcomes.
		Profile.Instance.Stars += _Stars;
		Profile.Instance.Save();
	}
}
