/*
 * Records one offline battle as timed events plus running counters, then packs everything into
 * nested dictionaries for the result calculation. StartBattle must run first: it resets all
 * accumulated state, stores the mode, mission, planes and map position, draws a seed, and captures
 * the server timestamp and the local start time that every event time is measured from. During
 * play, the public event methods append small event dictionaries, and the counter methods add up
 * weapon use, crits, damage, player plane losses and task progress. CollectEvents later builds the
 * report around the collector's own event list, weapon dictionary and task dictionary, not copies,
 * so a later StartBattle also empties any report built before it.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Base;
using Dravinix.GameFramework;
using Dravinix.Realtime;
using UnityEngine;

public class BattleEventsCollector : Singleton<BattleEventsCollector>
{
    /// <summary>
    /// Events are kept in recording order, and each one uses the short keys "e", "t" and "m".
    /// </summary>
    private List<Dictionary<string, object>> _events = new List<Dictionary<string, object>>();

    private Dravinix.Base.EF5.GameMode _gameMode;
    private TerrainName _terrainName;
    private int _missionID;
    private double _serverTimestamp;
    private float _localStartTime; //出战后的游戏时间
    private int _randomSeed;
    private string _planeCode;
    private string _eggPlaneCode;
    /// <summary>
    /// Maps weapon name to the total amount used this battle, filled by ConsumeWeapon.
    /// </summary>
    private Dictionary<string, int> _consumeWeaponAmount = new Dictionary<string, int>();
    private string _mapPosID;
    private int _critHit;
    private int _playerPlaneDestroyCnt;
    private float _totalDamage;

    public void StartBattle(Dravinix.Base.EF5.GameMode gameMode, TerrainName terrainName, int missionID, string planeCode, string eggPlaneCode, string mapPosID)
    {
        _gameMode = gameMode;
        _terrainName = terrainName;
        _missionID = missionID;
        _planeCode = planeCode;
        _eggPlaneCode = eggPlaneCode;
        _mapPosID = mapPosID;

        // The int overload of Random.Range excludes its upper bound, so the seed lies in 0..999999
        // and is reported as "Seed".
        _randomSeed = UnityEngine.Random.Range(0, 1000000);
        _events.Clear();
        _consumeWeaponAmount.Clear();
        // _taskDic is readonly, so it is cleared in place and keeps the same instance across
        // battles.
        _taskDic.Clear();
        // The server time is sent as the absolute "Timestamp", while the local Time.time below
        // only anchors the relative event times.
        _serverTimestamp = TimeManager.Inst.ServerTime;
        _localStartTime = UnityEngine.Time.time;

        _critHit = 0;
        _playerPlaneDestroyCnt = 0;
        _totalDamage = 0f;
    }

    private void AddEvent(Dictionary<string, object> eventInfo)
    {
        _events.Add(eventInfo);
    }

    private int GetTime()
    {
        // Rounds up to whole seconds since StartBattle, so an event 12.3 s in is stamped 13, and
        // one at the exact start is stamped 0. Time.time follows Time.timeScale, so scaled or
        // paused time changes the stamps.
        return Mathf.CeilToInt(Time.time - _localStartTime);
    }

    private void AddEvent_UnitDestroy(int eventId, int unitLevel)
    {
        // Shared shape of destroy events: "e" is the event code, "t" is the elapsed seconds and
        // "m" is the destroyed unit's level.
        var eventInfo = new Dictionary<string, object>()
        {
            {"e", eventId},
            {"t", GetTime()},
            {"m", unitLevel}
        };


        AddEvent(eventInfo);
    }

    public Dictionary<string, object> CollectEvents()
    {
        Dictionary<string, object> battleInfo = new Dictionary<string, object>();

        // Enums are written as their names, so the reader can parse them back by name.
        battleInfo["GameMode"] = _gameMode.ToString();
        battleInfo["Seed"] = _randomSeed;
        battleInfo["Events"] = _events;
        battleInfo["MissionID"] = _missionID;
        battleInfo["PosID"] = _mapPosID;

        // The local player's block. "_t" comes from FightTimeMgr rather than this collector, "_td"
        // truncates the float damage sum, e.g. 1234.9 becomes 1234, and "ai" is always 0.
        var myPlayerInfo = new Dictionary<string, object>()
        {
            {"pln", _planeCode},
            {"eggPlaneCode", _eggPlaneCode},
            {"_w", _consumeWeaponAmount},
            {"_c", _critHit},
            {"_t", MonoSingletonAC<FightTimeMgr>.Inst.TotalFightTime},
            {"_td", (int)_totalDamage},
            {"c", (byte)Camp.Blue},
            {"md", Singleton<UserProfile>.Inst.Medal},
            {"_dc", _playerPlaneDestroyCnt},
            {"ai", 0},
            {"vrs", GameConfig.Version},
            {"cfgV", CfgUpdateMgr.BasicCfgVersionCode},
            {"reg", GameConfig.Region.ToString()},
            {"plf", GameConfig.Platform.ToString()},
            {"task", _taskDic}
        };

        // Only the local player is reported, under key 1. The idMap below ties that key to this
        // client's id, and the simulator looks up its own player entry through that id.
        battleInfo["Players"] = new Dictionary<int, object>()
        {
            {1, myPlayerInfo}
        };

        battleInfo["idMap"] = new Dictionary<int, string>()
        {
            {1, RealtimeMgr.Inst.ClientId}
        };

        battleInfo["Terrain"] = _terrainName.ToString();

        battleInfo["Timestamp"] = _serverTimestamp;
        battleInfo["Time"] = _localStartTime;
        // Marks the report as an offline battle.
        battleInfo["Offline"] = 1;

        bool tryGenMisReward = Dravinix.ProfileMgr.RndBonusPkgProfile.IsNeedTryToGenerate();
        // myPlayerInfo is already stored under "Players", so this key added afterwards still
        // appears in the report.
        myPlayerInfo["TGRB"] = tryGenMisReward ? 1 : 0;

        // Called after every field is set, so the controller receives the complete dictionary
        // before it is returned.
        BattleManager.Inst.GameController.CollectBattleStatus(battleInfo);


        return battleInfo;
    }

    /// <summary>
    /// 摧毁对空机
    /// </summary>
    /// <param name="npcPlaneLevel"></param>
    public void AddEvent_UnitDestroy_AIPlane(int npcPlaneLevel)
    {
        AddEvent_UnitDestroy(BattleEventsCode.UnitDestroy_AIPlane, npcPlaneLevel);
    }

    /// <summary>
    /// 摧毁雷达站
    /// </summary>
    /// <param name="unitLevel"></param>
    public void AddEvent_UnitDestroy_RadarUnit(int unitLevel)
    {
        AddEvent_UnitDestroy(BattleEventsCode.UnitDestroy_RadarUnit, unitLevel);
    }

    /// <summary>
    /// 摧毁气球
    /// </summary>
    /// <param name="unitLevel"></param>
    public void AddEvent_UnitDestroy_BalloonBomb(int unitLevel)
    {
        AddEvent_UnitDestroy(BattleEventsCode.UnitDestroy_BalloonBomb, unitLevel);
    }

    /// <summary>
    /// 摧毁对空炮
    /// </summary>
    /// <param name="unitLevel"></param>
    public void AddEvent_UnitDestroy_AAGun(int unitLevel)
    {
        AddEvent_UnitDestroy(BattleEventsCode.UnitDestroy_AAGun, unitLevel);
    }

    /// <summary>
    /// 摧毁对空导弹
    /// </summary>
    /// <param name="unitLevel"></param>
    public void AddEvent_UnitDestroy_AAMissile(int unitLevel)
    {
        AddEvent_UnitDestroy(BattleEventsCode.UnitDestroy_AAMissile, unitLevel);
    }

    /// <summary>
    /// 摧毁无人机
    /// </summary>
    /// <param name="unitLevel"></param>
    public void AddEvent_UnitDestroy_Pilotless(int unitLevel)
    {
        AddEvent_UnitDestroy(BattleEventsCode.UnitDestroy_Pilotless, unitLevel);
    }

    /// <summary>
    /// 通过一个波次
    /// </summary>
    /// <param name="wave"></param>
    public void AddEvent_PassWave(int wave)
    {
        var eventInfo = new Dictionary<string, object>()
        {
            {"e", BattleEventsCode.PassWave},
            {"t", GetTime()},
            {"m", wave}
        };

        AddEvent(eventInfo);
    }

    /// <summary>
    /// 任务完成事件
    /// </summary>
    /// <param name="gameResult"></param>
    public void AddEvent_MissionResult(GameResult gameResult)
    {
        var eventInfo = new Dictionary<string, object>()
        {
            {"e", BattleEventsCode.MissionResult},
            {"t", GetTime()},
            {"m", gameResult == GameResult.Lose ? -1 : gameResult == GameResult.Win ? 1 : 0}
        };

        AddEvent(eventInfo);
    }

    /// <summary>
    /// 记录消耗
    /// </summary>
    /// <param name="weaponName"></param>
    /// <param name="cnt"></param>
    public void ConsumeWeapon(string weaponName, int cnt)
    {
        // A null or empty weapon name is ignored and never becomes a key.
        if (string.IsNullOrEmpty(weaponName))
        {
            return;
        }

        // Negative counts are clamped to 0, so totals never go down. For example, 3 followed by -2
        // leaves 3, while a first call with -2 creates the entry with 0.
        if (cnt < 0)
        {
            cnt = 0;
        }

        int curConsumed = 0;

        // TryGetValue leaves curConsumed at 0 for an unseen weapon, so the first call simply
        // stores cnt.
        _consumeWeaponAmount.TryGetValue(weaponName, out curConsumed);

        _consumeWeaponAmount[weaponName] = curConsumed + cnt;
    }

    /// <summary>
    /// 暴击发生
    /// </summary>
    public void CritHit()
    {
        ++_critHit;
    }

    public void OnOutputDamage(float damage, DamageSource damageSource)
    {
        // The damage source is not used here; every hit adds to a single float total.
        _totalDamage += damage;
    }

    public void PlayerPlaneDestroy()
    {
        ++_playerPlaneDestroyCnt;
    }

    /// <summary>
    /// Maps task id to its accumulated value, and the whole dictionary is reported as "task".
    /// </summary>
    private readonly Dictionary<int, float> _taskDic = new Dictionary<int, float>(); // {2, 33}
    public void RecordTask(int id, float addVal)
    {
        float value;
        // A missing id starts at 0, so RecordTask(2, 10) followed by RecordTask(2, 23) gives the
        // {2, 33} shown above.
        _taskDic.TryGetValue(id, out value);

        _taskDic[id] = value + addVal;
    }
}
