/*
 * Drives one icon in a row of life icons by comparing lifeCount + 1 with LifeIndex. Earlier icons
 * show only a faded crash image, and the matching icon plays an animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TweenPlaneDestroyIcon : MonoBehaviour {

	public int LifeIndex;

	public Image SpriteLive;
	public Image SpriteCrash;

	/// <summary>
	/// With LifeIndex 3: lifeCount 1 gives 2 &lt; 3, so the icon snaps to crashed; lifeCount 2
	/// gives 3, so it animates; 3 or more leaves it unchanged.
	/// </summary>
	public void Play (int lifeCount) {
		if (lifeCount + 1 < LifeIndex) {
			SpriteLive.color = Color.clear;
			SpriteCrash.color = new Color (1, 1, 1, 0.5f);
		} else if (lifeCount + 1 == LifeIndex) {
			PlayTween ();
		}
	}

	[InspectorButton ()]
	void PlayTween () {
		// At 1.5 s the live sprite doubles and fades out; at 2 s the crash sprite shrinks from
		// triple size while fading in to half alpha.
		TweenLiveIcon ();
		TweenCrashIcon ();
	}

	void TweenLiveIcon () {
		SpriteLive.transform.localScale = Vector3.one;
		SpriteLive.transform.DOScale (Vector3.one * 2, 0.25f)
			.SetDelay (1.5f);
		SpriteLive.color = Color.white;
		SpriteLive.DOFade (0, 0.25f)
			.SetDelay (1.5f);
	}

	void TweenCrashIcon () {
		SpriteCrash.transform.localScale = Vector3.one * 3;
		SpriteCrash.transform.DOScale (Vector3.one, 0.5f)
			.SetDelay (2);
		SpriteCrash.color = new Color (1, 1, 1, 0);
		SpriteCrash.DOFade (0.5f, 0.5f)
			.SetDelay (2);
	}

	/// <summary>
	/// Puts both sprites back to opaque white at normal scale, undoing what Play did.
	/// </summary>
	public void Init () {
		SpriteCrash.color = Color.white;
		SpriteCrash.transform.localScale = Vector3.one;
		SpriteLive.color = Color.white;
		SpriteLive.transform.localScale = Vector3.one;
	}

}
