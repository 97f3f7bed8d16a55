/*
 * Sits on a plane prefab and records its mount points, which are found by child name whenever the
 * editor validates or resets the component. SetMissile and SetPod attach given objects to those
 * points and hide any object whose point is missing. DetachWeapon unparents whatever hangs on the
 * four weapon points. PlayerPlaneHierarchyKeeper.SetUp reads these fields.
 */
using UnityEngine;
using Dravinix;
using Object = UnityEngine.Object;

public class PlayerPlanePrefabHierarchyKeeper : MonoBehaviour
{
    public string PlaneCode;
    public string EggPlaneCode;

    public Transform Pod; //扩充仓

    public Transform CannonGun; //枪支
    public Transform CannonGun2; //枪支2

    public Transform Wheel; //轮子

    public PlaneMaterialLoader PlaneMaterialLoader;

    public Transform[] LeftMissiles = new Transform[2];
    public Transform[] RightMissiles = new Transform[2];

    public Transform TL;
    public Transform TR;
    
    /// <summary>
    /// Missiles alternate sides by index and take the next free slot on that side, and bombs
    /// continue from the same slot counters. For example, with two missiles and two bombs: missile
    /// 0 goes to LeftMissiles[0], missile 1 to RightMissiles[0], bomb 0 to LeftMissiles[1] and bomb
    /// 1 to RightMissiles[1].
    /// </summary>
    public void SetMissile(string missileName, GameObject[] missiles, GameObject[] bombs = null)
    {
        var leftIndex = 0;
        var rightIndex = 0;
        for (int i = 0; i < missiles.Length; i++)
        {
            var isLeftIndex = i % 2 != 0 ? 0 : 1;

            missiles[i].gameObject.SetActive(true);

            var missileRoot = isLeftIndex != 0 ? LeftMissiles[leftIndex++] : RightMissiles[rightIndex++];

            if (missileRoot != null)
            {
                missiles[i].transform.SetParent(missileRoot);
            }
            else
            {
                // The object is hidden but keeps its current parent, and it is still zeroed and
                // scaled below.
                missiles[i].gameObject.SetActive(false);
            }

            missiles[i].transform.localPosition = missiles[i].transform.localEulerAngles = Vector3.zero;

            // Divided by this prefab's x scale: a missile scale of (1,1,1) on a prefab scaled 2
            // gives (0.5,0.5,0.5).
            missiles[i].transform.localScale =
                CfgDataCollection.GetPlaneCodeMgr().GetPlaneMissileScale(missileName) / transform.localScale.x;
        }

        for (int i = 0; i < bombs?.Length; i++)
        {
            // Only the first bomb goes left; every later bomb goes right.
            var isLeftIndex = i != 0 ? 0 : 1;

            bombs[i].gameObject.SetActive(true);

            var bombRoot = isLeftIndex != 0 ? LeftMissiles[leftIndex++] : RightMissiles[rightIndex++];

            if (bombRoot != null)
            {
                bombs[i].transform.SetParent(bombRoot);
            }
            else
            {
                bombs[i].gameObject.SetActive(false);
            }

            bombs[i].transform.localPosition = bombs[i].transform.localEulerAngles = Vector3.zero;
        }
    }

    public void SetPod(string podName, GameObject pod)
    {
        if (Pod != null)
        {
            pod.SetActive(true);
            // Inverse of the prefab's x scale, as in AssemblyPod.
            var scale = 1f / transform.localScale.x;
            
            pod.transform.SetParent(Pod);

            pod.transform.localPosition = CfgDataCollection.GetPlaneCodeMgr().GetPlanePodPosition(podName);
            pod.transform.localEulerAngles = Vector3.zero;
            pod.transform.localScale = new Vector3(scale, scale, scale);
        }
        else
        {
            pod.SetActive(false);
        }
    }

    #region 编辑
    
    private void OnValidate()
    {
        CannonGun = transform.Find("CannonGun");
        CannonGun2 = transform.Find("CannonGun2");
        Wheel = transform.Find("Lz");
        Pod = transform.Find("DC");

        TL = transform.Find("TL");
        TR = transform.Find("TR");
        
        for (int i = 0; i < 2; i++)
        {
            LeftMissiles[i] = transform.Find("ML" + i);
            RightMissiles[i] = transform.Find("MR" + i);
        }
        
        PlaneMaterialLoader = GetComponentInChildren<PlaneMaterialLoader>();
        
    }

    /// <summary>
    /// Reset runs when the component is added or reset in the editor, so it fills the same fields.
    /// </summary>
    private void Reset()
    {
        OnValidate();
    }

    #endregion

    /// <summary>
    /// DetachChildren unparents every child of each point, not only the weapons.
    /// </summary>
    public void DetachWeapon()
    {
        if (LeftMissiles[0] != null)
        {
            LeftMissiles[0].DetachChildren();
        }

        if (RightMissiles[0] != null)
        {
            RightMissiles[0].DetachChildren();
        }

        if (LeftMissiles[1] != null)
        {
            LeftMissiles[1].DetachChildren();
        }

        if (RightMissiles[1] != null)
        {
            RightMissiles[1].DetachChildren();
        }
    }
}
