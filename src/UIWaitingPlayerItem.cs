/*
 * Holds references to a waiting player's name label and mark sprite.
 */
using UnityEngine;

public class UIWaitingPlayerItem : MonoBehaviour 
{
	public SpriteText PlayerName;
	public PackedSprite Mark;
}
