/*
 * Holds one news item, with an optional button caption and link.
 */
using System;
using Parse;

[Serializable]
public class NewsData
{
	public int ID;
	public string Title;
	public string Text;
	public bool HasButton;
	public string ButtonCaption;
	public string ButtonLink;
}
