/*
 * Creates an airbase drone on the client, aimed at the local player, and tells its hive to launch
 * it. The InitBoot override turns the spawn angle toward the player and raycasts toward the player
 * from the spawn point and four hive corners. If any non-hive building is in the way, it points
 * the drone straight up and sets MoveUp. NeedSync is false, so the base Init neither builds a
 * SyncState nor registers with the SerializeCenter.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;
using static Dravinix.BattleFlag;
using DG.Tweening;


public class AirbaseDroneAgent : NPCPlaneAgent
{
    private readonly RaycastHit[] _hits = new RaycastHit[10];
    /// <summary>
    /// The x and z values span the tested rectangle, placing the corners at ±55 on x and ±100 on z
    /// around the spawn point.
    /// </summary>
    private readonly Vector3 _hiveSize = new Vector3(110, 200, 200);
    public override bool NeedSync => false;

    public bool MoveUp { get; set; }

    public float CreateTime { get; set; }

    protected override IEnumerator InitBoot()
    {
        while (!GameRoomMgr.Inst.FinishLoadBattlefield)
        {
            yield return null;
        }

        // Another pending InitBoot may already have built the bridge while this one waited.
        if (Bridge != null) yield break;

        var initData = (Coord)UnitData[WorldSyncData.TransformCoord];
        var vec = BattlefieldUnitsMgr.Inst.PlayerUnitManager.transform.position - initData.Position;
        initData.Angle = Quaternion.LookRotation(vec).eulerAngles;


        Vector3[] checkPoints =
        {
            initData.Position,
            initData.Position + new Vector3(_hiveSize.x / 2, 0, _hiveSize.z / 2),
            initData.Position + new Vector3(-_hiveSize.x / 2, 0, _hiveSize.z / 2),
            initData.Position + new Vector3(_hiveSize.x / 2, 0, -_hiveSize.z / 2),
            initData.Position + new Vector3(-_hiveSize.x / 2, 0, -_hiveSize.z / 2),
        };

        MoveUp = false;

        foreach (var checkPoint in checkPoints)
        {
            var toPlayer = BattlefieldUnitsMgr.Inst.PlayerUnitManager.transform.position - checkPoint;
            vec = toPlayer.normalized;
            // Each ray stops at the player's distance, so buildings behind the player do not
            // count; at most 10 hits fit the buffer.
            var hitNum = Physics.RaycastNonAlloc(checkPoint, vec, _hits, toPlayer.magnitude, LayerMask.GetMask("Building"));
            if (hitNum > 0)
            {
                bool breakLoop = false;
                for (int i = 0; i < hitNum; i++)
                {
                    var hit = _hits[i];
                    if (hit.collider.gameObject.layer == LayerMgr.Layer_Building)
                    {
                        var manager = hit.collider.gameObject.GetComponent<UnitManager>();
                        // Hits on a drone hive are skipped so the launching hive is not an
                        // obstacle; the first other building ends both loops.
                        if (manager != null && !(manager.Keeper is AirbaseDronesHiveHierarchyKeeper))
                        {
                            Debug.LogError("无人机飞行路径检测到障碍物，向上飞");
                            initData.Angle = Quaternion.LookRotation(Vector3.up).eulerAngles;
                            breakLoop = true;
                            MoveUp = true;
                            break;
                        }
                    }
                }

                if (breakLoop)
                {
                    break;
                }
            }
        }

        // Writes the adjusted coordinate back so TransformCoord and the creation fields carry the
        // chosen angle.
        UnitData[WorldSyncData.TransformCoord] = initData;

        UnitData[WorldSyncData.CreatePosition] = initData.Position;
        UnitData[WorldSyncData.CreateAngle] = initData.Angle;
        UnitData[WorldSyncData.SpecificType] = SpecificType.AirbaseDrone;


        var keeper = GameObjectCreator.CreateUnit(UnitData);
        keeper.name = $"{this.UnitType}_{HashCode}[{Camp}]";

        Bridge = PlaneBridge = new PlaneBridge(this, keeper);
        Bridge.UpdateUnitData();
        // Applies the chosen facing, toward the player or straight up, to the new bridge.
        Bridge.SetRotation(Quaternion.Euler(initData.Angle));
        SyncReady = true;
        CreateTime = Time.realtimeSinceStartup;

        // 设置射击点/关闭门
        var hiveHashCode = (byte)UnitData[WorldSyncData.ParentHashCode];
        // The parent hash must be stored as a boxed byte; only a parent whose keeper is a drone
        // hive gets the Shoot call.
        var unitMgr = BattlefieldUnitsMgr.Inst.GetUnitManager(hiveHashCode);
        if (unitMgr.Keeper is AirbaseDronesHiveHierarchyKeeper hive)
        {
            hive.DronesHiveModel.Shoot();
        }
    }
}
