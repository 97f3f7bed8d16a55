/*
 * Gathers network tuning for multiplayer sessions: plugin and lobby names, send rates, delays,
 * reconnect timing, replay scaling and serialization options. Unlike AdParams, GetParams always
 * asks the ScriptableConfigLoader delegate for one fixed name, so there is no per-region variant,
 * and the delegate must be assigned before use.
 */
using System;
using UnityEngine;
using Dravinix;


[CreateAssetMenu(fileName = "PhotonParams.asset", menuName = "PhotonParams", order = 2100)]
public class PhotonParams : ScriptableObject
{
    public string PluginName = "EF5_V2"; //"PluginName" 需要和服务器端的插件脚本名称一致（打开官方控制台-我的游戏-详细-游戏服务器信息）
    public string GroupLobbyName = "EF5_GLB001";
    public int EmptyRoomTtl = 3000;
    public int MatchVersion = 1;

    // 发送频率
    public int SendRate = 30;
    // 最大发送频率
    public int MaxSendRateSerialize = 30;
    // 基础延迟
    public float BaseDelay = 0.3f;

    // 外推补偿的无敌帧值
    public float ExtrapolationLerpModulus = 10;

    // 游戏断开重连时间 第一次再(n)s后尝试重连 不成功提示玩家断线
    public int FirstReconnectTime = 3;

    // 断线重连 第二次重试
    public int SecondReconnectTime = 1;

    // 回放放大系数
    public float PlayBackModulus = 4f;

    // 回放速度 限制条件
    public Threshold PlayBackPingThreshold = new Threshold(0.1f, 2f);

    // 插值平滑时间
    public float InterpolationDelaySmoothTime = 1f;
    // 插值正常大倍数范围（1.5 = baseDelay * 1.5f）
    public float InterpolationLerpValue = 0.5f;

    public bool CrcCheckEnabled = true;

    // 1个人的情况下 模拟装置发送频率
    public int OnePlayerSendRate = 10;

    // 多少时间 必须强制发送完全数据
    public float FullSerializeAtLeast = 1;

    public byte SerializeChannel = 0;
    public bool SerializeEncrypt = false;
    public bool SerializeReliability = true;

    /// <summary>
    /// Maps a ping value to a serialize send rate, with keys rising from 100 to 500 and rates from
    /// 8 to 20; these defaults stay below SendRate and MaxSendRateSerialize of 30.
    /// </summary>
    public IntIntDictionary SendRateSerializeOfPing = new IntIntDictionary()
    {
        { 100, 8 },
        { 150, 10 },
        { 200, 12 },
        { 300, 15 },
        { 500, 20 },
    };

    public static Func<string, PhotonParams> ScriptableConfigLoader;

    public static PhotonParams GetParams()
    {
        return ScriptableConfigLoader("PhotonParams");
    }
}
