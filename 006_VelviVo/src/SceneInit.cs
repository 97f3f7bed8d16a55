/*
 * On Awake, instantiates Prefab unless instancing is unsupported, no prefab is set, or quality is
 * Low. It keeps the prefab's name on the clone and hands the CullingGroupMgr singleton to the
 * scene's InstanceObjMgr.
 */
#region Directives

using UnityEngine;
using Dravinix;

#endregion

public class SceneInit : MonoBehaviour
{
    #region Fields and Properties

    public GameObject Prefab;

    #endregion

    #region Methods

    private void LoadScenePrefab()
    {
        if (!SystemInfo.supportsInstancing) return;
        if (Prefab == null) return;
        if (QualityController.QualityLevel == QualityLevel.Low) return;
        var go = Instantiate(Prefab);
        go.name = Prefab.name;
        // Expects an InstanceObjMgr to already be present in the scene.
        FindObjectOfType<InstanceObjMgr>().CullingGroupMgr = MonoSingleton<CullingGroupMgr>.InstAC;
    }

#endregion

    private void Awake()
    {
        LoadScenePrefab();
    }
}
