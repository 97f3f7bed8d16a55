/*
 * Holds the display values for one round row of a champions battle record list. Each public
 * property reads and writes its own Property<T> instance, and the doc comment on each property
 * names the scene node it is bound to. The record popup gets rows by index from its BattleList
 * collection and fills each one from one server record per round. The class has no logic of its
 * own, so every formatting and selection rule lives in that popup's Refresh.
 */
using UIBinding;

namespace VelviVo
{
    /// <summary>
    /// 属性绑定冠军回合记录条目上下文对象
    /// <para>对应场景节点: ChampionsBattleRecordItem</para>
    /// </summary>
    public class ChampionsBattleRecordItem : ItemContext
    {
        /// <summary>
        /// Each property below wraps exactly one of these readonly fields, created inline so that
        /// no getter or setter can meet a null holder. Adding a displayed value means adding a
        /// field here and a property that forwards to it.
        /// </summary>
        private readonly Property<string> _privateRoundNumProperty = new Property<string>();
        private readonly Property<string> _privateScoreProperty = new Property<string>();
        private readonly Property<string> _privateAttackerPlaneProperty = new Property<string>();
        private readonly Property<int> _privateDefenderScoreProperty = new Property<int>();
        private readonly Property<string> _privateDefenderPlaneProperty = new Property<string>();
        private readonly Property<int> _privateAttackerScoreProperty = new Property<int>();
        private readonly Property<string> _privateAttackerPlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateAttackerCannonIconProperty = new Property<string>();
        private readonly Property<string> _privateAttackerCannonNameProperty = new Property<string>();
        private readonly Property<string> _privateAttackerMissileIconProperty = new Property<string>();
        private readonly Property<string> _privateAttackerMissileNameProperty = new Property<string>();
        private readonly Property<string> _privateDefenderMissileIconProperty = new Property<string>();
        private readonly Property<string> _privateDefenderMissileNameProperty = new Property<string>();
        private readonly Property<string> _privateDefenderCannonIconProperty = new Property<string>();
        private readonly Property<string> _privateDefenderCannonNameProperty = new Property<string>();
        private readonly Property<string> _privateDefenderPlaneNameProperty = new Property<string>();
        private readonly Property<bool> _privateAttackerWinProperty = new Property<bool>();
        private readonly Property<bool> _privateDefenderWinProperty = new Property<bool>();
        private readonly Property<string> _privateDefenderEmptyTipsProperty = new Property<string>();
        private readonly Property<string> _privateAttackerEmptyTipsProperty = new Property<string>();
        
        /// <summary>
        /// 回合
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / Round2 (TextMeshProUGUI)</para>
        /// </summary>
        public string RoundNum
        {
            // Refresh fills this from the localized BattleRound text with the row's one-based
            // position, so the first record in the list passes 1 and the fourth passes 4.
            get { return _privateRoundNumProperty.GetValue(); }
            set { _privateRoundNumProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 得分
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / Score (TextMeshProUGUI)</para>
        /// </summary>
        public string Score
        {
            // Unlike the int AttackerScore and DefenderScore, this is preformatted text. Refresh
            // writes it from the same record as defender score, a colon, then attacker score, so
            // DefenderScore 3 and AttackerScore 1 show as 3:1.
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 飞机ID
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / PlaneId (CLImageScript)</para>
        /// </summary>
        public string AttackerPlane
        {
            // Receives the raw plane string from the record even when it is empty. An empty value
            // is what Refresh treats as the side having given up, and in that case the plane name,
            // cannon and missile properties of this side are not written.
            get { return _privateAttackerPlaneProperty.GetValue(); }
            set { _privateAttackerPlaneProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 积分
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / Score (TextMeshProUGUI)</para>
        /// </summary>
        public int DefenderScore
        {
            // Set from the record's DefenderScore through GetInt, separately from the combined
            // Score text. The two displays agree because Refresh writes both from the same record.
            get { return _privateDefenderScoreProperty.GetValue(); }
            set { _privateDefenderScoreProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 飞机
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / PlaneId (CLImageScript)</para>
        /// </summary>
        public string DefenderPlane
        {
            // Follows the same rule as AttackerPlane: it is written every time, and an empty
            // string skips the name and weapon writes for the defender side.
            get { return _privateDefenderPlaneProperty.GetValue(); }
            set { _privateDefenderPlaneProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 积分
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / Score (TextMeshProUGUI)</para>
        /// </summary>
        public int AttackerScore
        {
            get { return _privateAttackerScoreProperty.GetValue(); }
            set { _privateAttackerScoreProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 飞机名
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / PlaneName (TextMeshProUGUI)</para>
        /// </summary>
        public string AttackerPlaneName
        {
            // Localized from AttackerPlane through LocalizeUtils.GetPlaneName, and written only
            // when that plane string is non-empty.
            get { return _privateAttackerPlaneNameProperty.GetValue(); }
            set { _privateAttackerPlaneNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 火炮图标
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / Cannon/PlaneCannonId (CLImageScript)</para>
        /// </summary>
        public string AttackerCannonIcon
        {
            // Sprite from UIDataUtils.GetWeaponSprite for the record's AttackerCannon entry.
            // AttackerCannonName comes from the same entry through LocalizeUtils.GetWeaponName, so
            // icon and label are always derived from one key.
            get { return _privateAttackerCannonIconProperty.GetValue(); }
            set { _privateAttackerCannonIconProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 火炮名
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / Cannon/Name (TextMeshProUGUI)</para>
        /// </summary>
        public string AttackerCannonName
        {
            get { return _privateAttackerCannonNameProperty.GetValue(); }
            set { _privateAttackerCannonNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 导弹图标
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / Missile/PlaneMissileId2 (CLImageScript)</para>
        /// </summary>
        public string AttackerMissileIcon
        {
            // Paired with AttackerMissileName the same way: both come from the record's
            // AttackerMissile entry.
            get { return _privateAttackerMissileIconProperty.GetValue(); }
            set { _privateAttackerMissileIconProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 导弹名
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / Missile/Name (TextMeshProUGUI)</para>
        /// </summary>
        public string AttackerMissileName
        {
            get { return _privateAttackerMissileNameProperty.GetValue(); }
            set { _privateAttackerMissileNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 导弹图标
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / Missile/PlaneMissileId (CLImageScript)</para>
        /// </summary>
        public string DefenderMissileIcon
        {
            // Derived from the record's DefenderMissile entry, and written only when DefenderPlane
            // is non-empty.
            get { return _privateDefenderMissileIconProperty.GetValue(); }
            set { _privateDefenderMissileIconProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 导弹名
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / Missile/Name (TextMeshProUGUI)</para>
        /// </summary>
        public string DefenderMissileName
        {
            get { return _privateDefenderMissileNameProperty.GetValue(); }
            set { _privateDefenderMissileNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 火炮图标
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / Cannon/PlaneCannonId (CLImageScript)</para>
        /// </summary>
        public string DefenderCannonIcon
        {
            // Derived from the record's DefenderCannon entry, under the same non-empty
            // DefenderPlane condition.
            get { return _privateDefenderCannonIconProperty.GetValue(); }
            set { _privateDefenderCannonIconProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 火炮名
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / Cannon/Name (TextMeshProUGUI)</para>
        /// </summary>
        public string DefenderCannonName
        {
            get { return _privateDefenderCannonNameProperty.GetValue(); }
            set { _privateDefenderCannonNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 飞机名
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / PlaneName (TextMeshProUGUI)</para>
        /// </summary>
        public string DefenderPlaneName
        {
            get { return _privateDefenderPlaneNameProperty.GetValue(); }
            set { _privateDefenderPlaneNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 对象显隐
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerWinning</para>
        /// </summary>
        public bool AttackerWin
        {
            // Toggles the AttackerWinning node. Refresh sets it only when the record's Winner is
            // positive and equals AttackerId, so a Winner of 0 leaves both this and DefenderWin
            // false for that row.
            get { return _privateAttackerWinProperty.GetValue(); }
            set { _privateAttackerWinProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 对象显隐
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderWinning</para>
        /// </summary>
        public bool DefenderWin
        {
            // Counterpart to AttackerWin. Both compare the same Winner value against different
            // ids, so at most one is true unless a record carries equal attacker and defender ids.
            get { return _privateDefenderWinProperty.GetValue(); }
            set { _privateDefenderWinProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 无对手出现
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / DefenderInfo (CLButtonScript) / Empty/NoOpponent2 (TextMeshProUGUI)</para>
        /// </summary>
        public string DefenderEmptyTips
        {
            // Refresh chooses this in a fixed order. DefenderId 0 gives the NoPlayerShowUp text;
            // otherwise an empty DefenderPlane gives GiveUpMatch; otherwise it is the empty
            // string. For example, id 12 with an empty plane shows GiveUpMatch.
            get { return _privateDefenderEmptyTipsProperty.GetValue(); }
            set { _privateDefenderEmptyTipsProperty.SetValue(value); }
        }
        
        /// <summary>
        /// 无对手出现
        /// <para>对应节点对象: ChampionsBattleRecordItem(ItemContext) / AttackerInfo (CLButtonScript) / Empty/NoOpponent (TextMeshProUGUI)</para>
        /// </summary>
        public string AttackerEmptyTips
        {
            // Same rule on the attacker side. The id test comes first, so a record with AttackerId
            // 0 shows NoPlayerShowUp even if it also has no plane.
            get { return _privateAttackerEmptyTipsProperty.GetValue(); }
            set { _privateAttackerEmptyTipsProperty.SetValue(value); }
        }
    }
}
