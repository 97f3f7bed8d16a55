/*
 * Detects quick taps from touches, or from the left mouse button when touch is not supported, and
 * passes the screen position to the callback given to Setup. A tap is a press released within 0.2s
 * with no Moved phase in between. Start times and move flags for each finger are kept in arrays
 * indexed by fingerId.
 */
using UnityEngine;

namespace VelviVo
{
	public class SimpleTapRecognizer : MonoBehaviour
    {
		private float[] timeTouchBegan;
		private bool[] touchDidMove;
        /// <summary>
        /// Finger ids of 10 or more are skipped, since the arrays have this length.
        /// </summary>
        private const int MAX_TOUCH = 10;
		private static float tapTimeThreshold = 0.2f;
		private System.Action<Vector2> onTap;

        public void Setup(System.Action<Vector2> onTap)
        {
            this.onTap = onTap;
        }

        // Use this for initialization
        void Start ()
        {
			timeTouchBegan = new float[MAX_TOUCH];
			touchDidMove = new bool[MAX_TOUCH];
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.touchSupported)
            {
                int count = Input.touchCount;
                for (int i = 0; i < count; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    int fingerIndex = touch.fingerId;

					if (fingerIndex >= MAX_TOUCH)
						continue;

					if (touch.phase == TouchPhase.Began)
					{
						timeTouchBegan[fingerIndex] = Time.time;
						touchDidMove[fingerIndex] = false;
					}

                    // if the finger moved, cancel
                    if (touch.phase == TouchPhase.Moved)
                    {
						touchDidMove[fingerIndex] = true;
                    }

					// check if it's a Tap (fast touch)
					if (touch.phase == TouchPhase.Ended)  
					{
						// Example: a touch that began at 1.00 and ended at 1.15 gives 0.15, a tap;
						// one that ended at 1.25 gives 0.25, not a tap. Time.time is scaled game
						// time.
						if (Time.time - timeTouchBegan[fingerIndex] <= tapTimeThreshold && !touchDidMove[fingerIndex])
						{
							OnTapEvent(touch.position);
						}
					}
                }
            }
            else  // mouse support instead of touches (desktop mode OR Unity remote)
            {
                int fingerIndex = 0;
                if (Input.GetMouseButtonDown(fingerIndex))
                {
					timeTouchBegan[fingerIndex] = Time.time;
					touchDidMove[fingerIndex] = false;
					// Returning here means a press and release in the same frame is not reported
					// as a tap.
					return;
                }

                if (Input.GetMouseButtonUp(fingerIndex))
                {
					if (Time.time - timeTouchBegan[fingerIndex] <= tapTimeThreshold && !touchDidMove[fingerIndex])
					{
						OnTapEvent(Input.mousePosition);
					}
                }
            }
        }

        void OnTapEvent(Vector2 position)
        {
            if (onTap != null)
                onTap(position);
        }
    }
}
