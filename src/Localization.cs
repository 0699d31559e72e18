/*
 * Loads all player-facing text from tab-separated resource tables into one shared instance and
 * serves it through static lookups. Init builds that instance once. It picks Russian for Russian,
 * Belarusian or Ukrainian system languages and English for any other. LoadAsText then reads each
 * table through LoadTxt, keeping only the column for that language. The static getters all
 * dereference _Instance, so Init must run before any of them. SaveAsText writes the loaded texts
 * back out as per-language files.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class Localization {
    /// <summary>
    /// Returned by GetString and by GetItem(ItemType) when the index lies past the end of the
    /// table, and by GetString when no row filled the slot.
    /// </summary>
    private const string NO_TRANSLATION = "---";
    /// <summary>
    /// Its integer value picks the text column. Column 0 holds the key, so language n reads column
    /// n+1.
    /// </summary>
    public LanguageType Language;
    /// <summary>
    /// Indexed by (int)StringName with 165 slots. A null slot means no row for that key was loaded.
    /// </summary>
    private string[] Strings;
    private string[] Tips;
    private HeroLocalization[] Heroes;
    private SkillLocalization[] Skills;
    private ItemLocalization[] Items;
    private TaskGoalLocalization[] TaskGoals;
    private string[] ItemTypes;

    private static Localization _Instance;


    /// <summary>
    /// Sets _Instance itself; Init then assigns the same object again.
    /// </summary>
    Localization() {
        _Instance = this;
    }

    public static string GetRandomTip() {
        // The integer overload of Random.Range excludes its upper bound, so any tip can be picked.
        // With zero tips the index is out of range and this throws.
        return _Instance.Tips[Random.Range(0, _Instance.Tips.Length)];
    }

    public static Localization Instance { get { return _Instance; } }

    public static void Init() {
        // A second call keeps the language and texts loaded by the first.
        if (_Instance != null)
            return;
        _Instance = new Localization();
        _Instance.Language = DetectLanguage();
        _Instance.LoadAsText();
    }

    static LanguageType DetectLanguage() {
        LanguageType lang = LanguageType.Ru;
		if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Belarusian || Application.systemLanguage == SystemLanguage.Ukrainian) {
			lang = LanguageType.Ru;
		} else {
			lang = LanguageType.En;
		}
		return lang;
    }

    /// <summary>
    /// Writes only the current language's text, one text column per key, as UTF-16
    /// (Encoding.Unicode) into a path relative to the working directory: files named after the
    /// language (En_Strings.txt ...) beside the tables, which keep every language.
    /// </summary>
    public void SaveAsText() {
        string path = @"Assets/Resources/TXT/" + Language + "_";
        Encoding encoding = Encoding.Unicode;

        StreamWriter sw = new StreamWriter(path + "Strings.txt", false, encoding);
        // Walks every slot, including unset ones, which are written with nothing after the tab.
        for (int i = 0; i < 165; i++) {
            sw.WriteLine(((StringName)i).ToString() + "\t" + Strings[i]);
        }
        sw.Close();

        sw = new StreamWriter(path + "Heroes.txt", false, encoding);
        for (int i = 0; i < Heroes.Length; i++) {
            HeroLocalization hl = Heroes[i];
            sw.WriteLine(hl.Hero + "\t" + hl.Name);
            sw.WriteLine("\t" + hl.Class);
            sw.WriteLine("\t" + hl.Description);
        }
        sw.Close();

        sw = new StreamWriter(path + "Skills.txt", false, encoding);
        for (int i = 0; i < Skills.Length; i++) {
            SkillLocalization l = Skills[i];
            sw.WriteLine(l.Skill + "\t" + l.Name);
            sw.WriteLine("\t" + l.Description);
            sw.WriteLine("\t" + l.LevelInformation);
        }
        sw.Close();

        sw = new StreamWriter(path + "Items.txt", false, encoding);
        for (int i = 0; i < Items.Length; i++) {
            ItemLocalization l = Items[i];
            sw.WriteLine(l.Type + "\t" + l.Name);
            sw.WriteLine("\t" + l.Description);
        }
        sw.Close();

        sw = new StreamWriter(path + "TaskGoals.txt", false, encoding);
        for (int i = 0; i < TaskGoals.Length; i++) {
            TaskGoalLocalization l = TaskGoals[i];
            sw.WriteLine(l.TaskGoal + "\t" + l.Description);
            sw.WriteLine("\t" + l.TimeDescription);
        }
        sw.Close();
    }

    void LoadAsText() {
        string path = "TXT/";

        // Strings
        int t = 0;
        // Every table has the same layout: a header line (skipped because loops start at 1), the
        // key in column 0, then one text column per language in LanguageType order.
        int l = (int)Language;
        Debug.Log("language: " + Language );
        string[] lines = LoadTxt(path + "Strings");
        Strings = new string[165];
        for (int i = 1; i < lines.Length; i++) {
            // Only in this table, lines starting with an underscore are treated as comments.
            if (string.IsNullOrEmpty(lines[i]) || lines[i].StartsWith("_"))
                continue;
            string[] items = lines[i].Split('\t');
            StringName key;
            try {
                key = TxtHelper.ToEnum<StringName>(items[0]);
            } catch (System.ArgumentException) {
                Debug.LogError("Localization " + Language + ": wrong key " + items[0]);
                continue;
            }
            // Only the first non-empty text for a key is kept. Later rows are logged and ignored,
            // but a first row with empty text leaves the slot open for a later one.
            if (!string.IsNullOrEmpty(Strings[(int)key])) {
                Debug.LogError("Localization " + Language + ": skip duplicate key " + items[0]);
                continue;
            }
            Strings[(int)key] = items[l + 1];
        }

#region Tips
        t = 0;
        lines = LoadTxt(path + "Tips");
        // Every line after the header becomes a tip; blank lines, such as the one after a final
        // newline, are skipped.
        Tips = new string[lines.Length-1];
        for (int i = 1; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            string[] items = lines[i].Split('\t');
            Tips[t++] = items[l + 1];
        }
        System.Array.Resize(ref Tips, t);
#endregion


#region Heroes
        t = 0;
        lines = LoadTxt(path + "Heroes");
        // Each hero takes three lines: key and name, then class, then description, with the key
        // column empty on the last two. For example, a header, two heroes and a trailing blank
        // line give 8 lines, and (8-1)/3 = 2 slots.
        Heroes = new HeroLocalization[(lines.Length-1)/3];
        for (int i = 1; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            string[] items = lines[i].Split('\t');
            HeroLocalization d = new HeroLocalization();
            d.Hero = TxtHelper.ToEnum<HeroType>(items[0]);
            d.Name = items[l + 1];
            // The increments consume the continuation lines. Blank lines are skipped only where a
            // record starts.
            i++;
            items = lines[i].Split('\t');
            d.Class = items[l + 1];
            i++;
            items = lines[i].Split('\t');
            d.Description = items[l + 1];
            // Heroes are stored in file order, while GetHero indexes by (int)HeroType, so rows
            // must follow the enum order.
            Heroes[t++] = d;
        }
#endregion

#region Skills
        t = 0;
        lines = LoadTxt(path + "Skills");
        Skills = new SkillLocalization[(lines.Length-1)/3];
        for (int i = 1; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            string[] items = lines[i].Split('\t');
            SkillLocalization d = new SkillLocalization();
            // Skill keys stay plain strings and are matched by _GetSkill's linear search.
            d.Skill = items[0];
            d.Name = items[l + 1];
            i++;
            items = lines[i].Split('\t');
            d.Description = items[l + 1];
            i++;
            items = lines[i].Split('\t');
            d.LevelInformation = items[l + 1];
            Skills[t++] = d;
        }
#endregion

#region Items
        t = 0;
        lines = LoadTxt(path + "Items");
        // Each item takes two lines. A header, two items and a trailing blank give 6 lines, and
        // 5/2 = 2 slots.
        Items = new ItemLocalization[(lines.Length-1) / 2];
        for (int i = 1; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            string[] items = lines[i].Split('\t');
            ItemLocalization d = new ItemLocalization();
            d.Type = items[0];
            d.Name = items[l + 1];
            i++;
            items = lines[i].Split('\t');
            d.Description = items[l + 1];
            Items[t++] = d;
        }
#endregion

#region TaskGoals
        t = 0;
        lines = LoadTxt(path + "TaskGoals");
        // Goals are stored in file order, while GetTaskGoal indexes by enum value, so rows must
        // follow MissionTaskGoal order.
        TaskGoals = new TaskGoalLocalization[(lines.Length-1) / 2];
        for (int i = 1; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            string[] items = lines[i].Split('\t');
            TaskGoalLocalization d = new TaskGoalLocalization();
            d.TaskGoal = TxtHelper.ToEnum<MissionTaskGoal>(items[0]);
            d.Description = items[l + 1];
            i++;
            items = lines[i].Split('\t');
            d.TimeDescription = items[l + 1];
            TaskGoals[t++] = d;
        }
#endregion

#region ItemTypes
        lines = LoadTxt(path + "ItemTypes");
        // Slots are indexed by enum value, so row order is free. Types without a row stay null.
        ItemTypes = new string[(int)ItemType.Count];
        ItemType itemType;
        for (int i = 1; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            string[] items = lines[i].Split('\t');
            try {
                itemType = TxtHelper.ToEnum<ItemType>(items[0]);
            } catch (System.ArgumentException) {
                Debug.LogError("Localization " + Language + ": wrong key line " + i + " " + items[0] + " for " + lines[i]);
                continue;
            }
            if (!string.IsNullOrEmpty(ItemTypes[(int)itemType])) {
                Debug.LogError("Localization " + Language + ": skip duplicate key " + items[0]);
                continue;
            }
            ItemTypes[(int)itemType] = items[l + 1];
        }
#endregion
    }



    string[] LoadTxt(string fileName) {
        // The name is relative to a Resources folder and has no extension. A missing asset makes
        // Resources.Load return null, so text.text throws.
        TextAsset text = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
        // The text is split on real newlines first, and only then is the two-character backslash-n
        // escape turned into a newline. This way a cell can contain line breaks without splitting
        // its record.
        string[] lines  = text.text.Split('\n');
        for (int i = 0; i < lines.Length; i++) {
            lines[i] = lines[i].Replace("\\n", "\n");
        }
        return lines;
    }


    public static string Get(StringName name) { return _Instance.GetString(name); }

    string GetString(StringName name) {
        // Only the upper bound is checked.
        if (Strings.Length <= (int)name)
            return NO_TRANSLATION;
        if (Strings[(int)name] == null) {
            return NO_TRANSLATION;
        }
        return Strings[(int)name];
    }

    public static HeroLocalization GetHero(HeroType heroType) {
        return _Instance.Heroes[(int)heroType];
    }

    public SkillLocalization _GetSkill(string id) {
        for (int i = 0; i < Skills.Length; i++) {
            if (Skills[i].Skill == id)
                return Skills[i];
        }
        Debug.LogWarning("SkillLocalization not found " + id);
        // When the id is not found, this logs a warning and returns a new object built from the id
        // instead of null.
        return new SkillLocalization(id);
    }
    public static SkillLocalization GetSkill(string id) { return _Instance._GetSkill(id); }
    public static ItemLocalization GetItem(string id) { return _Instance._GetItem(id); }
    private ItemLocalization _GetItem(string id) {
        for (int i = 0; i < Items.Length; i++) {
            if (Items[i].Type == id)
                return Items[i];
        }
        Debug.LogError("ItemLocalization not found " + id);
        // Unlike _GetSkill, this returns null when nothing matches, so callers must check the
        // result.
        return null;
    }


    public static TaskGoalLocalization GetTaskGoal(MissionTaskGoal taskGoal) {
        return _Instance.TaskGoals[(int)taskGoal];
    }

    public static string Get(StringName stringName, params System.Object[] args) {
        string s = _Instance.GetString(stringName);
        // With no arguments the raw text is returned, so any literal braces are never parsed.
        if (args.Length == 0)
            return s;
        try {
            return string.Format(s, args);
        } catch (System.Exception) {
            Debug.LogWarning("Localization " + s + " Params: " + args.Length);
            return s;
        }
    }

    public static string GetItem(ItemType type) {
        int i = (int)type;
        if (i >= _Instance.ItemTypes.Length)
            return NO_TRANSLATION;
        // This can return null for a type with no row, unlike Get, which maps null to the
        // placeholder.
        return _Instance.ItemTypes[i];
    }



    public static string ReplaceTime(string src, float seconds) {
        // Every occurrence of the placeholder is replaced.
        return src.Replace("%time%", GetTime(seconds));
    }



    static string GetTime(float seconds) {
        // Below a minute the raw float is passed, so its display depends on the format in the
        // Seconds string.
        if (seconds < 60)
            return string.Format(_Instance.GetString(StringName.Seconds), seconds);
        if (seconds < 60 * 60)
            return string.Format(_Instance.GetString(StringName.Minutes), System.Math.Round(seconds / 60));
        return string.Format(_Instance.GetString(StringName.Hours), System.Math.Round(seconds / 60 / 60));
    }
}
