/*
 * Moves a pooled obstacle bar left and deactivates it past the left screen edge. OnEnable puts it
 * back at the right edge and, from difficulty level 4, reactivates its obstacles. Once its right
 * edge trails the checkpoint by distanceCheck, it asks GameController for the next bar, once per
 * activation.
 */
using UnityEngine;

public class BarMove : ObjectMove
{
	private float halfPartBound;
	private bool triggerSpawn;

	[SerializeField]
	private bool firstBar;

	public GameObject[] obstacles;

	private BarMove ()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();

		halfPartBound = spriteRender.bounds.size.x / 2;
	}

	protected override void SetStartPosAndEndPos ()
	{
		Vector2 minScreenBounds = Camera.main.ScreenToWorldPoint (Vector3.zero);
		float spanPos = spriteRender.bounds.size.x / 2;
		startPos = -minScreenBounds.x+spanPos+0.5f;
		endPos = minScreenBounds.x - spanPos - 1.0f;

		if (!firstBar) {
			// Only the bar flagged first starts active; the others wait for SpawnBar to enable
			// them.
			this.gameObject.SetActive (false);
		}
	}

	protected override void Update ()
	{
		if (GameController.Instance.HardLevel >= 3) {
			// From level 3 the bar moves 2 units per second faster than its speed.
			speedChange = speed + 2;
		}
		//MOVE

		base.Update ();

		if (transform.localPosition.x <= endPos) {
			this.gameObject.SetActive (false);
		}

		//Trigger Barrier Spawn

		if (GameController.Instance.checkPoint.localPosition.x - (transform.localPosition.x + halfPartBound) >= GameController.Instance.distanceCheck && triggerSpawn == false) {
            triggerSpawn = true;
            GameController.Instance.SpawnBar ();
		}
	}

	//Reset par
	void OnEnable ()
	{
		triggerSpawn = false;
		transform.localPosition = new Vector3 (startPos, transform.localPosition.y, 0);

		if (GameController.Instance != null && GameController.Instance.HardLevel >= 4 && obstacles.Length != 0) {
			for (int i = obstacles.Length - 1; i >= 0; i--) {
				obstacles [i].SetActive (true);
			}
		}
	}
}
