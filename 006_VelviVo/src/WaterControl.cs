/*
 * Configures the water material once in Awake. It takes the renderer's shared material, writes
 * reciprocal ocean dimensions, sets three on/off shader keyword pairs from the flags and a device
 * check, and sends the specular light's forward direction. Because it edits the shared material,
 * every renderer using that material is affected. Nothing is reapplied later, so changing fields
 * or moving the light after Awake has no effect.
 */
using UnityEngine;

public class WaterControl : MonoBehaviour
{
    #region Fields and Properties

    /// <summary>
    /// Passed to the shader as reciprocals, so these must be non-zero.
    /// </summary>
    public int width = 81920;
    public int height = 81920;
    public bool hasShoreLine = true; //是否有岸边象海浪
    public bool hasReflection = true; //是否渲染反射
    public Transform specularLight; //光点/光照方向
    public Renderer renderer;
    [HideInInspector] public Material mat;

    int mat_OceanWidth = Shader.PropertyToID("_OceanWidth");
    int mat_OceanHeight = Shader.PropertyToID("_OceanHeight");
    int mat_WorldLightDir = Shader.PropertyToID("_WorldLightDir");
    private string deviceName;
    private bool highPerformance = true;

    #endregion

    #region Methods

    void Awake()
    {
        deviceName = SystemInfo.deviceName;

        // Only this exact device name disables the texture-dependent path.
        if (deviceName == "iPad 3")
        {
            highPerformance = false;
        }

        Init();
    }

    void Init()
    {
        if (renderer != null)
        {
            // The renderer's material replaces any mat already stored. Without a renderer, the
            // serialized mat is used if one exists.
            mat = renderer.sharedMaterial;
        }

        if (mat != null)
        {
            // For example, 1 / 81920 is about 0.0000122, sent as _OceanWidth.
            mat.SetFloat(mat_OceanWidth, 1f / width);
            mat.SetFloat(mat_OceanHeight, 1f / height);

            //通过shader关键字来开启是否有岸边象海浪
            if (hasShoreLine)
            {
                // Each pair keeps exactly one keyword enabled, so a single shader variant is
                // selected per feature.
                mat.EnableKeyword("SHORELINE_ON");
                mat.DisableKeyword("SHORELINE_OFF");
            }
            else
            {
                mat.DisableKeyword("SHORELINE_ON");
                mat.EnableKeyword("SHORELINE_OFF");
            }

            //通过shader关键字来开启是否渲染反射
            if (hasReflection)
            {
                mat.EnableKeyword("REFLECTION_ON");
                mat.DisableKeyword("REFLECTION_OFF");
            }
            else
            {
                mat.DisableKeyword("REFLECTION_ON");
                mat.EnableKeyword("REFLECTION_OFF");
            }

            if (highPerformance)
            {
                mat.EnableKeyword("TEXTUREDEPENDENT_ON");
                mat.DisableKeyword("TEXTUREDEPENDENT_OFF");
            }
            else
            {
                mat.DisableKeyword("TEXTUREDEPENDENT_ON");
                mat.EnableKeyword("TEXTUREDEPENDENT_OFF");
            }
        }

        if (mat != null && specularLight != null)
        {
            // The light's forward vector is sampled once and becomes _WorldLightDir.
            mat.SetVector(mat_WorldLightDir, specularLight.forward);
        }
    }

    #endregion
}
