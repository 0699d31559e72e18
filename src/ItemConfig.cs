/*
 * Base for item configs. It names the item, links it during reference resolution to the hero item
 * entry with the same name, orders items by name, and fills description templates from the item's
 * own data. GetDescription finds %Name% tokens, reads each value from a public field, a parameter
 * array or, for grenades, the damage list, turns the tokens into positional slots and applies
 * String.Format.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class ItemConfig : IDatabaseConfig, IComparable
{
	public string Name;

	private HeroItemConfig _HeroItemConfig;

	public ItemConfig()
	{
	}

	public string GetDescription(string description)
	{
		string msg = description;
		// Matches tokens such as %Radius% or %Damage.X%, where the prefixed form is read from
		// grenade damage entries.
		MatchCollection mc = Regex.Matches(msg, @"%(Damage.\w+|\w+)%");
		if (mc.Count == 0)
		{
			return msg;
		}

		// Reads public instance fields of the runtime type, so subclass fields such as Radius or
		// Health can be named in templates.
		FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
		object[] args = new object[mc.Count];
		for (int i = 0; i < mc.Count; i++)
		{
			string pname = mc[i].ToString();
			pname = pname.Replace("%", string.Empty);
			object value = null;

			if (pname.IndexOf("Damage.") == 0 && this is GrenadeItemConfig)
			{
				pname = pname.Replace("Damage.", string.Empty);
				GrenadeItemConfig cfg = this as GrenadeItemConfig;
				for (int j = 0; j < cfg.Damage.Length; j++)
				{
					if (cfg.Damage[j].DamageType.ToString() == pname)
					{
						value = cfg.Damage[j].DamageMax;
						break;
					}
				}
			}
			else
			{
				FieldInfo f = GetFieldByName(fields, pname);
				// With no field of that name, the first public field holding a ParameterTypeConfig
				// array is searched for a parameter whose type name matches; if the loop ends on a
				// null field value, the token is left unreplaced.
				if (f == null)
				{
					//проверяем среди параметров
					object obj = null;
					for (int j = 0; j < fields.Length; j++)
					{
						obj = fields[j].GetValue(this);
						if (obj is ParameterTypeConfig[])
						{
							value = SearchParam(obj as ParameterTypeConfig[], pname);
							break;
						}
					}
					if (obj == null)
					{
						continue;
					}
				}
				else
				{
					value = f.GetValue(this);
				}
			}

			args[i] = value;
			// A parameter shows its stored Value, and relative modifiers subtract 1, so a 1.25
			// multiplier is shown as 0.25.
			if (value is ParameterTypeConfig)
			{
				args[i] = (value as ParameterTypeConfig).Value;
				switch ((value as ParameterTypeConfig).Modifier)
				{
					case ParameterModifierType.RelativeStackable:
					case ParameterModifierType.RelativeNonstackable:
						args[i] = (float)args[i] - 1;
						break;
				}
			}
			// Numbers are shown as absolute values (-0.1 becomes 0.1), so the template's wording
			// has to carry the sign.
			if (args[i] is int || args[i] is float)
			{
				args[i] = Mathf.Abs(Convert.ToSingle(args[i]));
			}
			// Only the first occurrence is replaced, and only by the index digit, so a token
			// becomes a format slot only when the template wraps it in braces: "{%Health%}"
			// becomes "{0}".
			msg = new Regex(mc[i].ToString()).Replace(msg, i.ToString(), 1);
		}

		// A malformed template is logged and returned with slot numbers in place of values.
		try
		{
			msg = String.Format(msg, args);
		}
		catch (FormatException)
		{
			Debug.LogError(Name + " incorrect parameter name: " + msg);
		}
		return msg;
	}

	private object SearchParam(ParameterTypeConfig[] ps, string name)
	{
		for (int i = 0; i < ps.Length; i++)
		{
			if (ps[i].ParameterType.ToString() == name)
			{
				return ps[i];
			}
		}
		return null;
	}

	public FieldInfo GetFieldByName(FieldInfo[] fields, string fieldName)
	{
		for (int i = 0; i < fields.Length; i++)
		{
			if (fields[i].Name == fieldName)
			{
				return fields[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Non-items compare as equal; names are ordered by ConfigHelper.AlphanumericComparison.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj is ItemConfig == false)
		{
			return 0;
		}

		return ConfigHelper.AlphanumericComparison(Name, (obj as ItemConfig).Name);
	}

	public virtual bool Initialize(ref string message)
	{
		return true;
	}

	/// <summary>
	/// Looks up the hero item by this item's Name; the indexer logs its own error before null comes
	/// back here.
	/// </summary>
	public bool ResolveReferences(ref string message)
	{
		_HeroItemConfig = DataBase.HeroItemConfigs[Name];

		if (_HeroItemConfig == null)
		{
			message += "Item [" + Name + "] not found in DataBase.HeroItemConfigs\n";
			return false;
		}

		return true;
	}

	public HeroItemConfig HeroItemConfig
	{
		get
		{
			return _HeroItemConfig;
		}
	}
}
