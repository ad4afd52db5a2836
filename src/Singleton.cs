using UnityEngine;

/// <summary>
/// Base for a script that stands once in a scene, reached as T.Instance once its object has woken.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	public static T Instance { get; private set; }

	protected virtual void Awake ()
	{
		Instance = (T)this;
	}
}
