/*
 * Wraps the player's ProfileData behind a single static instance that Init creates or re-points.
 * LoadFromFile builds the file path for the platform, reads the XML, and falls back to default
 * data built by CreateProfileData. The selected hero is kept in PlayerPrefs by hero type, while
 * the other state lives in ProfileData, so the index, skill and star accessors all resolve through
 * the current heroes list. ValidateProfile adds missing heroes, rebuilds heroes whose skills do
 * not match the database, and migrates the lock states of version 3 profiles. Save hands the name
 * to BelnotiaCommunication, while SaveToFile writes the local file.
 */
using UnityEngine;
using System;

using Random = UnityEngine.Random;

/// <summary>
/// Профиль игрока.
/// </summary>
public class Profile
{
	/// <summary>
	/// Version is part of the file name, so the current file is Profile_4.xml. On iOS and Android
	/// that name is placed under persistentDataPath.
	/// </summary>
	public const int Version = 4;

	/// <summary>
	/// This is null until Init runs, which LoadFromFile does.
	/// </summary>
	public static Profile Instance {get {return _Instance;}}

	public string Name
	{
		get {return _Data.Name;}
		set {_Data.Name = value;}
	}

	public HeroType SelectedHero
	{
		// The selection is stored in PlayerPrefs by hero type, not in the profile file, and
		// defaults to Lara.
		get {return (HeroType)PlayerPrefs.GetInt("SelectedHero", (int)HeroType.Lara);}
		set
		{
			// Assigning the current hero does nothing. A hero the profile lacks is ignored without
			// error, and only an accepted change raises SelectedHeroChanged.
			if (SelectedHero == value)
			{
				return;
			}
			
			if (_Data.Heroes.Contains(value))
			{
				PlayerPrefs.SetInt("SelectedHero", (int)value);
				if (SelectedHeroChanged != null)
					SelectedHeroChanged();
			}
		}
	}

	public DateTime LastPaymentTime
	{
		get { return _Data.LastPaymentTime; }
		set { _Data.LastPaymentTime = value; }
	}

	public System.Action SelectedHeroChanged;

	private static Profile _Instance;

	private ProfileData _Data;
	private static string FileName;

	public int CurrentMission
	{
		get {return _CurrentMission;}
		set {_CurrentMission = value;}
	}

	private Profile()
	{
	}

	static bool Binary = false;

	private static void MakeFileName()
	{
		FileName = "Profile_" + Version + (Binary == true ? ".dat" : ".xml");

		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				MakeAndroidFileName();
				break;
			case RuntimePlatform.Android:
				MakeAndroidFileName();
				break;
		}
	}

	private static void MakeiOSFileName()
	{
		string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		// Strip "Data" from path  
		path = path.Substring(0, path.LastIndexOf('/'));

		FileName = path + "/Documents/" + FileName;
	}

	private static void MakeAndroidFileName()
	{
		FileName = Application.persistentDataPath + "/" + FileName; 
	}

	public static void LoadFromFile()
	{
		MakeFileName();
		
		ProfileData data = null;
		if (Binary)
		{
			data = BinarySerializer.Load<ProfileData>(FileName, false);
		}
		else
		{
			try
			{
				Debug.Log("Loading profile " + FileName);
				XML.RootDirectory = string.Empty;
				data = XML.Load<ProfileData>(FileName, true);
			}
			catch(Exception e)
			{
				Debug.Log(e.ToString());
				data = null;
			}
		}
		
		// Data that fails to load or parse is replaced by a new default profile, which is written
		// out at once.
		if (data == null)
		{
			data = CreateProfileData();
			// Init must come before SaveToFile, because SaveToFile writes the instance's data.
			Init(data);
			Instance.SaveToFile();
		}
		else
		{
			Init(data);
		}
	}

	public void Save()
	{
		// Only the name is passed here; the local file is written by SaveToFile.
		BelnotiaCommunication.SaveProfile(Name);
	}
	

	public bool SaveToFile()
	{
		MakeFileName();

		if (Binary)
		{
			BinarySerializer.Save(FileName, _Data);
		}
		else
		{
			try
			{
				Debug.Log("Save profile " + FileName);
				XML.RootDirectory = string.Empty;
				XML.Save(FileName, _Data);
			}
			catch(Exception e)
			{
				Debug.LogError(e.ToString());
				return false;
			}
		}
		
		return true;
	}

	public string ToXmlString()
	{
		string result;
		// Serialization errors are logged, and the method returns an empty string instead of
		// throwing.
		try
		{
			result = XML.SerializeToString(_Data);
		}
		catch(Exception e)
		{
			result = string.Empty;
			Debug.LogError(e.ToString());
		}

		return result;
	}

	public string ToBinaryString()
	{
		string result;
		try
		{
			result = XML.SerializeToBinaryString(_Data);
		}
		catch(Exception e)
		{
			result = string.Empty;
			Debug.LogError(e.ToString());
		}

		return result;
	}

	public int SpendSkillPoints
	{
		get
		{
			// This is the clamped sum of the selected hero's skill levels, as computed by
			// SkillDataList.SpendPoints.
			return SelectedHeroSkills.SpendPoints();
		}
	}

	public HeroData SelectedHeroData
	{
		// If the selected hero is missing from the list, IndexOf gives -1 and the list indexer
		// throws.
		get { return _Data.Heroes[SelectedHeroIndex]; }
	}
	
	public int HeroCount
	{
		get {return _Data.Heroes.Count;}
	}
	
	public int SelectedHeroIndex
	{
		get { return _Data.Heroes.IndexOf(SelectedHero); }
		set
		{
			// Out-of-range indices are clamped, so 9 with four heroes becomes 3. The change goes
			// through SelectedHero, so the stored preference and the event follow.
			value = Mathf.Clamp(value, 0, HeroCount - 1);
			if (value == SelectedHeroIndex)
				return;
			
			SelectedHero = _Data.Heroes[value].Hero;
		}
	}

	public SkillDataList SelectedHeroSkills
	{
		get { return _Data.Heroes[SelectedHeroIndex].Skills; }
	}

	public int MCoins
	{
		get { return _Data.MCoins;}
		set
		{
			// MCoinsChangedEvent fires only when the amount actually changes.
			if (_Data.MCoins != value)
			{
				_Data.MCoins = value;
				if (MCoinsChangedEvent != null)
					MCoinsChangedEvent();
			}
		}
	}

	public int Stars
	{
		get
		{
			// Stars are counted per hero, so this reads and writes the selected hero's count.
			return SelectedHeroData.Stars;
		}
		set
		{
			SelectedHeroData.Stars = value;
		}
	}

	public System.Action MCoinsChangedEvent;

	public bool AddItem(string id)
	{
		// Items are added only while the count is below MaxItems. The same ID can be added more
		// than once.
		if (_Data.Items.Count < _Data.MaxItems)
		{
			_Data.Items.Add(id);
			return true;
		}
		return false;
	}

	public bool CanBuyItem
	{
		get
		{
			return _Data.Items.Count < _Data.MaxItems;
		}
	}

	public void RemoveItem(int index)
	{
		_Data.Items.RemoveAt(index);
	}

    public HeroData GetHero( HeroType heroType )
    {
        // Unlike SelectedHeroData, an unknown hero gives null here.
        for (int i = 0; i < _Data.Heroes.Count; i++)
        {
            if (_Data.Heroes[i].Hero == heroType)
            {
                return _Data.Heroes[i];
            }
        }
        return null;
    }


	private int _CurrentMission;

	public void ResetSkills(bool save = true)
	{
		for (int i = 0; i < _Data.Heroes.Count; i++)
		{
			int sum = 0;
			HeroData data = _Data.Heroes[i];
			
			HeroSkillsConfig skillConfig = DataBase.HeroSkillsConfigs.Get(data.Hero);
			
			for (int j = 0; j < data.Skills.Count; j++)
			{
				SkillData skillData = data.Skills[j];
				int upgradeIndex = skillData.Level;
				HeroSkillConfig config = skillConfig.GetHeroSkillConfig(skillData.Skill); 
				int defaultSkillValue = skillConfig.GetDefaultSkillValue (skillData.Skill);
				// This refunds the cost of every level above the default. With Level 3 and default
				// 1, the costs at indices 3 and 2 are added, and then Level drops to 1.
				while (upgradeIndex > defaultSkillValue)
				{
					sum += (int)config.UpgradeCost.GetValue(upgradeIndex);
					upgradeIndex--;
				}

				skillData.Level = defaultSkillValue;
			}

			// The refund goes into the same hero's own Stars.
			data.Stars += sum;
		}

		// ResetAll passes false so the profile is saved only once, at its end.
		if (save)
			Instance.Save();
	}

	private void ResetMissions(bool save = true)
	{
		for (int i = 0; i < _Data.Heroes.Count; i++)
		{
			HeroData data = _Data.Heroes[i];
			for (int j = 0; j < data.Missions.Length; j++)
			{
				// Zeroing the bit data clears every completed task in every mission.
				data.Missions[j].CompletedTasks.Data = 0;
			}
		}
		
		if (save)
			Instance.Save();
	}

	public void ResetAll()
	{
		Debug.Log("ResetAll");
		this.ResetMissions(false);
		this.ResetSkills(false);
		
		for (int i = 0; i < _Data.Heroes.Count; i++)
		{
			HeroData data = _Data.Heroes[i];
			// Setting Stars to the default after ResetSkills replaces the refund that ResetSkills
			// just added.
			data.Stars = DataBase.CommonConfig.DefaultStars;
		}
		
		// Going through the MCoins setter raises MCoinsChangedEvent if the amount differs.
		Instance.MCoins = DataBase.CommonConfig.DefaultMCoins;
		Instance.Save();
	}

	public static void AddHero(ProfileData data, HeroType heroType)
	{
		// Adding a hero type that is already present is logged and skipped, so AddHero never
		// creates a second entry for one type.
		if (data.Heroes.Contains(heroType))
		{
			Debug.LogError("Hero already added");
			return;
		}

		HeroData heroData = CreateHeroData(heroType);
		data.Heroes.Add(heroData);
	}

	static HeroData CreateHeroData(HeroType heroType)
	{
		HeroData heroData = new HeroData();
		heroData.Hero = heroType;
		heroData.Stars = DataBase.CommonConfig.DefaultStars;
		heroData.Skills = new SkillDataList();

		// New heroes start locked, except Dasha and VDV.
		if (heroType != HeroType.Dasha && heroType != HeroType.VDV)
		{
			heroData.Locked = true;
		}

		HeroSkillsConfig cfg = DataBase.HeroSkillsConfigs.Get(heroType);
		string[] skills = cfg.GetSkills();

		// An empty skill list is only logged; the hero is still created with no skills.
		if (skills.Length == 0)
		{
			Debug.LogError("No skills for " + heroType);
		}

		for (int i = 0; i < skills.Length; i++)
		{
			SkillData skillData = new SkillData();
			skillData.Skill = skills[i];
			skillData.Level = cfg.GetDefaultSkillValue(skillData.Skill);

			heroData.Skills.Add(skillData);
		}

		return heroData;
	}

	public static ProfileData CreateProfileData()
	{
		ProfileData data = new ProfileData();
		// The default name is the first six characters of the device's unique identifier.
		data.Name = SystemInfo.deviceUniqueIdentifier.Substring(0, 6);
		
		data.MCoins = DataBase.CommonConfig.DefaultMCoins;
		data.MaxItems = DataBase.CommonConfig.DefaultMaxItems;
		
		data.Heroes = new HeroDataList();
		// The order of these calls sets the order of Heroes, and SelectedHeroIndex counts by that
		// order.
		AddHero(data, HeroType.Dasha);
		AddHero(data, HeroType.Lara);
		AddHero(data, HeroType.VDV);
		AddHero(data, HeroType.Sniper);

		return data;
	}
	

	public bool CorrectBattleFinished
	{
		get {return _correctBattleFinished;}
	}
	
	private bool _correctBattleFinished = true;

	public static void Init(ProfileData data)
	{
		// The instance is created only once. Later calls keep the same object and its event
		// subscribers and only swap the data.
		if (_Instance == null)
		{
			_Instance = new Profile();
		}
		
		Debug.Log("Profile | Init. Profile data replaced!");
		Instance._Data = data;
	}

	
	/// <summary>
	/// Returns false only when there is no instance. Otherwise it repairs what it can and returns
	/// true.
	/// </summary>
	public bool ValidateProfile(int version)
	{
		if (_Instance == null)
		{
			return false;
		}

		bool saveProfile = false;

		// A hero from Config.AvailableHeroes is added if missing. If its skills do not match the
		// config, it is rebuilt from defaults, which resets its stars, lock state and missions.
		for (int i = 0; i < Config.AvailableHeroes.Length; i++) 
		{
			HeroData heroData = GetHero(Config.AvailableHeroes[i]);

			if (heroData == null)
			{
				Debug.LogWarning("Add hero " + Config.AvailableHeroes[i]);
				AddHero( _Data, Config.AvailableHeroes[i]);
				saveProfile = true;
			}
			else
			{
				if (!ValidateSkills(heroData))
				{
					int heroIndex = _Data.Heroes.IndexOf(heroData.Hero);
					Debug.LogWarning("Invalid skills for " + _Data.Heroes[heroIndex]);
					_Data.Heroes[heroIndex] = CreateHeroData(heroData.Hero);
					saveProfile = true;
				}
			}
		}

		// Version 3 profiles get new lock states: Dasha, VDV and Lara are unlocked and every other
		// hero is locked.
		if (version == 3)
		{
			Debug.LogWarning("Migrate profile from " + version + " to " + Version);
			saveProfile = true;
			for (int i = 0; i < this._Data.Heroes.Count; i++)
			{
				if (this._Data.Heroes[i].Hero == HeroType.Dasha || this._Data.Heroes[i].Hero == HeroType.VDV || this._Data.Heroes[i].Hero == HeroType.Lara)
				{
					this._Data.Heroes[i].Locked = false;
				}
				else
				{
					this._Data.Heroes[i].Locked = true;
				}
			}
		}

		// Any repair or migration is saved through a single call to Save.
		if (saveProfile)
		{
			Save();
		}
		return true;
	}

	private bool ValidateSkills(HeroData heroData)
	{
		HeroSkillConfig[] configs = DataBase.HeroSkillsConfigs.Get(heroData.Hero).Skills;
		// Skills must match the config one to one: the same count, with every configured SkillID
		// present, in any order.
		if (heroData.Skills.Count != configs.Length)
		{
			Debug.LogError("Profile | " + heroData.Hero + " Skills count incorrect!");
			return false;
		}

		for (int i = 0; i < configs.Length; i++)
		{
			HeroSkillConfig config = configs[i];
			bool founded = false;

			for (int j = 0; j < heroData.Skills.Count; j++)
			{
				if (heroData.Skills[j].Skill == config.SkillID)
				{
					founded = true;
					break;
				}
			}

			if (!founded)
			{
				Debug.LogError("Profile | " + heroData.Hero + " Skill " + config.SkillID + " not found!");
				// The skills the profile does have are logged, for comparison with the config.
				for (int j = 0; j < heroData.Skills.Count; j++)
				{

					Debug.Log(heroData.Skills[j].Skill);
				}
				return false;
			}
		}

		return true;
	}
}
