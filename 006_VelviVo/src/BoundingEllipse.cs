/*
 * Fits an ellipse in the XZ plane around a point set and draws it at the centroid's height. The
 * fit runs in three steps. The centre is the average of the points. The axis angle comes from
 * their second moments. The two half-lengths are the largest offsets along the rotated axes,
 * scaled by safetyMargin. This component's LineRenderer draws the outline and two assigned
 * renderers draw the axes. Update refits every frame, but after the first draw it only redraws
 * once the centre has moved at least minCenterDisOffset from where it was last drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

/// <summary>
/// Guarantees the LineRenderer that InitializeComponents uses for the closed ellipse outline.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class BoundingEllipse : MonoBehaviour
{
    [Header("轴线配置")]
    public LineRenderer majorAxisRenderer;     // 长轴渲染组件
    public LineRenderer minorAxisRenderer;     // 短轴渲染组件

    // 输入数据配置
    [Header("输入配置")]
    public List<Vector3> points = new List<Vector3>(); // 三维点集
    /// <summary>
    /// Multiplies both half-lengths; the default 1.05 makes the ellipse 5% larger than the farthest
    /// points.
    /// </summary>
    [Range(1, 1.2f)]
    public float safetyMargin = 1.05f;                        // 5%安全边界
    /// <summary>
    /// Number of outline vertices. The renderer loops, so the last vertex joins back to the first.
    /// </summary>
    [Range(20, 1000)]
    public int ellipseSegments = 50;

    // 外观属性
    public Color axisColor = new Color(0, 0.5647059f, 0.49411765f, 1);                      // 坐标轴颜色
    public Color ellipseColor = new Color(0.16862746f, 0.7647059f, 0.49411765f, 1);                    // 椭圆颜色
    public float axisWidth = 0.15f;                         // 坐标轴线宽

    // 椭圆参数（改为公开便于调试）
    private LineRenderer ellipseRenderer;
    [UnityEngine.Serialization.FormerlySerializedAs("lasterCenter")]
    public Vector3 lastCenter;
    public Vector3 center;
    [ShowInInspector]
    private float lastAngleRadians;
    [ShowInInspector]
    private float angleRadians;
    [ShowInInspector] 
    private Vector2 axleLen;
    [ShowInInspector] 
    private Vector2 lastAxleLen;

    /// <summary>
    /// 中心变化多少才重绘，减少一定频率的顶点数量调用
    /// </summary>
    public float minCenterDisOffset = 0.1f;

    /// <summary>
    /// Stays false until the first full draw, so the distance check cannot skip the initial
    /// drawing.
    /// </summary>
    private bool showed;
    /// <summary>
    /// Shader property ID looked up once for the _Color used on all three materials.
    /// </summary>
    private static readonly int ColorPID = Shader.PropertyToID("_Color");

    private void Start()
    {
        // Sets up the renderers before the first fit, so GenerateEllipse can find ellipseRenderer.
        InitializeComponents();
        GenerateEllipse();
    }

    void Update()
    {
        GenerateEllipse();
    }

    private void InitializeComponents()
    {
        ellipseRenderer = GetComponent<LineRenderer>();
        ellipseRenderer.startWidth = ellipseRenderer.endWidth = axisWidth;
        ellipseRenderer.startColor = ellipseRenderer.endColor = ellipseColor;
        ellipseRenderer.loop = true;
        // Reading .material gives this renderer its own material instance, so the colour change
        // does not touch the shared asset.
        ellipseRenderer.material.SetColor(ColorPID, ellipseColor);
        majorAxisRenderer.startColor = majorAxisRenderer.endColor = axisColor;
        majorAxisRenderer.startWidth = majorAxisRenderer.endWidth = axisWidth;
        majorAxisRenderer.material.SetColor(ColorPID, axisColor);
        minorAxisRenderer.startColor = minorAxisRenderer.endColor = axisColor;
        minorAxisRenderer.startWidth = minorAxisRenderer.endWidth = axisWidth;
        minorAxisRenderer.material.SetColor(ColorPID, axisColor);
    }
    
    /// <summary>
    /// 椭圆参数计算
    /// </summary>
    public void GenerateEllipse()
    {
        // 检查点集是否为空
        if (points.Count == 0)
        {
             // An empty list would divide by zero in CalculateCentroid, so nothing is computed and
             // any earlier drawing stays.
             return;
        }
        
        // 计算中心
        CalculateCentroid(points);
        
        // 计算角度
        CalculatePrincipalAxisAngle();
       
        // 计算长宽轴长度
        CalculateRadii();
        
        // Only centre movement triggers a redraw; a change in shape or angle alone does not.
        // Example: with a threshold of 0.1 and a 0.05 move, the frame is skipped. lastCenter stays
        // fixed, so small moves add up until the centre is 0.1 from the last drawn one.
        if (showed && Vector3.Distance(lastCenter, center) < minCenterDisOffset)
        {
            return;
        }
        
        var vertices = GenerateEllipseVertices();
        // GenerateEllipse is public and may run before Start assigns the renderer. In that case it
        // returns before showed is set.
        if (ellipseRenderer == null)
        {
            return;
        }

        ellipseRenderer.positionCount = vertices.Length;
        ellipseRenderer.SetPositions(vertices);
        ellipseRenderer.startWidth = ellipseRenderer.endWidth = axisWidth;
        // 绘制轴线
        DrawAxes();
        
        showed = true;
        lastCenter = center;
        lastAxleLen = axleLen;
        lastAngleRadians = angleRadians;
    }

    /// <summary>
    /// Each axis runs from center minus the half-length to center plus it along its direction.
    /// Example: angle 0 and axleLen (4, 2) give a major axis from x −4 to +4 and a minor axis from
    /// z −2 to +2 around the centre.
    /// </summary>
    private void DrawAxes()
    {
        var cosTheta = Mathf.Cos(angleRadians);
        var sinTheta = Mathf.Sin(angleRadians);
        // 长轴两个端点
        var axisA = center + new Vector3(axleLen.x * cosTheta, 0, axleLen.x * sinTheta);
        // Mirrors the endpoint through the centre to get the opposite end.
        var axisAA = center - (axisA - center);

        // 短轴两个端点
        var axisB = center + new Vector3(axleLen.y * Mathf.Cos(angleRadians + Mathf.PI / 2), 0,
            axleLen.y * Mathf.Sin(angleRadians + Mathf.PI / 2));
        var axisBB = center - (axisB - center);
        // 设置长轴线段
        majorAxisRenderer.positionCount = 2;
        majorAxisRenderer.SetPositions(new[] { axisAA, axisA });
        majorAxisRenderer.startWidth = majorAxisRenderer.endWidth = axisWidth;
        // 设置短轴线段
        minorAxisRenderer.positionCount = 2;
        minorAxisRenderer.SetPositions(new[] { axisBB, axisB });
        minorAxisRenderer.startWidth = minorAxisRenderer.endWidth = axisWidth;
    }

    private void CalculateCentroid(List<Vector3> pts)
    {
        Vector3 sum = Vector3.zero;
        foreach (var p in pts) sum += p;
        // Includes y, so the drawing sits at the points' average height. The list must not be
        // empty.
        center = sum / pts.Count;
    }

    private void CalculatePrincipalAxisAngle()
    {
        // 使用矩估计计算主轴角度
        float Mxx = 0, Mxz = 0, Mzz = 0;
        foreach (var p in points)
        {
            Vector3 d = p - center;
            Mxx += d.x * d.x;
            Mxz += d.x * d.z;
            Mzz += d.z * d.z;
        }
        // Angle of the principal axis of the XZ covariance. Example: points on the line x = z give
        // equal Mxx, Mzz and Mxz, so atan2(2M, 0) = π/2 and the angle is π/4 (45°).
        angleRadians = 0.5f * Mathf.Atan2(2 * Mxz, Mxx - Mzz);
    }

    /// <summary>
    /// Rotates each offset by −angleRadians so the principal axis lines up with x. Each half-length
    /// becomes the largest absolute coordinate on its axis. Any y offset is ignored.
    /// </summary>
    private void CalculateRadii()
    {
        axleLen.x = 0;
        axleLen.y = 0;

        foreach (var p in points)
        {
            Vector3 diff = p - center;
            // 旋转坐标系（到椭圆主轴坐标系）
            Vector2 rotated = new Vector2(
                diff.x * Mathf.Cos(-angleRadians) - diff.z * Mathf.Sin(-angleRadians),
                diff.x * Mathf.Sin(-angleRadians) + diff.z * Mathf.Cos(-angleRadians)
            );

            // 更新长轴和短轴
            axleLen.x = Mathf.Max(axleLen.x, Mathf.Abs(rotated.x));
            axleLen.y = Mathf.Max(axleLen.y, Mathf.Abs(rotated.y));
        }
        // 应用安全边界
        axleLen.x *= safetyMargin;
        axleLen.y *= safetyMargin;
    }

    /// <summary>
    /// Reallocated on every redraw, then handed to SetPositions.
    /// </summary>
    private Vector3[] vertices;
    
    private Vector3[] GenerateEllipseVertices()
    {
       vertices = new Vector3[ellipseSegments];

        for (int i = 0; i < ellipseSegments; i++)
        {
            // Even steps of 2π/ellipseSegments; 50 segments give 7.2° per vertex.
            float angle = i * 2 * Mathf.PI / ellipseSegments;
            Vector2 localPos = new Vector2(
                axleLen.x * Mathf.Cos(angle),
                axleLen.y * Mathf.Sin(angle)
            );

            // 坐标变换
            Vector3 worldPos = new Vector3(
                localPos.x * Mathf.Cos(angleRadians) - localPos.y * Mathf.Sin(angleRadians),
                0,
                localPos.x * Mathf.Sin(angleRadians) + localPos.y * Mathf.Cos(angleRadians)
            ) + center;

            vertices[i] = worldPos;
        }
        return vertices;
    }
}
