/// <summary>
/// Common damage record. Each subclass sets its own DamageSource in its constructor.
/// </summary>
public class DamageData
{
    //鉴伤名称
    public byte HashCode;
    //伤害值，如果伤害来自导弹、炸弹，是经过其目标减免的伤害值
    public float Damage;
    //伤害来源
    public byte DamageSource;
    //开炮时间
    public float ClientTime;          //开炮时间存 CheatCheckTable 用于检验时间合理性
    //伤害来源死亡次数
    public byte DieCount;
    //攻击者
    public byte AttackerHashCode;
    //狂暴伤害减免系数[0, 1]
    public float DamageReduce;
    //暴击系数
    public float CritMultiplier;
    //下一次发伤害的时间，为服务器使用
    public float NextSendTime;
}
