/*
 * Publishes a terrain color texture and the terrain's world XZ rectangle as the global shader
 * properties _GlobalTerrainMap and _GlobalTerrainBounds. Because it runs in edit mode, the globals
 * are also set in the editor. Values are pushed only in OnEnable or when UpdateShaderData is
 * called directly; Update is empty, so inspector edits apply only after re-enabling or an explicit
 * call.
 */
using UnityEngine;

/// <summary>
/// 地形颜色提供者
/// 负责将地形贴图及其范围数据上传到 Shader 全局变量
/// </summary>
[ExecuteInEditMode] // 允许在编辑器模式下运行
public class TerrainColorProvider : MonoBehaviour
{
    [Header("地形颜色大图")]
    public Texture2D terrainColorMap;

    [Header("地形参数")]
    [Tooltip("地形左下角的世界坐标 (X, Z)")]
    public Vector2 terrainOrigin = Vector2.zero;
    
    [Tooltip("地形的总尺寸 (Width, Length)")]
    public Vector2 terrainSize = new Vector2(1000, 1000);

    private int _mapID;
    private int _boundsID;

    void OnEnable()
    {
        // 缓存 Shader ID，比字符串比较快
        _mapID = Shader.PropertyToID("_GlobalTerrainMap");
        _boundsID = Shader.PropertyToID("_GlobalTerrainBounds");
        
        UpdateShaderData();
    }

    void Update()
    {
    }

    /// <summary>
    /// 将数据推送到 Shader
    /// </summary>
    public void UpdateShaderData()
    {
        // With no texture set, the global map keeps whatever was bound before, while the bounds
        // are still updated.
        if (terrainColorMap != null)
            Shader.SetGlobalTexture(_mapID, terrainColorMap);

        // 打包数据：Origin X/Z 在 xy，Size X/Z 在 zw
        Vector4 bounds = new Vector4(terrainOrigin.x, terrainOrigin.y, terrainSize.x, terrainSize.y);
        Shader.SetGlobalVector(_boundsID, bounds);
    }

    // 绘制 Gizmo 辅助线，便于在编辑器中确认范围对不对
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // 画出地形边界框 (稍微高一点画，方便看)
        Vector3 center = new Vector3(terrainOrigin.x + terrainSize.x / 2, 100, terrainOrigin.y + terrainSize.y / 2);
        Vector3 size = new Vector3(terrainSize.x, 200, terrainSize.y);
        Gizmos.DrawWireCube(center, size);
    }
}
