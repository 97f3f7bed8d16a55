/*
 * Context-menu tool that instantiates every GameObject under Resources/Prefabs/FighterPrefabs/,
 * collects the local positions of a fixed set of named children, and logs them all as one JSON
 * object keyed by instance name.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

public class GetAllPlanePosition : MonoBehaviour
{
    [ContextMenu("GetPosition")]
    void GetPosition()
    {
        // Outer key is the instance name; inner key is a label per child; value is the local
        // position formatted with four decimals.
        Dictionary<string, Dictionary<string, string>> fullDic = new Dictionary<string, Dictionary<string, string>>();
        Object[] tempPlane = Resources.LoadAll("Prefabs/FighterPrefabs/", typeof(GameObject));
        // Instances are parented under a new Temp object and stay in the scene after logging.
        GameObject temp = new GameObject("Temp");
        foreach (var tempP in tempPlane)
        {
            // Instantiate names clones with a "(Clone)" suffix, so keys carry it; two prefabs with
            // the same name would make fullDic.Add throw.
            GameObject plane = Instantiate(tempP) as GameObject;
            plane.transform.parent = temp.transform;
            Dictionary<string, string> planeDic = new Dictionary<string, string>();
            // Transform.Find with a plain name searches only direct children, so deeper points are
            // not recorded; missing points are left out of that prefab's entry.
            if (plane.transform.Find("DC") != null)
            {
                Vector3 pos = plane.transform.Find("DC").localPosition;
                // DC, CannonGun and CannonGun2 are stored under Chinese labels; every other point
                // uses its child's name as the key.
                planeDic.Add("弹仓", pos.ToString("F4"));
            }
            if (plane.transform.Find("CannonGun") != null)
            {
                Vector3 pos = plane.transform.Find("CannonGun").localPosition;
                planeDic.Add("机炮1", pos.ToString("F4"));
            }
            if (plane.transform.Find("CannonGun2") != null)
            {
                Vector3 pos = plane.transform.Find("CannonGun2").localPosition;
                planeDic.Add("机炮2", pos.ToString("F4"));
            }
            if (plane.transform.Find("EL") != null)
            {
                Vector3 pos = plane.transform.Find("EL").localPosition;
                planeDic.Add("EL", pos.ToString("F4"));
            }
            if (plane.transform.Find("ER") != null)
            {
                Vector3 pos = plane.transform.Find("ER").localPosition;
                planeDic.Add("ER", pos.ToString("F4"));
            }
            if (plane.transform.Find("ERS") != null)
            {
                Vector3 pos = plane.transform.Find("ERS").localPosition;
                planeDic.Add("ERS", pos.ToString("F4"));
            }
            if (plane.transform.Find("ELS") != null)
            {
                Vector3 pos = plane.transform.Find("ELS").localPosition;
                planeDic.Add("ELS", pos.ToString("F4"));
            }
            if (plane.transform.Find("ERX") != null)
            {
                Vector3 pos = plane.transform.Find("ERX").localPosition;
                planeDic.Add("ERX", pos.ToString("F4"));
            }
            if (plane.transform.Find("ELX") != null)
            {
                Vector3 pos = plane.transform.Find("ELX").localPosition;
                planeDic.Add("ELX", pos.ToString("F4"));
            }
            if (plane.transform.Find("EM") != null)
            {
                Vector3 pos = plane.transform.Find("EM").localPosition;
                planeDic.Add("EM", pos.ToString("F4"));
            }
            if (plane.transform.Find("EM2") != null)
            {
                Vector3 pos = plane.transform.Find("EM2").localPosition;
                planeDic.Add("EM2", pos.ToString("F4"));
            }
            // Same pattern for the remaining points: each name is looked up once to test and again
            // to read its position.
            if (plane.transform.Find("TL")!=null)
            {
                Vector3 pos = plane.transform.Find("TL").localPosition;
                planeDic.Add("TL", pos.ToString("F4"));
            }
            if (plane.transform.Find("TR") != null)
            {
                Vector3 pos = plane.transform.Find("TR").localPosition;
                planeDic.Add("TR", pos.ToString("F4"));
            }
            if (plane.transform.Find("ML0") != null)
            {
                Vector3 pos = plane.transform.Find("ML0").localPosition;
                planeDic.Add("ML0", pos.ToString("F4"));
            }
            if (plane.transform.Find("MR0") != null)
            {
                Vector3 pos = plane.transform.Find("MR0").localPosition;
                planeDic.Add("MR0", pos.ToString("F4"));
            }
            if (plane.transform.Find("ML1") != null)
            {
                Vector3 pos = plane.transform.Find("ML1").localPosition;
                planeDic.Add("ML1", pos.ToString("F4"));
            }
            if (plane.transform.Find("MR1") != null)
            {
                Vector3 pos = plane.transform.Find("MR1").localPosition;
                planeDic.Add("MR1", pos.ToString("F4"));
            }
            // Every prefab gets an entry, even one with none of the listed children, which shows
            // up as an empty object.
            fullDic.Add(plane.name, planeDic);
        }
        
        // Nested string dictionaries become one log line; Vector3.ToString("F4") gives text like
        // "(0.1000, 2.0000, -1.5000)".
        Debug.Log(Json.Serialize(fullDic));

    }
}
