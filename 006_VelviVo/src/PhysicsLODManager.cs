using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// [优化点] 简易物理 LOD 管理
/// 挂在你的 Prefab_Trees_Bugs 根节点上
/// 它会自动管理所有碰撞体的开关
/// </summary>
public class PhysicsLODManager : MonoBehaviour
{
    /// <summary>
    /// Turns child objects on within activeDistance of the player on the XZ plane, and off beyond
    /// it.
    /// </summary>
    [Header("设置")]
    public string playerLayerName = "FightUnit";

    public float activeDistance = 100f;

    public float updateInterval = 0.5f;

    // [优化点] 内部缓存
    private List<Transform> colliders = new List<Transform>(); // 存储所有子物体(碰撞体)
    /// <summary>
    /// Children are only gathered in Start, so children added later are never managed.
    /// </summary>
    private Transform player;

    // [优化点] 分帧计算参数
    private int checkPerFrame = 50; // 每帧只检查多少个碰撞体 (你可以调大，比如100)

    void Start()
    {
        colliders.Clear();
        foreach (Transform child in transform)
        {
            if (child != null)
            {
                colliders.Add(child);
                // [优化点] 初始先全关掉，等待 Update 第一次检测开启静态物体
                // 避免一开始的一瞬间显示问题
                child.gameObject.SetActive(false); 
            }
        }

        // [优化点] 查找玩家
        FindPlayer();

        // [优化点] 启动协程 (代替 void Update)
        StartCoroutine(UpdateTick());
    }
    
    /// <summary>
    /// [优化点] 依次按 Tag、Layer、主相机寻找主控
    /// </summary>
    void FindPlayer()
    {
        // 1. 优先找 Tag="Player"
        GameObject go = GameObject.FindGameObjectWithTag("Player");
        if (go != null)
        {
            player = go.transform;
            return;
        }

        // 2. 其次找 Layer="FightUnit" (这个循环是最贵的一块)
        int layerIdx = LayerMask.NameToLayer(playerLayerName);
        // NameToLayer returns -1 for an unknown layer name, which skips the whole-scene search.
        if (layerIdx != -1)
        {
            GameObject[] allObjects = FindObjectsOfType<GameObject>(); // 潜在卡顿点
            foreach (var obj in allObjects)
            {
                if (obj != null && obj.layer == layerIdx)
                {
                    player = obj.transform;
                    return;
                }
            }
        }

        // 3. 找相机
        if (Camera.main != null)
        {
            player = Camera.main.transform;
        }
    }

    /// <summary>
    /// [优化点] 核心协程
    /// 平时处于 WaitForSeconds 状态，不占用 Update 的开销
    /// </summary>
    IEnumerator UpdateTick()
    {
        // [优化点] 缓存距离平方，避免开方
        float disSq = activeDistance * activeDistance;

        // Runs for the component's lifetime. The distance squared is computed once, so later
        // changes to activeDistance have no effect.
        while (true)
        {
            // 1. 如果没找到玩家，重新找
            if (player == null)
            {
                FindPlayer();
                // Retries the search once a second until a player, a FightUnit object or a main
                // camera turns up.
                yield return new WaitForSeconds(1f); // 没找到就歇会，1秒后重试
                continue;
            }

            // [优化点] 缓存玩家位置
            Vector3 playerPos = player.position;

            // 2. 批量循环与分帧控制
            for (int i = 0; i < colliders.Count; i++)
            {
                Transform t = colliders[i];
                if (t == null) continue;

                // [优化点] 极速距离计算 (XZ平面)
                // 使用 x*x + z*z 而不是 Vector3.Distance (省去开方运算)
                float dx = t.position.x - playerPos.x;
                float dz = t.position.z - playerPos.z;
                // Height is ignored, so an object directly above or below within range still
                // counts as near.
                bool shouldBeActive = (dx * dx + dz * dz) < disSq;

                // [优化点] 状态判断 (对比当前状态，避免无效操作)
                // 使用 activeSelf 而不是 enabled 判断 GameObject 状态更准确
                if (t.gameObject.activeSelf != shouldBeActive)
                {
                    t.gameObject.SetActive(shouldBeActive);
                }

                // [优化点] 分帧控制
                // 每检查 'checkPerFrame' 个物体，就让出一帧给 Unity 做其他事
                if (i > 0 && i % checkPerFrame == 0)
                {
                    // Yields after items 50, 100 and so on. Example: with 120 children, one pass
                    // spans three frames before the interval wait.
                    yield return null;
                    
                    // [优化点] 更新玩家位置 (防止玩家走太快协程没更新)
                    if(player != null) playerPos = player.position;
                }
            }
            
            // [优化点] 协程等待
            // 执行一次后，挂起 updateInterval 秒
            yield return new WaitForSeconds(updateInterval);
        }
    }
}
