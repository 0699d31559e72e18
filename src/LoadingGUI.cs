using UnityEngine;

/// <summary>
/// The loading screen: a tip and the progress of the start-up.
/// </summary>
public class LoadingGUI : MonoBehaviour
{
	public SpriteText LoadingText;
	public UIProgressBar Progress;
}
