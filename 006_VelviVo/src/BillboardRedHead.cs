/*
 * Copies the current camera's rotation just before the object renders, so it faces the viewer.
 */
using UnityEngine;
using Dravinix;

public class BillboardRedHead : MonoBehaviour
{

    void OnWillRenderObject()
    {
        if (CameraManager.Inst.CurrentCamera != null)
            transform.rotation = CameraManager.Inst.CurrentCamera.transform.rotation;
    }
}
