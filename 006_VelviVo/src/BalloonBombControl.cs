/*
 * Handles a balloon bomb touching another unit. A unit that is not a teammate, found on the
 * collider's root object, takes the bomb's damage. The bomb then takes damage equal to its own HP
 * from that unit. Both damage messages go through the cloud message bridge, and the local player's
 * unit also plays a short missile explosion.
 */
using UnityEngine;
using Dravinix;

public class BalloonBombControl : MonoBehaviour
{
    public BalloonBombAction Action;

    private void OnTriggerEnter(Collider col)
    {
        var getUnitMgr = col.transform.root.GetComponent<UnitManager>();
        // Colliders whose root object has no UnitManager are ignored, and so are teammates.
        if (getUnitMgr == null || BattleContext.IsTeammate(getUnitMgr.Action, Action))
        {
            return;
        }

        var damage = (float)Action.BombProperty.Damage;
        _damageData.HashCode  = getUnitMgr.HashCode;
        _damageData.DamageSource =(int) DamageSource.Scope;
        _damageData.Damage =  damage;
        _damageData.AttackerHashCode = Action.HashCode;
        _damageData.ClientTime = Time.realtimeSinceStartup;
        
        Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);
            
        //*巨炮碰到气球，气球也给巨炮一次伤害，因为巨炮的载具伤害和船体伤害不同判断
        _damageData.HashCode  = Action.HashCode;
        _damageData.DamageSource = (int) DamageSource.Collision;
        _damageData.Damage = Action.HP;
        _damageData.AttackerHashCode = getUnitMgr.HashCode;
        Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);
        if (getUnitMgr.IsMyself)
        {
            MonoSingleton<ExplosionManager>.Inst.MissileExplosionShort(getUnitMgr.Keeper.Model);
        }
    }
    
    /// <summary>
    /// One instance is reused for both messages, so the second ApplyDamage call overwrites the
    /// fields of the first; ClientTime is only set before the first call.
    /// </summary>
    private DamageData _damageData = new ();
}
