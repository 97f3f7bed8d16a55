/*
 * Scrolls a renderer's texture every frame by adding speed times frame time to a stored offset and
 * writing that offset to the named texture property. Awake caches the renderer and disables the
 * component when no shared material exists.
 */
using UnityEngine;

public class UVAnimation : MonoBehaviour
{
    /// <summary>
    /// X轴方向的移动速度
    /// </summary>
    [Tooltip("X轴方向的移动速度")]
    public float xSpeed = 0.1f; // X轴移动速度
    /// <summary>
    ///  Y轴方向的移动速度
    /// </summary>
    [Tooltip("Y轴方向的移动速度")]
    public float ySpeed;
    /// <summary>
    /// 使用的材质纹理属性名称，通常为“_MainTex”
    /// </summary>
    [Tooltip("使用的材质纹理属性名称，通常为\"_MainTex\"")]
    public string textureName = "_MainTex";
    /// <summary>
    /// 使用的Renderer组件
    /// </summary>
    private Renderer _renderer;
    /// <summary>
    /// 当前UV坐标的偏移量
    /// </summary>
    private Vector2 _offset;

    void Awake()
    {
        // 获取物体上的Renderer组件
        _renderer = GetComponent<Renderer>();
        if (_renderer.sharedMaterial == null)
        {
            Debug.LogError("物体没有指定材质！", this);
            // 未指定材质，禁用组件
            enabled = false;
        }
    }

    void Update()
    {
        // Writing to sharedMaterial changes the material asset itself, so every renderer using
        // that material scrolls together.
        if (_renderer.sharedMaterial != null)
        {
            // 根据时间和速度，更新偏移量
            _offset.x += xSpeed * Time.deltaTime;
            _offset.y += ySpeed * Time.deltaTime;

            // 将偏移量限制在0到1的范围内
            _offset.x %= 1f;
            // C# % keeps the sign, so with a negative speed the offset stays in (-1, 0]. For
            // example, -0.9 plus -0.5 gives -1.4, which becomes -0.4.
            _offset.y %= 1f;

            // 设置材质的纹理偏移量
            _renderer.sharedMaterial.SetTextureOffset(textureName, _offset);
        }
    }
}
