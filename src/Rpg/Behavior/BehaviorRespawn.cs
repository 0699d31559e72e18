/*
 * On the server, adds the configured owner buffs to the owning hero whenever it respawns,
 * subscribing in Init and unsubscribing in Destroy.
 */
using System;
using UnityEngine;

namespace Rpg.Behavior
{
	public class RespawnBehavior : Behavior
	{
		private RespawnBehaviorConfig _RespawnBehaviorConfig;

		public RespawnBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters)
			: base(initiator, container, config, parameters)
		{
			// Null when config is not a RespawnBehaviorConfig.
			_RespawnBehaviorConfig = config as RespawnBehaviorConfig;
		}

		public override void Init(Entity owner, int index)
		{
			base.Init(owner, index);

			if (World.IsServer)
			{
				(_Owner as Hero).RespawnedEvent += RespawnedHandler;
			}
		}

		public override void OnLevelUpdated(int oldLevel, int newLevel)
		{
		}

		public override void Destroy()
		{
			// Same server check as Init, so only the handler added there is removed.
			if (World.IsServer)
			{
				(_Owner as Hero).RespawnedEvent -= RespawnedHandler;
			}

			base.Destroy();
		}

		void RespawnedHandler(Hero hero)
		{
			AddBuffs(_Owner, _RespawnBehaviorConfig.OwnerBuffs);
		}
	}
}
