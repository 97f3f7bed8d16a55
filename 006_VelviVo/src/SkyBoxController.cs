/*
 * Singleton that moves the skybox with the camera every frame. It copies the camera's position but
 * replaces the height with a per-scene offset read from app config in Start. That height is
 * lowered further when the camera climbs above 1500. A second skybox child is then placed at the
 * mirrored height.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;

public class SkyBoxController : MonoSingleton<SkyBoxController>
{
    private Vector3 position = new Vector3();

    public Transform skybox2;
    private float offset;

    protected override void Construct()
    {
        if (skybox2 == null)
        {
            // Falls back to a child named "Skybox2" when the field is not assigned.
            skybox2 = transform.Find("Skybox2");
        }
    }

    void Start()
    {
        RefreshSkyOffsetValue();

        //调整到正确的位置
        Refresh();
    }

    void Update()
    {
        Refresh();
    }

    void RefreshSkyOffsetValue()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        // The offset is read only in Start, so it follows the scene that was active at that
        // moment.
        offset = CfgDataCollection.GetAppCfgData().GetSkyOffset(sceneName);
    }

    public void Refresh()
    {
        Camera cam = null;
        // The camera manager's current camera is preferred, and Camera.main is the fallback.
        if (CameraManager.Exist() && CameraManager.Inst.CurrentCamera)
        {
            cam = CameraManager.Inst.CurrentCamera;
        }
        else if (Camera.main != null)
        {
            cam = Camera.main.GetComponent<Camera>();
        }

        if (cam == null) { return; }

        //y越大 摄像机视野范围越大，天空在他看到范围的时候要下移offset+(高度差*0.3)
        position = cam.transform.position;
        float y = cam.transform.position.y;

        if (y > 1500)
        {
            // For example, with offset -200 and the camera at height 2500, the result is -200 +
            // 1000 * 0.3 = 100.
            position.y = offset + (y - 1500) * 0.3f;
        }
        else
        {
            position.y = offset;
        }
        transform.position = position;

        float index = transform.position.y;

        if (skybox2 != null)
        {
            // Skybox2 keeps its own x and z and takes the negated height of this object.
            skybox2.position = new Vector3(skybox2.position.x, -index, skybox2.position.z);
        }
    }

    protected override void Release()
    {

    }
}
