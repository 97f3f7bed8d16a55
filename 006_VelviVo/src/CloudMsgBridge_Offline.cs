/*
 * Handles battle messages locally, with no network. A missile fired at a target records its lock,
 * damage is applied straight to the unit, and lock entries are removed on a missile hit, an
 * untrack or the missile's destruction. The shared state is BattleContext.MissileLockedPlayerDict,
 * keyed by shooter hash and fire id. The other fire calls and the repair call do nothing.
 */
using System.Collections.Generic;
using Dravinix;


public class CloudMsgBridge_Offline : ICloudMsgBridge
{
    string getPlayerFireIdKey(byte playerHasCode, short fireId)
    {
        // For example, shooter 3 and fire id 12 give the key "3_12"; every lookup must build the
        // key the same way.
        return playerHasCode + "_" + fireId;
    }
    
    public void MissileFire(MissileFireData fireData)
    {
        //加入到本地字典 有锁定目标才加
        if (fireData.TargetHashCode != 0)
        {
            string key = getPlayerFireIdKey(fireData.HashCode, fireData.FireId);
            if (!BattleContext.MissileLockedPlayerDict.ContainsKey(key))
            {
                // A repeated fire id overwrites the stored target instead of adding a second
                // entry.
                BattleContext.MissileLockedPlayerDict.Add(key, fireData.TargetHashCode);
            }
            else
            {
                BattleContext.MissileLockedPlayerDict[key] = fireData.TargetHashCode;
            }
        }
    }

    public void CannonFire(CannonFireData fireData)
    {
    }

    public void BombFire(BombFireData fireData)
    {
    }

    public void LaserFire(LaserFireData fireData)
    {
    }

    public void CloudBombFire(CloudBombFireData fireData)
    {

    }

    public void ApplyDamage(DamageData data)
    {
        UnitManager unit = BattlefieldUnitsMgr.Inst.GetUnitManager(data.HashCode);
        BroadcastDamageData bftData = new BroadcastDamageData();

        bftData.HashCode = data.HashCode;
        bftData.AttackHashCode = data.AttackerHashCode;
        bftData.CritMultiplier = data.CritMultiplier;
        bftData.DamageSource = data.DamageSource;

        bftData.Damage = data.Damage;
        // A missing or dead unit takes no damage, but the broadcast below still goes out with
        // Deadly left at 0.
        if (unit != null && unit.Action.IsAlive)
        {
            float damageVal = data.Damage;
            
                
            DamageSource damageType = (DamageSource)data.DamageSource;
            byte attackerHashCode = data.AttackerHashCode;
            unit.Action.ApplyDamage(attackerHashCode, damageVal, damageType);
			
			if (UnitTypeUtils.IsGroundUnit(unit.Action.SpecificType))
			{
				// For ground units, the damage dealt is logged as an ATTACK task and a kill is
				// logged as one SEEK_OUT_AND_DESTROY.
				BattleEventsCollector.Inst.RecordTask((int)BattleEventType.ATTACK, damageVal);
			}

            if (!unit.Action.IsAlive)
            {
                if (UnitTypeUtils.IsGroundUnit(unit.Action.SpecificType))
                {
                    BattleEventsCollector.Inst.RecordTask((int)BattleEventType.SEEK_OUT_AND_DESTROY, 1);
                }
                unit.Die(null);
            }
            bftData.Deadly = (byte)(unit.Action.IsAlive ? 0 : 1);
        }
        
        if (data is MissileDamageData)
        {
            MissileDamageData mData = data as MissileDamageData;
            
            // The key is found only when AttackerHashCode here matches the HashCode that was used
            // when the missile fired.
            string key = getPlayerFireIdKey(mData.AttackerHashCode, mData.FireId);
            if (BattleContext.MissileLockedPlayerDict.ContainsKey(key))
            {
                BattleContext.MissileLockedPlayerDict.Remove(key);
            }
        }
        
        // Sent on every call, so listeners receive the damage and whether it was deadly.
        Messenger<BroadcastDamageData>.Broadcast("UnitDecreaseHP", bftData, MessengerMode.DONT_REQUIRE_LISTENER);//将伤血后的量带上，让子弹知道实时血量           
    }

    public void SetMissileTargetNull(UnTrackData data)
    {
        string key = getPlayerFireIdKey(data.AttackerHashCode, data.FireId);
        if (BattleContext.MissileLockedPlayerDict.ContainsKey(key))
        {
            BattleContext.MissileLockedPlayerDict.Remove(key);
        }
    }

    public void SetHavTargetMissileOnDestroy(UnTrackData data)
    {
        string key = getPlayerFireIdKey(data.AttackerHashCode, data.FireId);
        if (BattleContext.MissileLockedPlayerDict.ContainsKey(key))
        {
            BattleContext.MissileLockedPlayerDict.Remove(key);
        }
    }

    public void ApplyAutoRepairData(AutoRepairData data)
    {
    }
}
