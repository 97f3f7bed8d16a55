/*
 * Swings the object back and forth about one local axis at speed degrees per second.
 */
using UnityEngine;

namespace Dravinix
{
	public class RotateTween: MonoBehaviour
	{
		public enum Axis
		{
			X,
			Y,
			Z,
		} 
		public Axis axis;
		public float range = 40;
		public float speed = 30;

		private int state;
		private float totalAngle;
		private float passAngle;
		public bool IsRigth=false;

		private void Start()
		{
			totalAngle = range;
			state = 1;
			passAngle = 0;
		}

		private void Update()
		{
			if (state == 0)
			{
				return;
			}
			float deltaAngle = Time.deltaTime * speed;
			bool isEnd = false;
			if (passAngle + deltaAngle >= totalAngle)
			{
				// The final step is clipped so each swing ends exactly on totalAngle.
				deltaAngle = Mathf.Max(0, totalAngle - passAngle);
				isEnd = true;
			}
			passAngle += deltaAngle;

			float deltaAngleWithState = deltaAngle * state;
			deltaAngleWithState = IsRigth? deltaAngleWithState*-1:deltaAngleWithState;

			if (axis == Axis.X)
			{
				transform.Rotate(deltaAngleWithState, 0, 0);
			}
			else if (axis == Axis.Y)
			{
				transform.Rotate(0, deltaAngleWithState, 0);
			}
			else
			{
				transform.Rotate(0, 0, deltaAngleWithState);
			}

			if (isEnd)
			{
				state = state*-1;
				passAngle = 0;
				// After the first half swing from the start pose, each swing spans 2 * range, so
				// with range 40 the object oscillates between +40 and -40 degrees around its
				// start.
				totalAngle = 2 * range;
			}
		}
	}
}
