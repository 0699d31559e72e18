using System;

/// <summary>
/// Chat settings of the remote config.
/// </summary>
[Serializable]
public class ConfigChatData
{
	public bool AlwaysDisconnect;
	public int MaxChars;
	public int MaxMessages;
}
