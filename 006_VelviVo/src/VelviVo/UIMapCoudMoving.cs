/*
 * Moves the object at a constant speed along a direction fixed at startup, pointing from the start
 * point to where the object began. Once local x or y passes 2200 it jumps back to the start point
 * and repeats the drift.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class UIMapCoudMoving : MonoBehaviour
    {
        public float speed;
        public const int MAX_X = 2200, MAX_Y = 2200;
        private Transform trans;
        private Vector3 direction = Vector3.zero;

        public Transform initPosTrans;
        private Vector3 initPos;

        private void Awake()
        {
            trans = transform;
            if (initPosTrans != null)
            {
                initPos = initPosTrans.position;
            }
            // If initPosTrans is unset, initPos stays at the world origin, so the direction points
            // from the origin to the object.
            direction = (transform.position - initPos).normalized;
        }

        void Update()
        {
            Vector3 newPos = trans.localPosition;
            newPos += direction * speed * Time.deltaTime;
            trans.localPosition = newPos;

            // Only overshoot in the positive direction is checked, against the local position.
            if (newPos.x > MAX_X || newPos.y > MAX_Y)
            {
                trans.position = initPos;
            }
        }
    }
}
