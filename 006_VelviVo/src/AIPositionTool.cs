/*
 * Holds an inspector-set wheel transform and plane code; PlaneName upper-cases and then trims that
 * code.
 */
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AIPositionTool : MonoBehaviour
{
    [Header("轮子必填")]
    public Transform wheel;
    [Header("飞机代号必填")]
    public string planeName;

    private string PlaneName => planeName.ToUpper().Trim();
}
