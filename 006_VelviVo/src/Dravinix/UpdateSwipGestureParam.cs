/*
 * Copies the static swipe settings into the assigned PresentSwipeRecognizer once, in Awake, then
 * calls its UpdateParam. Changing the statics later only affects instances that wake afterwards.
 * MinDistance 0.25 and MaxDistance 0.251 are measured in screen diagonals.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Dravinix {
    public class UpdateSwipGestureParam : MonoBehaviour {

        public static float MinDistance = 0.25f;
        public static float MaxDistance = 0.251f;
        public static float MinVelocity = 0f;
        public static int MaxSimultaneousGestures = 3;
        public static DistanceUnit DistanceUnit = DistanceUnit.ScreenDiagonal;

        public PresentSwipeRecognizer PresentSwipeRecognizer;
        
        void Awake()
        {
            UpdateParam();
        }

        void UpdateParam()
        {
            // Does nothing when no recognizer is assigned in the inspector.
            if (PresentSwipeRecognizer != null)
            {
                PresentSwipeRecognizer.MinDistance = MinDistance;
                PresentSwipeRecognizer.MaxDistance = MaxDistance;
                PresentSwipeRecognizer.MinVelocity = MinVelocity;
                PresentSwipeRecognizer.MaxSimultaneousGestures = MaxSimultaneousGestures;
                PresentSwipeRecognizer.DistanceUnit = DistanceUnit;
                PresentSwipeRecognizer.UpdateParam();
            }
        }
    }
}
