/*
 * Spins the object about local z in two alternating timed phases. A 6 s phase eases speed toward
 * 60 deg/s, then an 8 s phase eases it toward -2000 at a tenth of the rate. Updates pause while no
 * camera sees the object.
 */
using UnityEngine;

public class PropellerRotate : MonoBehaviour
{

    public float interval = 1f;

    private Transform myTransform;

    /// <summary>
    /// Degrees per second, and its sign sets direction.
    /// </summary>
    private float rotateSpeed = 60f;

    private float lowSpeedTime = 6f;

    private float highSpeedTime = 8f;

    private float rotateTime;

    private bool isLowSpeedRotate = true;

    void Awake()
    {
        myTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (isLowSpeedRotate)
        {
            if (rotateTime < lowSpeedTime)
                rotateTime += Time.deltaTime;
            else
            {
                rotateSpeed = -1;
                rotateTime = 0;
                isLowSpeedRotate = false;
            }

            rotateSpeed = Mathf.Lerp(rotateSpeed, 60f, Time.deltaTime);
        }
        else
        {
            if (rotateTime < highSpeedTime)
                rotateTime += Time.deltaTime;
            else
            {
                // Starts the next low phase at 2000, which then decays toward 60.
                rotateSpeed = 2000f;
                rotateTime = 0;
                isLowSpeedRotate = true;
            }

            // From about -1 at 60 fps, this reaches roughly -1100 after 8 s.
            rotateSpeed = Mathf.Lerp(rotateSpeed, -2000, Time.deltaTime * 0.1f);
        }

        myTransform.Rotate(Vector3.forward*Time.deltaTime*rotateSpeed);
    }

    void OnBecameVisible()
    {
        enabled = true;
    }

    void OnBecameInvisible()
    {
        // Stopping Update also freezes the phase timer until the object is visible again.
        enabled = false;
    }
}
