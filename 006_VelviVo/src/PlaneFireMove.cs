/*
 * Moves a fire piece forward at a random speed while slowly turning it to point downward. Each
 * enable randomizes its speed and tilt, and disabling resets its local pose.
 */
using UnityEngine;

public class PlaneFireMove : MonoBehaviour
{
    Quaternion targetRot;
    private float speed = 100f;
    Transform myTransform;
    void Awake()
    {
        myTransform = transform;
    }

    void Update()
    {
        myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, targetRot, 10f * Time.deltaTime);
        myTransform.Translate(0, 0, speed * Time.deltaTime, Space.Self);
    }

    void OnEnable()
    {
        targetRot = Quaternion.LookRotation(Vector3.down);
        // Speed ranges from 100 up to 200 units per second.
        speed = Random.value * 100f + 100f;


        Vector3 rand = Random.insideUnitSphere * 60;

        myTransform.localRotation = Quaternion.Euler(rand);
    }

    void OnDisable()
    {
        myTransform.localPosition = Vector3.zero;
        myTransform.localRotation = Quaternion.identity;
    }
}
