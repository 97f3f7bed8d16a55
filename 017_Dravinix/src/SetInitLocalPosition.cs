/*
 * Restores a fixed local position on Start and whenever the object is disabled.
 */
using UnityEngine;

public class SetInitLocalPosition : MonoBehaviour {

	public Vector3 localPotion = Vector3.zero;

	void Start () {
		SetInit ();
	}

	void OnDisable () {
		SetInit ();
	}

	void SetInit () {
		transform.localPosition = localPotion;
	}
}
