/// <summary>
/// A list of HeroData searched by hero type. IndexOf returns the first match or -1, and Contains is
/// built on it.
/// </summary>
[System.Serializable]
public class HeroDataList : System.Collections.Generic.List<HeroData>
{
	public HeroDataList() {}

	public bool Contains(HeroType heroType)
	{
		return IndexOf(heroType) != -1;
	}

	public int IndexOf(HeroType heroType)
	{
		for (int i = 0 ; i < this.Count; i++)
		{
			if (this[i].Hero == heroType)
			{
				return i;
			}
		}
		
		return -1;
	}
}
