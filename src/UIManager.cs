using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's HUD.
/// </summary>
public class UIManager : Singleton<UIManager>
{
	public Text distanceText;

	UIManager ()
	{
	}

	public void UpdateDistance (float distance)
	{
		distanceText.text = distance.ToString ();
	}

	public void PlayBtn_Onclick ()
	{
		// GameController.Start pauses the game; the play button lets time run again.
		Time.timeScale = 1;
	}
}
