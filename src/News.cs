using System;
using System.Collections.Generic;

/// <summary>
/// The news of the remote config.
/// </summary>
[Serializable]
public class News
{
	public List<NewsData> Items;

	public List<NewsData> Get()
	{
		return Items;
	}
}
