/*
 * Spins the object about forward at speed degrees per second, only in play mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class RotateGameObject : MonoBehaviour
{
    public float speed = 10f;
    public Vector3 forward = new Vector3(0, 0, 1);
    void Update()
    {
        if (Application.isPlaying)
        {
            this.transform.Rotate(speed * Time.deltaTime * forward);
        }
    }
}
