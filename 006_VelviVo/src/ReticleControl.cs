/*
 * Each frame this moves the reticle to the player plane's on-screen aim point in UI camera space.
 * It parks the reticle off-screen during the entry animation, when the player is missing or dead,
 * or when the aim point is behind the camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Dravinix;
using Vector3 = UnityEngine.Vector3;

public class ReticleControl : MonoBehaviour
{
    static readonly Vector3 InvisiblePoint = new Vector3(0,0,-1000);
    
    private Transform _root;
    private Transform _head;
    
    void Update()
    {
        if (EnterAnimMgr.Inst.IsPlaying)
        {
            transform.position = InvisiblePoint;
            return;
        }

        if (BattlefieldUnitsMgr.Inst.PlayerUnitManager != null && BattlefieldUnitsMgr.Inst.PlayerUnitManager.Action.IsAlive)
        {
            if (_root == null)
            {
                // Root and head are fetched once and cached until Unity reports them destroyed;
                // the head cast requires a PlayerPlaneHierarchyKeeper.
                _root = BattlefieldUnitsMgr.Inst.PlayerUnitManager.Keeper.Root;
            }

            if (_head == null)
            {
                _head = ((PlayerPlaneHierarchyKeeper)BattlefieldUnitsMgr.Inst.PlayerUnitManager.Keeper).HeadPos;
            }
            
            if (_head == null || _root == null)
            {
                transform.position = InvisiblePoint;
                return;
            }
            // This point lies 1000 ahead and 25 up in root space; its screen z is its depth,
            // positive only in front of the main camera.
            Vector3 tp = _root.TransformPoint(0, 25, 1000);
            Vector3 tpos = CameraManager.Inst.MainCamera.WorldToScreenPoint(tp);

            if (tpos.z > 0)
            {
                Vector3 hp = _head.TransformPoint(0, 25, 1000);
                Vector3 hpos = CameraManager.Inst.MainCamera.WorldToScreenPoint(hp);

                tpos.z = 1;
                Vector3 tuipos = CameraManager.Inst.UICamera.ScreenToWorldPoint(tpos);
                hpos.z = 1;
                hpos = CameraManager.Inst.UICamera.ScreenToWorldPoint(hpos);

                // The reticle sits 14.84% of the way from the root's aim point toward the head's.
                Vector3 targetPoint = tuipos + (hpos - tuipos) * 0.1484f;
                transform.position = targetPoint;
            }
            else
            {
                transform.position = InvisiblePoint;
            }
        }
        else
        {
            transform.position = InvisiblePoint;
        }
    }
}
