/*
 * Blinks a CanvasGroup by animating its alpha. Twinkle starts a cycle that fades down to 0.2,
 * rises back to 0.8, and then settles at noneStateAlpha, where it rests in State.None. AudoHide
 * hides at once when idle; otherwise it makes the running cycle end at alpha 0. Awake needs a
 * CanvasGroup on the same object and starts hidden.
 */
using UnityEngine;
public class TwinkleCanvasGroup : MonoBehaviour, ITwinkleEffect {
	private CanvasGroup target;

	//最大为0.8f足以
	private float a = 0.8f;
	private static float NONE_STATE_ALPHA =0.8f; //目前不需要这么大 方便UI编辑
	private State curState = State.Darking;
	private float speed = defaultSpeed;

	//Darking之后的状态               设成1将不会闪烁
	private float noneStateAlpha = NONE_STATE_ALPHA;

	const float defaultSpeed = 20f;

	void Awake () {
		target = GetComponent<CanvasGroup>();
		this.curState = State.None;
		Hide();
	}
	
	void Update () {
		if (curState == State.Lighting) {
			// Alpha can overshoot 0.8 by one frame's step before it snaps to noneStateAlpha.
			if (a < 0.8f) {
				a += Time.deltaTime * speed;
			}
			else {
				a = noneStateAlpha;
				curState = State.None;
			}
			ApplyColor ();
		}
		else if (curState == State.Darking) {
			if (a > 0.2f) {
				a -= Time.deltaTime * speed;
			} else {
				a = 0.2f;
				curState = State.Lighting;
			}
			ApplyColor ();
		}
	}
	void ApplyColor() {
		target.alpha = a;
	}

	public void Twinkle() {
		if (this.curState == State.None) {
			// A call during a cycle does not restart it; it only resets the speed and the rest
			// alpha.
			curState = State.Darking;
		}

		this.speed = defaultSpeed;

		noneStateAlpha = NONE_STATE_ALPHA;
	}

	public	void Twinkle(float sustain) {
		if (this.curState == State.None) {
			curState = State.Darking;
		}

		if (sustain <= 0) {
			this.speed = defaultSpeed;
		} else {
			// Speed is alpha units per second, 2/sustain. For example, sustain 0.5 gives 4, so the
			// fall from 0.8 to 0.2 takes about 0.15 s.
			this.speed = (1f / sustain) * 2;
		}

		noneStateAlpha = NONE_STATE_ALPHA;
	}

	private void Hide() {
		this.curState = State.None;
		a = 0;
		ApplyColor ();
	}

	public void AudoHide () {
		if (this.curState == State.None) {
			Hide ();
		} else {
			// The running cycle finishes and then rests at alpha 0 instead of 0.8.
			noneStateAlpha = 0;
		}
	}

	enum State {
		None,
		Lighting,
		Darking
	}
}
