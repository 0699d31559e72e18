/*
 * Tracks the buffs on one entity. Server_AddBuff checks the targeting rules and sends
 * RPC_Client_AddBuff to all peers. Client_AddBuff creates the Buff, initializes it on the owner,
 * and starts its state behavior. Started buffs sit in _ActiveBuffs and are subscribed to state
 * changes. When a buff's state leaves Work, RemoveBuff unlinks it, destroys it and raises
 * OnRemoved. OnAdded and OnRemoved let other code follow the list.
 */
using System;
using System.Collections.Generic;

namespace Rpg.Behavior
{
    public class Buffs
    {
        public Action<Buff> OnAdded;

        public Action<Buff> OnRemoved;

        private Entity _Owner;

        /// <summary>
        /// Every created buff. _ActiveBuffs holds only those that had a state behavior and were
        /// started.
        /// </summary>
        private List<Buff> _Buffs;

        private List<Buff> _ActiveBuffs;
        public List<Buff> ActiveBuffs
        {
            get { return _ActiveBuffs; }
        }

        public Buffs(Entity owner)
        {
            _Owner = owner;
            _Buffs = new List<Buff>();
            _ActiveBuffs = new List<Buff>();
        }

        /// <summary>
        /// Returns the first buff with a matching ID. Client_AddBuff does not check for an existing
        /// ID, so several buffs with the same ID can exist.
        /// </summary>
        public Buff Get(string id)
        {
            for (int b = 0; b < _Buffs.Count; b++)
            {
                if (_Buffs[b].ID == id)
                {
                    return _Buffs[b];
                }
            }
            return null;
        }

        public void Server_AddBuff(string id, Entity initator, int level = 1)
        {
            BuffConfig config = DataBase.BuffConfigs[id];

            if (!EntityHelper.CanApply(initator, _Owner,
                config.EntityTypes, config.TargetType, config.ApplyToSelf))
            {
                return;
            }

            // A dead initiator is sent as view id -1. The level goes over the network as a byte.
            _Owner.NetView.RPC("RPC_Client_AddBuff", PhotonTargets.All, initator.IsDead? -1: initator.NetView.viewID,
                id, (byte)level);
        }

        public void Client_AddBuff(string id, Entity initiator, int level)
        {
            BuffConfig config = DataBase.BuffConfigs[id];
            var buff = new Buff(initiator, config, BehaviorContainerType.Buff, level);
            buff.Init(_Owner);
            _Buffs.Add(buff);
            // A buff without a state behavior stays in _Buffs, so Length counts it and Get finds
            // it, but it is never started and no state change removes it.
            if (buff.StateBehavior == null)
            {
                UnityEngine.Debug.LogError("Client_AddBuff " + buff.BuffConfig.ID + " has not state behavior!");
                return;
            }
            _ActiveBuffs.Add(buff);
            StartBuff(buff.StateBehavior);

            if (OnAdded != null)
            {
                OnAdded(buff);
            }
        }

        // Запуск баффа
        private void StartBuff(IStateBehavior behavior)
        {
            // The handler is subscribed before Server_Use, so a state change raised during
            // Server_Use is already handled.
            behavior.StateChangedEvent += StateChangedHandler;
            behavior.Server_Use();
        }

        /// <summary>
        /// The buff removes itself once its state behavior leaves Work.
        /// </summary>
        private void StateChangedHandler(IStateBehavior behavior)
        {
            if (behavior.State != BehaviorState.Work)
            {
                RemoveBuff(behavior.Container as Buff);
            }
        }

        private void RemoveBuff(Buff buff)
        {
            _Buffs.Remove(buff);
            // Only active buffs were subscribed, so only they are unsubscribed. OnRemoved receives
            // the buff after Destroy; its ID and BuffConfig remain readable because neither
            // destroy step clears them.
            if(_ActiveBuffs.Contains(buff))
            {
                _ActiveBuffs.Remove(buff);
                buff.StateBehavior.StateChangedEvent -= StateChangedHandler;
            }
            
            buff.Destroy();
            if (OnRemoved != null)
            {
                OnRemoved(buff);
            }
        }

        public int Length
        {
            get { return _Buffs.Count; }
        }

        /// <summary>
        /// Destroys every buff without unsubscribing handlers or raising OnRemoved.
        /// </summary>
        public void Destroy()
        {
            for(int b = 0; b < _Buffs.Count; b++)
            {
                _Buffs[b].Destroy();
            }
            _Buffs = null;
            _Owner = null;
            _ActiveBuffs = null;
        }
    }
}
