// Stand-in for the EZ GUI asset's AutoSpriteControlBase, the base of its controls (the asset is not on this
// machine): a control's text and whether it takes input; its sprite part is AutoSpriteBase.
public class AutoSpriteControlBase : AutoSpriteBase
{
	string _Text = string.Empty;

	public bool controlIsEnabled = true;

	public virtual string Text
	{
		get { return _Text; }
		set { _Text = value ?? string.Empty; }
	}
}
