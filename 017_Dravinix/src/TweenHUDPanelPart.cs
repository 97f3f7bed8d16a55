/*
 * Moves a HUD piece into place over 0.25 seconds by scaling it to one and sliding it from a set
 * offset to the local origin. BringOut snaps it back to the offset without animating.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class TweenHUDPanelPart : MonoBehaviour {

	/// <summary>
	/// Keeps values that were saved under the old lowercase field names.
	/// </summary>
	[FormerlySerializedAs ("fromLocalPosition")]
	public Vector3 FromLocalPosition = Vector3.zero;
	[FormerlySerializedAs ("fromLocalScale")]
	public Vector3 FromLocalScale = Vector3.one;

	public void BringIn () {
		transform.localScale = FromLocalScale;
		transform.DOScale (Vector3.one, 0.25f);

		transform.localPosition = FromLocalPosition;
		DOTween.To (() => transform.localPosition,
			x => transform.localPosition = x,
			Vector3.zero, 0.25f);
	}

	public void BringOut () {
		transform.localPosition = FromLocalPosition;
	}
}
