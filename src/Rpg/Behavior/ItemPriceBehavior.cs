using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Multiplies the price the owning hero pays for items of the listed types (all types when the
    /// list is empty) by Multiplier. Every peer, so that shown prices match.
    /// </summary>
    public class ItemPriceBehavior : Behavior
    {
        private readonly ItemPriceBehaviorConfig _ItemPriceConfig;

        public ItemPriceBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _ItemPriceConfig = config as ItemPriceBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(_Owner is Hero)
                (_Owner as Hero).PriceModificationEvent += PriceModificationHandler;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void PriceModificationHandler(ItemType itemType, ref int price)
        {
            if(_ItemPriceConfig.ItemTypes.Length > 0 && System.Array.IndexOf(_ItemPriceConfig.ItemTypes, itemType) < 0)
                return;
            price = Mathf.RoundToInt(price * _Container.GetValue(_ItemPriceConfig.Multiplier));
        }

        public override void Destroy()
        {
            if(_Owner is Hero)
                (_Owner as Hero).PriceModificationEvent -= PriceModificationHandler;

            base.Destroy();
        }
    }
}
