/*
 * Config of a respawn behavior whose owner buffs must each cover a required level.
 */
using System;

namespace Rpg.Behavior
{
	[Serializable]
	public class RespawnBehaviorConfig : BehaviorConfig
	{
		//data
		public BehaviorBuff[] OwnerBuffs;

		public RespawnBehaviorConfig()
			: base()
		{
			Type = BehaviorType.Respawn;
		}

		public override bool CheckLevel(int reqLevel, ref string message)
		{
			for (int i = 0; i < OwnerBuffs.Length; i++)
			{
				if (!OwnerBuffs[i].CheckLevel(reqLevel, ref message))
				{
					// The buff's own message comes first, and this line then names the failing
					// index.
					message += "RespawnBehaviorConfig OwnerBuffs[ " + i + " ] CheckLevel failed!\n";
					return false;
				}
			}

			return true;
		}
	}
}
