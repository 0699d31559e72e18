// Stand-in for the EZ GUI asset's PackedSprite, an animated sprite drawn from an atlas (the asset is not on
// this machine): all it does is in AutoSpriteBase.
public class PackedSprite : AutoSpriteBase
{
}
