/*
 * Plays a reward item's entrance: its scale shrinks from double size to one while an optional
 * CanvasGroup fades in, over 0.4 seconds on unscaled time. The coroutine version waits until the
 * scale tween ends, the callback version reports the end instead, and Complete jumps to the final
 * state.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class TweenGameResultRewardItem : MonoBehaviour {
	public CanvasGroup CanvasGroup;
	float _duration = 0.4f;
	Vector3 _initScale = Vector3.one * 2;

	Tweener _scaleTween;
	Tweener _alphaTween;

	/// <summary>
	/// Starts hidden, so the item stays invisible until a tween fades it in.
	/// </summary>
	void Awake () {
		if (CanvasGroup != null) {
			CanvasGroup.alpha = 0;
		}
	}

	/// <summary>
	/// Runs in the editor when values change and overwrites CanvasGroup with this object's
	/// component, or null if it has none.
	/// </summary>
	void OnValidate () {
		CanvasGroup = GetComponent<CanvasGroup> ();
	}

	[InspectorButton ()]
	public IEnumerator DoTween () {
		bool isCompleted = false;
		transform.localScale = _initScale;
		_scaleTween = transform.DOScale (Vector3.one, _duration)
			.SetUpdate (true)
			.OnComplete (() => isCompleted = true);
		if (CanvasGroup != null) {
			CanvasGroup.alpha = 0;
			_alphaTween = CanvasGroup.DOFade (1, _duration)
				.SetUpdate (true);
		}
		// Polls once per frame until the scale tween's OnComplete sets the flag; the fade has the
		// same duration, so it ends at the same time.
		while (!isCompleted) {
			yield return Yielders.EndOfFrame;
		}
	}

	/// <summary>
	/// Where no tween was started, sets scale one and alpha one directly, so the item always ends
	/// up fully shown.
	/// </summary>
	public void Complete () {
		if (_scaleTween != null) {
			_scaleTween.Complete ();
		} else {
			transform.localScale = Vector3.one;
		}
		if (_alphaTween != null) {
			_alphaTween.Complete ();
		} else {
			if (CanvasGroup != null) {
				CanvasGroup.alpha = 1;
			}
		}
	}

	/// <summary>
	/// These tweens are not stored, so Complete cannot finish them; the callback fires only when
	/// the scale reaches one.
	/// </summary>
	public void DoTween (Action onCompleteCallback) {
		transform.localScale = _initScale;
		DOTween.To (() => transform.localScale,
			x => transform.localScale = x,
			Vector3.one, 0.4f)
			.SetUpdate (true)
			.OnComplete (() => {
				if (onCompleteCallback != null) {
					onCompleteCallback ();
				}
			});
		if (CanvasGroup != null) {
			CanvasGroup.alpha = 0;
			DOTween.To (() => CanvasGroup.alpha,
				x => CanvasGroup.alpha = x,
				1f, 0.4f)
				.SetUpdate (true);
		}
	}
}
