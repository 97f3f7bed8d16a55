/*
 * Renders a planar reflection of the scene into a small render texture each frame and binds it to
 * the water material's _ReflectionTex. Init picks the camera to mirror, reads the material from
 * WaterControl and builds a hidden reflection camera, and it runs again whenever the watch camera
 * switches. LateUpdate then mirrors the main camera's view across the water plane, clips
 * everything below that plane, and renders once by hand. OnDisable frees the camera and texture,
 * and OnEnable rebuilds them if Init has already succeeded.
 */
using UnityEngine;
using Dravinix;

[RequireComponent(typeof(WaterControl))]
public class WaterReflection : MonoBehaviour
{

	/// <summary>
	/// The value -1 sets every bit, so by default all layers are reflected.
	/// </summary>
	public LayerMask m_ReflectLayers = -1;
	public Color clearColor = Color.grey;
    private Camera currentCamera;

    private int m_TextureSize = 256;
	public float clipPlaneOffset = 0.07f;
    private const string shaderProperty = "_ReflectionTex";
    /// <summary>
    /// The property id is resolved once and shared, so each frame's SetTexture call avoids a string
    /// lookup.
    /// </summary>
    private static int shaderPropertyID = Shader.PropertyToID(shaderProperty);
    private Transform myTransform;

    public WaterControl water;
    private Material mat;

    private Camera m_ReflectionCamera;
    void Awake()
    {
        Messenger.AddListener("MSG_SwitchWatchCamera", CurrentCameraChanged);
        myTransform = transform;
    }
    // Use this for initialization    
    void Start()
    {        
        Init();
    }

	void Init()
	{
        if (CameraManager.Exist())
        {
            currentCamera = CameraManager.Inst.CurrentCamera;
        }
        else
        {
            currentCamera = Camera.main;
        }
        // With no camera or no material, Init returns before any reflection camera exists, and
        // LateUpdate then does nothing until the next camera-switch message.
        if (currentCamera == null)
        {
            return;
        }

		if (mat == null)
		{
			if (water == null)
			{
				water = GetComponent<WaterControl>();
			}
			if (water != null)
			{
				mat = water.mat;
			}
		}
		if (mat == null)
		{
			return;
		}

        // The method name clashes with the field name, so the argument shadows the field.
        CreateReflectionCameraFor(currentCamera);    
	}

    void LateUpdate()
    {
        // Running in LateUpdate lets the mirror use the camera pose after this frame's movement.
        if (currentCamera == null || mat == null)
        {
            return;
        }
        RenderReflectionFor(myTransform, currentCamera,m_ReflectionCamera);
    }

    void CreateReflectionCameraFor(Camera currentCamera)
    {
        if (m_ReflectionCamera == null)
        {
            var go = new GameObject(
                "Refl Camera id" + GetInstanceID() + " for " + currentCamera.GetInstanceID(), typeof(Camera));
            m_ReflectionCamera = go.GetComponent<Camera>();
            // The camera is kept disabled so it renders only through the explicit Render call in
            // RenderReflectionFor, never on its own.
            m_ReflectionCamera.enabled = false;
            go.hideFlags = HideFlags.DontSave;
        }

        // Both camera and texture are reused when Init runs again after a camera switch, so only
        // the clear and culling settings are refreshed.
        if (m_ReflectionCamera.targetTexture == null)
        {
            m_ReflectionCamera.targetTexture = CreateTextureFor();
        }

        m_ReflectionCamera.backgroundColor = clearColor;
        m_ReflectionCamera.clearFlags = CameraClearFlags.SolidColor;

        m_ReflectionCamera.cullingMask = (int)m_ReflectLayers;
    }

    RenderTexture CreateTextureFor()
    {
        var rt = new RenderTexture(m_TextureSize, m_TextureSize, 8, RenderTextureFormat.RGB565)
        {
            name = "__MirrorReflection" + GetInstanceID(),
            useMipMap = false,
            autoGenerateMips = false
        };

        rt.wrapMode = TextureWrapMode.Clamp;
        rt.isPowerOfTwo = true;
        rt.hideFlags = HideFlags.DontSave;
        rt.Create();
        return rt;
    }

    void RenderReflectionFor(Transform reflectiveSurface, Camera curCamera,Camera reflectCamera)
    {
        if (reflectiveSurface == null||curCamera == null|| reflectCamera == null)
        {
            return;
        }

        mat.SetTexture(shaderPropertyID, reflectCamera.targetTexture);

        // Mirroring flips triangle winding, so culling is inverted around the render and restored
        // afterwards.
        GL.invertCulling = true;
        Vector3 pos = reflectiveSurface.position;
        Vector3 normal = reflectiveSurface.up;
        // For a surface at y = 2 with its up vector pointing straight up, d is -2.07, so the
        // mirror plane lies at y = 2.07.
        float d = -Vector3.Dot(normal, pos) - clipPlaneOffset;
        var reflectionPlane = new Vector4(normal.x, normal.y, normal.z, d);

        var reflection = CalculateReflectionMatrix(reflectionPlane);
        // Points are reflected across the plane first and then viewed by the main camera's view
        // transform.
        reflectCamera.worldToCameraMatrix = curCamera.worldToCameraMatrix * reflection;

        // The oblique projection turns the water plane into the near clip plane, so geometry below
        // the water does not show up in the reflection.
        Vector4 clipPlane = CameraSpacePlane(reflectCamera, pos, normal, 1.0f);
        reflectCamera.projectionMatrix = curCamera.CalculateObliqueMatrix(clipPlane);

        // A camera at y = 10 mirrored across the plane at y = 2.07 ends up at y = -5.86.
        reflectCamera.transform.position = reflection.MultiplyPoint(curCamera.transform.position);
		Vector3 euler = curCamera.transform.eulerAngles;
		reflectCamera.transform.eulerAngles = new Vector3(-euler.x, euler.y, euler.z);

        reflectCamera.Render();
        
        GL.invertCulling = false;
    }


    /// <summary>
    /// Unlike a plain sign test, this returns 0 for an input of exactly 0.
    /// </summary>
    static float sgn(float a)
    {
        if (a > 0.0f) return 1.0f;
        if (a < 0.0f) return -1.0f;
        return 0.0f;
    }


    Vector4 CameraSpacePlane(Camera cam, Vector3 pos, Vector3 normal, float sideSign)
    {
        // The point is pushed along the normal by the same offset used for the mirror plane,
        // keeping the clip plane level with the mirror plane.
        Vector3 offsetPos = pos + normal * clipPlaneOffset;
        Matrix4x4 m = cam.worldToCameraMatrix;
        Vector3 cpos = m.MultiplyPoint(offsetPos);
        Vector3 cnormal = m.MultiplyVector(normal).normalized * sideSign;

        // The result is the plane's normal and distance in camera space; a sideSign of -1 would
        // flip which side is kept.
        return new Vector4(cnormal.x, cnormal.y, cnormal.z, -Vector3.Dot(cpos, cnormal));
    }


    static Matrix4x4 CalculateObliqueMatrix(Matrix4x4 projection, Vector4 clipPlane)
    {
        // The sign of the plane's x and y picks the far clip-space corner on the plane's side, and
        // the inverse projection maps that corner back into camera space.
        Vector4 q = projection.inverse * new Vector4(
            sgn(clipPlane.x),
            sgn(clipPlane.y),
            1.0f,
            1.0f
        );
        // Scaling by 2 over the plane's dot with that corner fits the far plane around the view,
        // and the assignments below then rebuild row 2 of the column-major matrix (indices 2, 6,
        // 10, 14) from row 3 (3, 7, 11, 15).
        Vector4 c = clipPlane * (2.0F / (Vector4.Dot(clipPlane, q)));
        // third row = clip plane - fourth row
        projection[2] = c.x - projection[3];
        projection[6] = c.y - projection[7];
        projection[10] = c.z - projection[11];
        projection[14] = c.w - projection[15];

        return projection;
    }

    static Matrix4x4 CalculateReflectionMatrix(Vector4 plane)
    {
        Matrix4x4 reflectionMat = Matrix4x4.zero;

        reflectionMat.m00 = (1F - 2F * plane[0] * plane[0]);
        reflectionMat.m01 = (-2F * plane[0] * plane[1]);
        reflectionMat.m02 = (-2F * plane[0] * plane[2]);
        reflectionMat.m03 = (-2F * plane[3] * plane[0]);

        reflectionMat.m10 = (-2F * plane[1] * plane[0]);
        reflectionMat.m11 = (1F - 2F * plane[1] * plane[1]);
        reflectionMat.m12 = (-2F * plane[1] * plane[2]);
        reflectionMat.m13 = (-2F * plane[3] * plane[1]);

        reflectionMat.m20 = (-2F * plane[2] * plane[0]);
        reflectionMat.m21 = (-2F * plane[2] * plane[1]);
        reflectionMat.m22 = (1F - 2F * plane[2] * plane[2]);
        reflectionMat.m23 = (-2F * plane[3] * plane[2]);

        reflectionMat.m30 = 0F;
        reflectionMat.m31 = 0F;
        reflectionMat.m32 = 0F;
        reflectionMat.m33 = 1F;

        return reflectionMat;
    }

    void OnDisable()
    {
        if (m_ReflectionCamera)
        {
            // The texture is destroyed and the material's slot is cleared, so the material keeps
            // no reference to a freed texture, and OnEnable builds a new one.
            Destroy(m_ReflectionCamera.targetTexture);
            m_ReflectionCamera.targetTexture = null;
            mat.SetTexture(shaderPropertyID, null);
            Destroy(m_ReflectionCamera.gameObject);
            m_ReflectionCamera = null;
        }
    }

    void OnEnable()
    {
        // On the first enable, Start has not run yet, so both fields are still null and Init does
        // the setup later.
        if (currentCamera != null && mat != null)
        {
            CreateReflectionCameraFor(currentCamera);
        }
    }

    void OnDestroy()
    {          
        // This removes the listener added in Awake, so a destroyed instance gets no more
        // camera-switch messages.
        Messenger.RemoveListener("MSG_SwitchWatchCamera", CurrentCameraChanged);
    }

    private void CurrentCameraChanged()
    {        
        Init();  
    }
}
