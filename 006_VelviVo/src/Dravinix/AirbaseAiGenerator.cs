/*
 * Controls an airbase drone that lives for a fixed time and damages what it hits. OnEnable records
 * the spawn game time, and FixedUpdate compares it against the lifespan to age the drone out. A
 * collision with a building-layer object sends terrain damage under the drone's own hash, unless
 * that object belongs to a drone hive. A collision with the local player's unit sends damage equal
 * to the drone's HP and then destroys the drone. The two facility classes add nothing to their
 * base.
 */
using Photon;

namespace Dravinix
{
public class AirbaseDroneControl : AIControl
{
    private int CreateTime { get; set; }
    /// <summary>
    /// Lifespan in seconds; FixedUpdate multiplies it by 1000 before comparing with GameTime, so 60
    /// gives 60000 GameTime units.
    /// </summary>
    private const int AliveTime = 60;

    private void OnEnable()
    {
        this.CreateTime = MonoSingleton<BattlefieldMgr>.Inst.GameTime;
    }

    private void OnCollisionEnter(UnityEngine.Collision other)
    {
        // 对地图生效
        if (other.gameObject.layer == LayerMgr.Layer_Building)
        {
            var unitManager = other.transform.root.GetComponent<UnitManager>();
            if (unitManager == null) return;
            
            // Hitting a hive structure is ignored, so drones do not damage their own hive.
            if(unitManager.Keeper is AirbaseDronesHiveHierarchyKeeper) return;
            
            var terrainDamageData = new TerrainDamageData()
            {
                HashCode = Entity.aiPlaneAction.HashCode,
            };
            Game.CloudContainer.MsgBridge.ApplyDamage(terrainDamageData);
            return;
        }

        
        // 对玩家单位生效
        var otherUnitManager = other.transform.root.GetComponent<UnitManager>();
        if (otherUnitManager == null) return;

        // Only the local player's own units take damage; other players' units are left to their
        // own clients.
        if (!otherUnitManager.IsMyself) return;
        var action = Entity.aiPlaneAction;
        var collisionDamageData = new CollisionDamageData()
        {
            HashCode = otherUnitManager.HashCode,
            AttackerHashCode = action.HashCode,
            Damage = action.HP,
        };
        Game.CloudContainer.MsgBridge.ApplyDamage(collisionDamageData);
        
        // The drone dies on impact, and the player's unit is credited as the attacker.
        this.DestroySelf(otherUnitManager.HashCode);
    }

    private void DestroySelf(byte? attackerHashCode = null)
    {
        // Sends the drone its own HP as damage so it is removed; when aging out there is no
        // attacker, so the drone is credited as its own attacker.
        var collisionDamageData = new CollisionDamageData()
        {
            HashCode = Entity.aiPlaneAction.HashCode,
            AttackerHashCode = attackerHashCode ?? Entity.aiPlaneAction.HashCode,
            Damage = Entity.aiPlaneAction.HP,
        };
        Game.CloudContainer.MsgBridge.ApplyDamage(collisionDamageData);
        MonoSingleton<ExplosionManager>.Inst.DroneExplosion(Entity.aiPlaneAction.AiKeeper.Model);
    }

    private void FixedUpdate()
    {
        // 老化
        if (MonoSingleton<BattlefieldMgr>.Inst.GameTime > this.CreateTime + (AliveTime * 1000))
            this.DestroySelf();
    }
}

public class AirbaseAntiAirGunFacility : AirbaseWeaponFacility
{
}

public class AirbaseAntiAirMissileFacility : AirbaseWeaponFacility
{
}
}
