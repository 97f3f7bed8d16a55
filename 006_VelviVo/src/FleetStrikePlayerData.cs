/*
 * Serializable per-player record holding a player code, carrier score, a kill count, total damage,
 * update time and score.
 */
using System;

[Serializable]
public class FleetStrikePlayerData
{
    public byte playerCode;
    public byte carrierScore;
    public byte killShipIslandCnt_D;
    public float totalDamage;
    public int UpdateTime;
    public int Score;
}
