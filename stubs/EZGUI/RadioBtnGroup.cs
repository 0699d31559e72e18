// Stand-in for the EZ GUI asset's RadioBtnGroup (the asset is not on this machine): a list of radio buttons
// that the caller keeps itself. Which buttons exclude each other is decided by UIRadioBtn, not by this list.
using System.Collections;

public class RadioBtnGroup
{
	/// <summary>The buttons, as objects.</summary>
	public ArrayList buttons = new ArrayList();

	/// <summary>The id names the group in the asset; the stand-in does not need it.</summary>
	public RadioBtnGroup(int id)
	{
	}
}
