/// <summary>
/// Who shares one battle shop.
/// </summary>
public enum BattleShopType
{
    OneForAll,
    OneForTeam,
    OneForHero
}
