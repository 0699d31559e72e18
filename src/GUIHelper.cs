/*
 * Maps HeroType values to dense indices through a table read at (int)type + 1, and maps them back
 * by linear search; an unknown index logs an error and returns HeroType.Count.
 */
using UnityEngine;

public static class GUIHelper
{
	private static int[] HeroIndex	=	{int.MinValue, 
		2, int.MinValue, int.MinValue, 0, int.MinValue, 
		int.MinValue, int.MinValue, 3, 1};

	public static int GetHeroIndex(HeroType type)
	{
		if(type == HeroType.None)
			return -1;

		return HeroIndex[(int)type + 1];
	}
	
	public static HeroType GetHeroType(int index)
	{
		for(int i = 0; i < HeroIndex.Length; ++i)
		{
			if(HeroIndex[i] == index)
				return (HeroType)(i - 1);
		}
		
		Debug.LogError("Index undefined!");
		return HeroType.Count;
	}
}
