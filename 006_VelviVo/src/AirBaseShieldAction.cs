/*
 * Tracks an air-base shield facility's timing from server updates. Relative times are turned into
 * absolute server times, ShieldIng compares them with the current server time, and every flip of
 * the shield state refreshes the hit-target set and broadcasts OnOneShieldFacilityStateChange.
 * Update broadcasts ShieldWillClose once near the end of each shield.
 */
using System;
using System.Collections.Generic;


public class AirBaseShieldAction : AirBaseFacilityAction
{
    public int NextShieldTime { get; private set; }

    public int ShieldEndTime { get; private set; }
    /// <summary>
    /// The shield counts as up only while the facility lives and server time has not passed
    /// ShieldEndTime.
    /// </summary>
    public bool ShieldIng => IsAlive && Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTime <= ShieldEndTime;

    /// <summary>
    /// Seconds left, e.g. ShieldEndTime 1020 at server time 1005 gives 15; the value goes negative
    /// once the end has passed.
    /// </summary>
    public int CurShieldLeftTime => ShieldEndTime - ((int)Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTime);

    public int NextShieldLeftTime => NextShieldTime - ((int)Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTime);

    public int Offset = 30;

    private bool OldState;

    private readonly HashSet<byte> _impactTargets = new HashSet<byte>(2);

    private bool willEndBroaded;

    public HashSet<byte> ImpactTargets
    {
        get
        {
            return _impactTargets;
        }
    }

    public bool IsImpactTarget(byte hashCode)
    {
        return _impactTargets.Contains(hashCode);
    }

    public override void InitUnitAction(Dictionary<byte, Object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        // The base init does not read shield times, so the update runs once here.
        UpdateUnitAction(parameters);
    }

    public override void UpdateUnitAction(IDictionary<byte, Object> parameters)
    {
        base.UpdateUnitAction(parameters);
        NextShieldTime = parameters.Get<int>((byte)DynamicKey.NextShieldTime);
        ShieldEndTime = parameters.Get<int>((byte)DynamicKey.ShieldEndTime);
        if(ShieldEndTime > 0)
        {
            // The value arrives as seconds from now, e.g. 20 at server time 1000 becomes 1020;
            // zero or less is kept as sent.
            ShieldEndTime = (int)Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTime + ShieldEndTime;
        }
        if (NextShieldTime > 0) 
        {
            NextShieldTime = (int)Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTime + NextShieldTime;
        }
        
        //受击目标
        if (ShieldIng != OldState)
        {
            // Targets are reread only when the shield state flips, not on every update.
            _impactTargets.Clear();
            string tmpTargets = parameters.Get<string>((byte)DynamicKey.LastTargetHashCode, string.Empty);
            if (!string.IsNullOrEmpty(tmpTargets))
            {
                // Entries are separated by '|' and any entry that is not a byte value is skipped,
                // e.g. "3|7|x" gives {3, 7}.
                string[] tmpStrs = tmpTargets.Split('|');
                foreach (var tmpStr in tmpStrs)
                {
                    byte tmpByte;
                    if (byte.TryParse(tmpStr, out tmpByte))
                    {
                        _impactTargets.Add(tmpByte);
                    }
                }
            }
            Messenger.Broadcast("OnOneShieldFacilityStateChange");
            // Stored after the broadcast so the next update reacts only to another flip.
            OldState = ShieldIng;
        }
    }

    void Update()
    {
        if (ShieldIng)
        {
            // Fires once, when the server timestamp comes within one second of ShieldEndTime.
            if (Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp >= ShieldEndTime - 1 && !willEndBroaded)
            {
                //快消失了
                Messenger.Broadcast("ShieldWillClose");
                willEndBroaded = true;
            }
        }
        else
        {
            // Reset while the shield is down so the next shield can warn again.
            willEndBroaded = false;
        }
    }
    
    public override float GetSpeed()
    {
        return 0f;
    }

    public override void Die()
    {
        base.Die();
        // Broadcast after death so listeners see that this shield is no longer up.
        Messenger.Broadcast("OnOneShieldFacilityStateChange");
    }
}
