/*
 * Scrolls a background tile left and, once it passes the left screen edge, shifts it right so the
 * tiles loop behind their siblings.
 */
using UnityEngine;

public class BackgroundMove : ObjectMove {

	private BackgroundMove ()
	{
	}

	protected override void SetStartPosAndEndPos ()
	{
		Vector2 minScreenBounds = Camera.main.ScreenToWorldPoint (Vector3.zero);
		float spanPos = spriteRender.bounds.size.x / 2;
		// The jump distance is one tile width times the tile count: three 4-unit tiles give a jump
		// of 12.
		startPos = spriteRender.bounds.size.x * transform.parent.GetComponentsInChildren<BackgroundMove> ().Length;
		endPos = minScreenBounds.x - spanPos;
	}

	protected override void Update ()
	{
		base.Update ();
		if (this.transform.localPosition.x <= endPos) {
			this.transform.localPosition += new Vector3 (startPos, 0, 0);
		}
	}

}
