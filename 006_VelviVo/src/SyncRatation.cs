/*
 * Copies master's world rotation onto client every frame while both are assigned.
 */
using UnityEngine;

public class SyncRatation : MonoBehaviour
{

    public Transform master;
    public Transform client;

    void Update()
    {
        if (client != null && master != null)
        {
            client.rotation = master.rotation;
        }
    }
}
