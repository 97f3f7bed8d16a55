/*
 * Loads a weekly open window, a weekly close window and a daily kill cap from the
 * teamPvpBonusLimit JSON, then classifies the current server time against those windows. Load
 * reads the "open" and "close" objects, each through TimeManager.ReadTime for "from" and "to", and
 * reads "lpp" with a default of 50. CheckActivityState converts server time to the PRC zone and
 * measures seconds since the week's first day. It tests the open window before the close window,
 * so any overlap resolves to open. IsOpening, IsClosing and the enum overload build on it, while
 * the bonus-level members forward to the team chest reward config.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix {
public class TeamPvpBonusCfgData : TextCfgData {
    private int openFromTime;
    private int openToTime;
    private int closeFromTime;
    private int closeToTime;
    public const int State_Open = 1;
    public const int State_Close = 2;
    private int killsLimitPerDay;
    public int KillsLimitPerDay {
        get {
            return killsLimitPerDay;
        }
    }

    public override string ConfigFileName {
        get {
            return "teamPvpBonusLimit";
        }
    }

    protected override void Load(string txt) {
        Dictionary<string, object> dict = Json.Deserialize(txt) as Dictionary<string, object>;
        Dictionary<string, object> openDict = dict["open"] as Dictionary<string, object>;
        this.openFromTime = TimeManager.ReadTime("from", openDict);
        this.openToTime = TimeManager.ReadTime("to", openDict);
        Dictionary<string, object> closeDict = dict["close"] as Dictionary<string, object>;
        this.closeFromTime = TimeManager.ReadTime("from", closeDict);
        this.closeToTime = TimeManager.ReadTime("to", closeDict);
        killsLimitPerDay = DataUtil.TryGetInt(dict, "lpp", 50);
    }

    public bool IsOpening() {
        int state = 0;
        int time2Finish = 0;
        this.CheckActivityState(out state, out time2Finish);
        return state == State_Open;
    }
    
    public bool IsClosing() {
        int state = 0;
        int time2Finish = 0;
        this.CheckActivityState(out state, out time2Finish);
        return state == State_Close;
    }

    public void CheckActivityState(out int state, out int time2Finish) {
        // Window bounds are compared as seconds from the start of the week, so both the day and
        // the time of day come from this zone-adjusted time.
        DateTime now = TimeUtil.GetDateTimeAtZone(MonoSingleton<TimeManager>.Inst.ServerTime, TimeManager.PRCZoneOffsetSeconds);
        DateTime weekFirstDay = TimeManager.GetWeekFirstDay(now);
        double seconds = (now - weekFirstDay).TotalSeconds;
        // Both bounds are exclusive, so exactly at openFromTime or openToTime the state is not
        // open. Example: openFromTime 3600, openToTime 7200 and seconds 5000.5 give State_Open and
        // time2Finish (int)2199.5 = 2199.
        if(seconds > this.openFromTime && seconds < this.openToTime) {
            state = State_Open;
            time2Finish = (int)(this.openToTime - seconds);
        }
        else if(seconds > this.closeFromTime && seconds < this.closeToTime) {
            state = State_Close;
            time2Finish = (int)(this.closeToTime - seconds);
        }
        else {
            // Outside both windows the state is 0, which is NOT_START in the enum, and no
            // remaining time is reported.
            state = 0;
            time2Finish = 0;
        }
    }

    /// <summary>
    /// The enum values reuse the int constants, so the int state from CheckActivityState casts
    /// directly to this type.
    /// </summary>
    public enum ActivityState { NOT_START = 0, SHOWING = State_Open, END = State_Close }

    /// <summary>
    /// Same result as the int overload; the remaining seconds are already truncated to a whole
    /// number before widening to double.
    /// </summary>
    public void CheckActivityState(out ActivityState state, out double time2Finish) {
        CheckActivityState(out int s, out int t);
        state = (ActivityState)s;
        time2Finish = t;
    }

    /// <summary>
    /// This member and the ones below hold no data of their own; each delegates to the team chest
    /// reward config on every call.
    /// </summary>
    public int MaxLevel {
        get {
            return CfgDataCollection.GetTeamChestRewardCfgData().GetMaxBonusLevel();
        }
    }

    public int GetMinKills(int _level) {
        return CfgDataCollection.GetTeamChestRewardCfgData().GetMinKills(_level);
    }

    public int GetLevelUpNeedKills(int _level) {
        return CfgDataCollection.GetTeamChestRewardCfgData().GetLevelUpNeedKills(_level);
    }

    public int GetBonusLevel(int kills) {
        return CfgDataCollection.GetTeamChestRewardCfgData().GetBonusLevel(kills);
    }

    public float CalcBonusLevelProgress(int kills) {
        return CfgDataCollection.GetTeamChestRewardCfgData().CalcBonusLevelProgress(kills);
    }

    public int GetNextLevelGold(int level) {
        return CfgDataCollection.GetTeamChestRewardCfgData().GetNextLevelGold(level);
    }

    public int GetNextLevelChip(int level) {
        return CfgDataCollection.GetTeamChestRewardCfgData().GetNextLevelChip(level);
    }
}
}
