/*
 * Collects the battle palette as public static Color fields, each built from 0–255 byte channels
 * through Color32. The fields are not readonly, so a write anywhere changes the colour for every
 * later reader.
 */
using UnityEngine;

public static class BattleColorUtility
{

    /// <summary>
    /// Color32 converts implicitly to Color by dividing each channel by 255, so (50, 129, 190, 255)
    /// becomes about (0.196, 0.506, 0.745, 1).
    /// </summary>
    public static Color MateAliveColor = new Color32(50, 129, 190, 255);            //团队我方（存活），亮 - 头顶 UI 正常；炮镜内标记，与图标区分
    public static Color MateDeadColor = new Color32(25, 125, 140, 255);             //团队我方（死亡），暗 - 头顶 UI：半透明

    public static Color GroupMateAliveColor = new Color32(0, 230, 190, 255);        //组队我方（存活），（头顶 UI）
    public static Color GroupMateDeadColor = new Color32(0, 143, 118, 255);         //组队我方（死亡），（头顶 UI）

    public static Color EnemyAliveColor = new Color32(222, 102, 102, 255);          //敌方（存活），亮
    /// <summary>
    /// Alpha 180 gives about 0.71 opacity; it is the only alive or dead team colour here with alpha
    /// below 255.
    /// </summary>
    public static Color EnemyDeadColor = new Color32(165, 40, 30, 180);             //敌方（死亡），暗 - 头顶 UI：半透明
    
    public static Color NeutralColor = new Color32(250, 225, 65, 255);              //区域占领点/夺旗点及附属区域（占领中/已占领）

    public static Color BounceColor = new Color32(196, 196, 196, 255);              //子弹碰撞

    public static Color DamageFromMeColor = new Color32(243, 230, 76, 255);         //来源于我的伤害
    public static Color DamageFromMateColor = new Color32(255, 125, 72, 255);       //来源于队友的伤害


    public static Color MySelfAliveColor = new Color32(106, 147, 29, 255);          //自己

    public static Color MySelfDeadColor = new Color32(107, 134, 12, 255);           //自己

    public static Color GrayColor = new Color32(128, 128, 128, 255);                //战旗置灰颜色

    public static Color SpecialDamageColor = new Color32(255, 75, 55, 255); // 头顶玩家名称颜色


    /// <summary>
    /// Mate and self outlines share the value (0, 124, 6), so a flag carrier on the player's side
    /// gets the same outline whether it is the player or a teammate.
    /// </summary>
    public static Color MateCarryFlagOutLineColor = new Color32(0, 124, 6, 255);
    public static Color SelfCarryFlagOutLineColor = new Color32(0, 124, 6, 255);
    public static Color EnemyCarryFlagOutLineColor = new Color32(127, 7, 233, 255);

    public static Color LoadingItemTextColor_Me = new Color32(175, 227, 117, 255);    // 载具自己点名称颜色
    /// <summary>
    /// Alpha 160 gives about 0.63 opacity, dimming other players' names against the opaque colour
    /// used for the player's own name.
    /// </summary>
    public static Color LoadingItemTextColor_Other = new Color32(255, 255, 255, 160);    // 载具其他玩家名称颜色

    public static Color HpGreen = new Color32(48, 197, 48, 255);
}
