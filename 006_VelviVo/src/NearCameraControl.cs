/*
 * Each LateUpdate copies the enabled state and field of view from farCamera and draws one depth
 * above it, so both cameras frame alike.
 */
using UnityEngine;

//主相机设置近景相机和自己一样
public class NearCameraControl : MonoBehaviour
{
    public Camera farCamera;

	// Use this for initialization
	void Start () {
		
	}
	

    private void LateUpdate()
    {
        GetComponent<Camera>().enabled = farCamera.enabled;
        GetComponent<Camera>().fieldOfView = farCamera.fieldOfView;
        GetComponent<Camera>().depth = farCamera.depth + 1;

    }
}
