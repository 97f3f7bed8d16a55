/*
 * Clears and restarts the object's particle system when it first starts.
 */
using UnityEngine;

public class ShurikenControl : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GetComponent<ParticleSystem>().Clear();
        GetComponent<ParticleSystem>().Play();
    }
}
