/*
 * Each frame turns the object toward the camera about its vertical axis only, using the airbase
 * main camera found at Start, or else CameraManager's current camera.
 */
using UnityEngine;
using Dravinix;

public class BillboardTree : MonoBehaviour {
    Camera cam;
	// Use this for initialization
	void Start () {
        cam = MonoSingleton<AirbaseEnv>.Exist() ? MonoSingleton<AirbaseEnv>.Inst.MainCamera : null;
	}
	
	// Update is called once per frame
	void Update () {
        Camera cam_x = cam != null ? cam : MonoSingleton<CameraManager>.Inst.CurrentCamera;
        if (cam_x)
        {
            Vector3 cam_p = cam_x.transform.position;
            Vector3 offset = cam_p - transform.position; offset.x = offset.z = 0f;
            transform.LookAt(cam_p - offset);
        }
	}
}
