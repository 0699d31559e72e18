// Stand-in for the EZ GUI asset's PackedSprite, an animated sprite drawn from an atlas (the asset is not on
// this machine): all it does is in AutoSpriteBase. On the screen of the typed lines, a sprite whose frame was
// chosen shows that frame.
using UnityEngine;

public class PackedSprite : AutoSpriteBase, IShown
{
	string IShown.Shown { get { return IsHidden() || !_FrameSet || GetCurAnim() == null ? null : "<frame " + GetCurAnim().GetCurPosition() + ">"; } }
}
