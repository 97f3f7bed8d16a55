/*
 * Each frame, rotates the transform by SpinAxis times Speed times the frame time, which comes from
 * RealTime when IgnoreTimeScale is set. The visibility callbacks switch the component off and on.
 */
namespace VelviVo {
using UnityEngine;
using UnityEngine.Serialization;

	public class SimpleSpin : MonoBehaviour {
		[FormerlySerializedAs("spinAxis")]
		public Vector3 SpinAxis;
		[FormerlySerializedAs("speed")]
		public float Speed;
		[FormerlySerializedAs("ignoreTimeScale")]
		public bool IgnoreTimeScale = true;

		void Update () {
			float deltaTime = IgnoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			transform.Rotate(SpinAxis * (Speed * deltaTime));
		}

		void OnBecameInvisible() {
			this.enabled = false;
		}

		void OnBecameVisible() {
			this.enabled = true;
		}
	}

}
