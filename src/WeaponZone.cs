/*
 * Shows a hero's weapon range as a thin red antialiased ring. Init reads the owner's WeaponRange
 * parameter, builds a circle of that radius and subscribes, so every later value change rebuilds
 * the ring.
 */
using UnityEngine;

public class WeaponZone: Zone
{
	public WeaponZone()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		_CenterColor = new Color(0.0f,0.0f,0.0f,0.0f);
		_FillColor = new Color(1.0f,0.0f,0.0f,0.3f);
		_EmptyColor = new Color(1.0f,0.0f,0.0f,0.0f);
		_ZoneTriggerName = "AudibilityTrigger";

		// _Line makes Build draw the feathered ring; at radius 5 with Coef 1 it spans 4.96 to
		// 5.01.
		_Line = true;
		_LineAntialiasing = 0.02f;
		_LineWidth = 0.03f;
		
		_Sides = 48;
	}

	public void SetVisible(bool value)
	{
		renderer.enabled = value;
	}

	public void Init(Hero owner)
	{
		ParameterModifier weaponRange = owner.GetParameter(ParameterType.WeaponRange);
		weaponRange.ValueChangedEvent += ValueChangedHandler;

		//Build defauilt zone params.

		_ZoneParams = new ZoneParams();
		_ZoneParams.Radius = weaponRange.Value;
		_ZoneParams.ZoneType = ZoneType.Circle;
		
		Build(); //Build zone mesh using it
	}

	private void ValueChangedHandler(Entity owner, ParameterType type, float oldValue, float newValue)
	{
		_ZoneParams.Radius = newValue;
		Build();
	}
}
