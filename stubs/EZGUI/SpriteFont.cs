// Stand-in for the EZ GUI asset's SpriteFont, the glyph set of a SpriteText (the asset is not on this
// machine): nothing is drawn, so every character counts as supported.
public class SpriteFont
{
	/// <summary>The text without the characters the font cannot draw: here, the text unchanged.</summary>
	public string RemoveUnsupportedCharacters(string text) { return text; }
}
