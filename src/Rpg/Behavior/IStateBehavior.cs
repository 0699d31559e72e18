/*
 * Exposes a behavior's name, type, state, container and count, with change events and a
 * server-side use call.
 */
using System;

namespace Rpg.Behavior
{
    public interface IStateBehavior
    {
        string Name { get; }
        event Action<IStateBehavior> StateChangedEvent;
        event Action<IStateBehavior, int> CountChangedEvent;
        BehaviorType Type { get; }
        BehaviorState State { get; }
        BehaviorContainer Container { get; }
        void Server_Use();
        int Count { get; }
    }
}
