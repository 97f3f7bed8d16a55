/*
 * Editor helper run from context menus. It instantiates a prefab under this object for every open
 * plane in the config, copying the pose of any matching scene object, and it can strip all
 * RudderAnimation components from the scene.
 */
using UnityEngine;
using Dravinix;

public class GetAllPlane : MonoBehaviour
{

    [ContextMenu("加载所有飞机")]
    void GetAllPlanes()
    {
        var list = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList();
        for (int i = 0; i < list.Count; i++)
        {
            // Planes whose config entry is not IsOpen are skipped without logging.
            if (!CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(list[i]).IsOpen) continue;
            Debug.Log(list[i]);
            var name = CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(list[i], "Error");
            var prefabname = CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(name, "Error");
            Debug.Log(prefabname);
            // The lookup runs before instantiation, so it finds an object already placed in the
            // scene and not the new copy; only active objects are found.
            var go = GameObject.Find(prefabname);
            var prefab = Loader.PlayerPlanePrefabLoader(prefabname);
            if (prefab != null)
            {
                var newgo = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                newgo.name = name;
                newgo.transform.parent = transform;
                newgo.GetComponentInChildren<PlaneMaterialLoader>().Load(name);
                if (go != null)
                {
                    newgo.transform.position = go.transform.position;
                    newgo.transform.rotation = go.transform.rotation;
                    newgo.transform.localScale = go.transform.localScale;
                }
            }
            else
            {
                Debug.LogError(list[i] + "&" + name + " 没有");
            }
        }
    }
    [ContextMenu("DestroyRudderAnimation")]
    void DestroyRudderAnimation()
    {
        var rudders = FindObjectsOfType<RudderAnimation>();
        for (int i = 0; i < rudders.Length; i++)
        {
            // DestroyImmediate removes each component at once, which also works outside play mode.
            DestroyImmediate(rudders[i]);
        }
    }

}
