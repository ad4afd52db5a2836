/*
 * Base for side-scrolling sprites. Each frame, unless the game is over, it moves the object left
 * by speedChange units per second. Start copies speed into speedChange, then asks the subclass for
 * its start and end positions.
 */
using UnityEngine;

public class ObjectMove : MonoBehaviour
{
	protected SpriteRenderer spriteRender;
	protected float startPos, endPos, speedChange = 1f;

	public float speed = 1f;

	protected ObjectMove ()
	{
	}

	protected virtual void Awake ()
	{
		spriteRender = GetComponent<SpriteRenderer> ();
	}

	protected virtual void Start ()
	{
		speedChange = speed;
		SetStartPosAndEndPos ();
	}

	protected virtual void SetStartPosAndEndPos ()
	{
	}

	protected virtual void Update ()
	{
		if (!GameController.Instance.GameOver) {
			transform.localPosition -= new Vector3 (Time.deltaTime * speedChange, 0, 0);
		}
	}
}
