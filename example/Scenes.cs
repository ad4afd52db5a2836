// The example host's scenes, built in code as Unity's scene files would build them; the sprites are
// blank placeholders with names.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register ()
	{
		// These names are the ones SceneManager.LoadScene takes; Host.Start loads Title first, and
		// registering a name again replaces its builder.
		StubEngine.RegisterScene ("Title", BuildTitle);
		StubEngine.RegisterScene ("Game", BuildGame);
	}

	static void BuildTitle ()
	{
		GameObject title = Make ("Title");
		Introduce introduce = title.AddComponent<Introduce> ();
		introduce.titleAudio = title.AddComponent<AudioSource> ();
		introduce.soundBtn = Make ("SoundButton", title).AddComponent<Image> ();
		introduce.soundOn = new Sprite { name = "soundOn" };
		introduce.soundOff = new Sprite { name = "soundOff" };

		GameObject api = Make ("NSAPI");
		NSAPI nsapi = api.AddComponent<NSAPI> ();
		nsapi.rateUsPanel = Make ("RateUsPanel", api);
		// Both are switched off while the scene is still loading, so the panel and the dialog
		// (with its text child) start hidden, and GameObject.Find cannot reach them until they are
		// shown.
		nsapi.rateUsPanel.SetActive (false);
		nsapi.okDialog = Make ("OkDialog", api);
		nsapi.okDialog.SetActive (false);
		nsapi.okDialogText = Make ("OkDialogText", nsapi.okDialog).AddComponent<Text> ();
	}

	static void BuildGame ()
	{
		Make ("Main Camera").AddComponent<Camera> ();

		GameController game = Make ("GameController").AddComponent<GameController> ();
		game.distanceCheck = 9;
		game.checkPoint = Make ("CheckPoint").transform;
		game.easyBars = Bars ("EasyBar");
		game.normalBars = Bars ("NormalBar");
		BarMove firstBar = game.easyBars.GetComponentsInChildren<BarMove> () [0];
		// EasyBar1 is the first child built in the easy pool, so index 0 picks it; its firstBar
		// field is not public, so reflection sets it.
		typeof (BarMove).GetField ("firstBar", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (firstBar, true);

		GameObject background = Make ("Background");
		for (int i = 1; i <= 3; i++) {
			// Background1 to 3 sit at x = 8i - 16, that is -8, 0 and 8, and each is 8 wide, so
			// they tile edge to edge.
			WithSprite (Make ("Background" + i, background, 8 * i - 16), 8).AddComponent<BackgroundMove> ();
		}
		WithSprite (Make ("Cloud1", null, -4, 3), 2).AddComponent<CloudMove> ().speed = 0.5f;
		WithSprite (Make ("Cloud2", null, 5, 2), 2).AddComponent<CloudMove> ().speed = 0.5f;

		GameObject ui = Make ("UI");
		ui.AddComponent<UIManager> ().distanceText = Make ("Distance", ui).AddComponent<Text> ();
	}

	/// <summary>A pool of bars, each with one obstacle.</summary>
	static GameObject Bars (string name)
	{
		GameObject pool = Make (name + "s");
		for (int i = 1; i <= 4; i++) {
			// Every bar starts at x 0; y = i % 3 - 1 gives bars 1 to 4 the heights 0, 1, -1 and 0.
			GameObject bar = WithSprite (Make (name + i, pool, 0, i % 3 - 1), 1);
			BarMove move = bar.AddComponent<BarMove> ();
			move.speed = 3;
			move.obstacles = new[] { Make (name + i + "Obstacle", bar) };
		}
		return pool;
	}

	static GameObject Make (string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject made = new GameObject (name);
		// With no parent the object is a scene root; the position is local, so a child's x and y
		// are relative to its parent.
		made.transform.parent = parent == null ? null : parent.transform;
		made.transform.localPosition = new Vector3 (x, y, 0);
		return made;
	}

	static GameObject WithSprite (GameObject made, float width)
	{
		// bounds is a field, so its size is set in place, as a square of width by width.
		made.AddComponent<SpriteRenderer> ().bounds.size = new Vector3 (width, width, 0);
		return made;
	}
}
