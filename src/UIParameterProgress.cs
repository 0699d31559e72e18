/*
 * Labels a hero parameter bar with its localized name and an animation named after the parameter
 * type, then shows values on the bar and in formatted text.
 */
using UnityEngine;

public class UIParameterProgress : MonoBehaviour
{
	public ParameterType Type;
	public UIProgressBar Progress;
	public SpriteText Name;
	public SpriteText Value;
	public PackedSprite Picture;
	public string Format;

	public void Setup()
	{
		switch (Type)
		{
		case ParameterType.HealthMax:
			Name.Text = Localization.Get(StringName.Health);
			break;
		case ParameterType.ArmorPhysical:
			Name.Text = Localization.Get(StringName.Armor);
			break;
		case ParameterType.DamagePhysical:
			Name.Text = Localization.Get(StringName.Damage);
			break;
		case ParameterType.AttackSpeed:
			Name.Text = Localization.Get(StringName.AttackSpeed);
			break;
		case ParameterType.Speed:
			Name.Text = Localization.Get(StringName.Speed);
			break;
		}
		Picture.PlayAnim(Type.ToString());
		SetValue(0f, 0f);
	}

	public void SetValue(float value, float showValue)
	{
		// Maps 0..1 onto 0.3..1, so the bar is never empty. For example, 0 gives 0.3 and 0.5 gives
		// 0.65.
		Progress.Value = value * 0.7f + 0.3f;
		Value.Text = showValue.ToString(Format);
	}
}
