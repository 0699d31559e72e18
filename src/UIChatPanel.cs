/*
 * Fills one chat line with the user name, the user ID prefixed by "#", and the message.
 */
using UnityEngine;

public class UIChatPanel : MonoBehaviour {
	public SpriteText UserName;

    public SpriteText UserID;
    
    public SpriteText Message;

    public void Setup(string userName, string userID, string message)
    {
        UserName.Text = userName;
        UserID.Text = "#" + userID;
        Message.Text = message;
    }
}
