/*
 * Resets the attached CanvasGroup's alpha on Start and on every disable, and does nothing if there
 * is no CanvasGroup.
 */
using UnityEngine;

public class SetInitAlpha : MonoBehaviour {

	public float alpha = 1f;

	void Start () {
		SetInit ();
	}

	void OnDisable () {
		SetInit ();
	}

	void SetInit () {
		var canvasGroup = gameObject.GetComponent<CanvasGroup> ();
		if (canvasGroup != null) {
			canvasGroup.alpha = alpha;
		}
	}
}
