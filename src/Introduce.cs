/*
 * Title screen. It shows the sound state stored in PlayerPrefs under "Sound" (default 1, on),
 * starts or stops the title music to match, and loads the Game scene from the play button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Introduce : MonoBehaviour
{
	public Image soundBtn;
	public Sprite soundOn;
	public Sprite soundOff;
	public AudioSource titleAudio;

	Introduce ()
	{
	}

	void Start ()
	{
		if (PlayerPrefs.GetInt ("Sound", 1) == 1) {
			soundBtn.sprite = soundOn;
			titleAudio.Play ();
		} else 
			soundBtn.sprite = soundOff;
	}

	public void SoundOnOff ()
	{
		if (PlayerPrefs.GetInt ("Sound", 1) == 1) {
			soundBtn.sprite = soundOff;
			PlayerPrefs.SetInt ("Sound", 0);
			titleAudio.Stop ();
		} else {
			soundBtn.sprite = soundOn;
			PlayerPrefs.SetInt ("Sound", 1);
			titleAudio.Play ();
		}
	}

	public void PlayBtn_Onclick ()
	{
		SceneManager.LoadScene ("Game");
	}
}
