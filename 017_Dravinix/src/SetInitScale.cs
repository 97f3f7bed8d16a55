/*
 * Restores a fixed local scale on Start and whenever the object is disabled.
 */
using UnityEngine;

public class SetInitScale : MonoBehaviour {

	public Vector3 initScale = Vector3.one;

	void Start () {
		SetInit ();
	}

	void OnDisable () {
		SetInit ();
	}

	void SetInit () {
		transform.localScale = initScale;
	}
}
