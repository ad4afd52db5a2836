/*
 * Scrolls a cloud left and, once its centre is half a width past the left screen edge, wraps it to
 * the mirrored x on the right, keeping its height.
 */
using UnityEngine;

public class CloudMove : ObjectMove
{
	private CloudMove ()
	{
	}

	protected override void SetStartPosAndEndPos ()
	{
		Vector2 minScreenBounds = Camera.main.ScreenToWorldPoint (Vector3.zero);
		float spanPos = spriteRender.bounds.size.x / 2;
		startPos = -minScreenBounds.x+spanPos;
		endPos = minScreenBounds.x - spanPos;
	}

	protected override void Update ()
	{
		base.Update ();
		if (this.transform.localPosition.x <= endPos) {
			this.transform.localPosition = new Vector3 (startPos, this.transform.localPosition.y, 0);
		}
	}
}
