/*
 * Turns the object by rotationsPerSecond revolutions per second about its local axes. A press
 * pauses the spin, and release resumes it delayTime seconds later; a double click toggles the UI
 * camera.
 */
using UnityEngine;

public class PlaneSpin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);
	public float delayTime = 2f;

	public void SetPlaneSpin()
	{
		delayTime *= 2;
	}

	Transform mTrans;
	bool canSpin = true;

	void Start()
	{
		mTrans = transform;
	}

	void Update()
	{
		if (!canSpin)
		{
			return;
		}

		ApplyDelta(Time.deltaTime);
	}

	public void ApplyDelta(float delta)
	{
		// Turns revolutions into degrees: 0.1 × 360 gives 36 degrees per second.
		delta *= 360f;

		Quaternion rot = Quaternion.Euler(rotationsPerSecond * delta);
		mTrans.rotation = mTrans.rotation * rot;
	}

	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			CancelInvoke();
			canSpin = false;
		}
		else
		{
			Invoke("Spin", delayTime);
		}
	}

	void OnDoubleClick()
	{
		var cam = VelviVo.PageMgr.UICam;
		cam.enabled = !cam.enabled;
	}

	void Spin()
	{
		canSpin = true;
	}
}
