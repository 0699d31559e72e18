// Stand-in for the Etcetera plug-in's Android side (there is no mail app here): records and logs the mails
// it is asked to compose.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>Each mail asked for, as "to | subject | body", in order.</summary>
	public static readonly List<string> Mails = new List<string>();

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Mails.Add(toAddress + " | " + subject + " | " + text);
		Debug.Log("Etcetera: mail to " + toAddress + ": " + subject);
	}
}
