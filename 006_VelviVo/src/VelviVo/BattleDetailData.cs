/*
 * Builds one player's per-battle record from a deserialized dictionary that uses short keys. It
 * reads identity, team and camp, the PVE totals, and the PVP cannon and missile figures. It also
 * reads optional lists of premium ids and equipment names. Hp is not read here;
 * PopPage_BattleDetail sets it afterwards in champions mode.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix;

namespace VelviVo
{
public class BattleDetailData
{
    public int PlayerId;
    public int Level;
    public string NickName;
    public int TeamId;
    public string TeamName;
    public string TeamAvatar;
    public bool IsAi;
    public int Camp; //1红 2蓝
    public int TotalDamage; //总伤害
    public int TotalDamageReceived; //总伤害承受
    public int DeadCount; //死亡
    public int KillCount; //击杀
    public int Assist { get; set; } //助攻

    public int CannonDamageReceived { get; set; } //超级炮伤害承受
    public float CannonHitRate { get; set; } //超级炮命中
    public int CannonTotalDamage { get; set; } //超级炮伤害
    public int MissileDamageReceived { get; set; } //导弹伤害承受
    public float MissileHitRate { get; set; } //导弹命中

    public int MissileTotalDamage { get; set; } //导弹伤害

    public bool IsSpectator { get; set; } //是否观战

    public List<int> Premiums;
    public List<string> Equips;
    /// <summary>
    /// Not filled by the constructor; stays 0 unless a caller assigns it after construction.
    /// </summary>
    public float Hp;
    public string PlayerAvatar;
    public int PlayerType;

    /// <summary>
    /// obj must be a Dictionary&lt;string, object&gt;, otherwise the cast throws
    /// InvalidCastException.
    /// </summary>
    public BattleDetailData(object obj)
    {
        Dictionary<string, object> data = (Dictionary<string, object>)obj;
        // The player id comes from "id" when that key exists, and falls back to "_id" otherwise.
        PlayerId = data.ContainsKey("id") ? data.TryGetInt("id") : data.TryGetInt("_id");
        Level = data.TryGetInt("_lv");
        NickName = data.TryGetString("_nm");
        TeamId = data.TryGetInt("tid");
        TeamName = data.TryGetString("tn");
        TeamAvatar = data.TryGetString("ta");
        // Only an "ai" value of exactly 1 counts as AI; any other value gives false.
        IsAi = data.TryGetInt("ai") == 1;
        Camp = data.TryGetInt("c");
        //---------------------PVE数据----------------------
        TotalDamage = data.TryGetInt("_td");
        TotalDamageReceived = data.TryGetInt("_tdr");
        DeadCount = data.TryGetInt("_dc");
        KillCount = data.TryGetInt("_kc");
        PlayerAvatar = data.TryGetString("pa");
        PlayerType = data.TryGetInt("_pt");
        
        
        //----------------------官方PVP数据--------------------------
        Assist = data.TryGetInt("_ast");
        CannonTotalDamage = data.TryGetInt("_ctd");
        CannonHitRate = data.TryGetFloat("_chr");
        MissileTotalDamage = data.TryGetInt("_mtd");
        MissileHitRate = data.TryGetFloat("_mhr");
        CannonDamageReceived = data.TryGetInt("_ctdr");
        MissileDamageReceived = data.TryGetInt("_mtdr");

        var prototypes = data.TryGetList("_pr");
        if (prototypes != null)
        {
            // Each element goes through ToString and int.Parse, so any boxed numeric type works (a
            // long 7 becomes "7", then 7). A non-numeric element throws FormatException. Premiums
            // stays null when "_pr" is absent.
            Premiums = prototypes.Select(a => int.Parse(a.ToString())).ToList();
        }
        var mysteries = data.TryGetList("_eq");
        if (mysteries != null)
        {
            // Each element is cast directly, so a non-string element throws InvalidCastException.
            // Equips stays null when "_eq" is absent, and BattleDetailItem treats null as no
            // icons.
            Equips = mysteries.Select(a => (string) a).ToList();
        }
    }
}
}
