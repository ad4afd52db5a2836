// The example host: plays the engine's part for the game's scripts. It builds the scenes, runs the
// frames, 60 a second, and delivers the clicks and keys typed on standard input (see README).
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	const float frame = 1f / 60;

	static void Main ()
	{
		Start ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string reply = Command (line.Split (' ', StringSplitOptions.RemoveEmptyEntries));
			if (reply != null) {
				Console.WriteLine (reply);
			}
		}
		// As Unity does when the game quits.
		PlayerPrefs.Save ();
	}

	public static void Start ()
	{
		Scenes.Register ();
		SceneManager.LoadScene ("Title");
		StubEngine.Frame (0);
	}

	static string Command (string[] words)
	{
		KeyCode key;
		float seconds;
		switch (words.FirstOrDefault ()) {
		case "click" when words.Length >= 3:
			return Click (words [1], words [2], words.Length > 3 ? string.Join (" ", words.Skip (3)) : null);
		case "key" when words.Length == 2 && Enum.TryParse (words [1], out key):
			StubEngine.ReleaseKey (key);
			return null;
		case "run" when words.Length == 2 && float.TryParse (words [1], out seconds):
			Run (seconds);
			return null;
		case "show" when words.Length == 1:
			return Show ();
		default:
			return "Unknown command; type click OBJECT METHOD [ARG], key NAME, run SECONDS or show";
		}
	}

	/// <summary>What a UI button does: calls the public method on the named active object's scripts.</summary>
	public static string Click (string objectName, string methodName, string arg = null)
	{
		GameObject target = GameObject.Find (objectName);
		if (target == null) {
			return "No active object named " + objectName;
		}
		try {
			foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour> ()) {
				MethodInfo method = script.GetType ().GetMethod (methodName);
				if (method == null || method.GetParameters ().Length != (arg == null ? 0 : 1)) {
					continue;
				}
				object[] args = arg == null ? null : new[] { Convert.ChangeType (arg, method.GetParameters () [0].ParameterType) };
				method.Invoke (script, BindingFlags.DoNotWrapExceptions, null, args, null);
				StubEngine.Frame (0);
				return null;
			}
		} catch (Exception e) {
			return methodName + " failed: " + e.Message;
		}
		return "No method " + methodName + (arg == null ? " without" : " with one") + " argument on " + objectName;
	}

	public static void Run (float seconds)
	{
		for (int i = (int)Math.Round (seconds / frame); i > 0; i--) {
			StubEngine.Frame (frame);
		}
	}

	/// <summary>A line for each active object: its name, x position and what it shows.</summary>
	public static string Show ()
	{
		StringBuilder screen = new StringBuilder ();
		foreach (GameObject shown in StubEngine.Objects.Where (o => o.activeInHierarchy)) {
			screen.Append (shown.name + " x=" + shown.transform.localPosition.x.ToString ("0.00"));
			Text text = shown.GetComponent<Text> ();
			Image image = shown.GetComponent<Image> ();
			AudioSource audio = shown.GetComponent<AudioSource> ();
			if (text != null) {
				screen.Append (" text=" + text.text);
			}
			if (image != null) {
				screen.Append (" image=" + image.sprite.name);
			}
			if (audio != null) {
				screen.Append (audio.isPlaying ? " music playing" : " music stopped");
			}
			screen.AppendLine ();
		}
		return screen.ToString ().TrimEnd ();
	}
}
