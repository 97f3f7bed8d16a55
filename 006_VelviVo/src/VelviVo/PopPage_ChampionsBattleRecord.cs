/*
 * Shows the round-by-round record of one champions group battle in a popup: a header with both
 * players' avatars, names, win and defeat marks and a total score, above a list of round rows.
 * OnBringIn reads its parameters and blanks the header, then either reuses the cached record list
 * or requests it through ChampionsLeagueProfile.GetBattleRecord. Both paths end in Refresh, which
 * turns each record dictionary into a ChampionsBattleRecordItem and builds the header from the
 * first positive ids it meets. The cached list, sync fields and Group persist between openings of
 * the same page instance.
 */
using System.Collections.Generic;
using System.Linq;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    /// <summary>
    /// 属性绑定冠军战回合记录弹窗上下文对象
    /// <para>对应场景节点: PopPage_ChampionsBattleRecord</para>
    /// </summary>
    public class PopPage_ChampionsBattleRecord : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateAttackerAvatarProperty = new Property<string>();
        private readonly Property<bool> _privateAttackerLosedProperty = new Property<bool>();
        private readonly Property<string> _privateAttackerNameProperty = new Property<string>();
        private readonly Property<bool> _privateAttackerWinProperty = new Property<bool>();
        private readonly Property<string> _privateDefenderAvatarProperty = new Property<string>();
        private readonly Property<bool> _privateDefenderLosedProperty = new Property<bool>();
        private readonly Property<string> _privateDefenderNameProperty = new Property<string>();
        private readonly Property<bool> _privateDefenderWinProperty = new Property<bool>();
        private readonly Property<string> _privateScoreProperty = new Property<string>();
        private readonly Collection<ChampionsBattleRecordItem> _privateBattleList = new Collection<ChampionsBattleRecordItem>();

        /// <summary>
        /// 标题
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/TitleBackSection/TitleText (TextMeshProUGUI)</para>
        /// </summary>
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        /// <summary>
        /// 攻方头像
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerA/A1/Photo (CLImageScript)</para>
        /// </summary>
        public string AttackerAvatar
        {
            get { return _privateAttackerAvatarProperty.GetValue(); }
            set { _privateAttackerAvatarProperty.SetValue(value); }
        }

        /// <summary>
        /// 被击败
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerA/Avatar/Defeated</para>
        /// </summary>
        public bool AttackerLosed
        {
            get { return _privateAttackerLosedProperty.GetValue(); }
            set { _privateAttackerLosedProperty.SetValue(value); }
        }

        /// <summary>
        /// 玩家名
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerA/Name/NameText (TextMeshProUGUI)</para>
        /// </summary>
        public string AttackerName
        {
            get { return _privateAttackerNameProperty.GetValue(); }
            set { _privateAttackerNameProperty.SetValue(value); }
        }

        /// <summary>
        /// 胜利
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerA/Status/Winning</para>
        /// </summary>
        public bool AttackerWin
        {
            get { return _privateAttackerWinProperty.GetValue(); }
            set { _privateAttackerWinProperty.SetValue(value); }
        }

        /// <summary>
        /// 头像
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerB/A1/Photo (CLImageScript)</para>
        /// </summary>
        public string DefenderAvatar
        {
            get { return _privateDefenderAvatarProperty.GetValue(); }
            set { _privateDefenderAvatarProperty.SetValue(value); }
        }

        /// <summary>
        /// 被击败
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerB/Avatar/Defeated</para>
        /// </summary>
        public bool DefenderLosed
        {
            get { return _privateDefenderLosedProperty.GetValue(); }
            set { _privateDefenderLosedProperty.SetValue(value); }
        }

        /// <summary>
        /// 玩家名
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerB/Name/NameText (TextMeshProUGUI)</para>
        /// </summary>
        public string DefenderName
        {
            get { return _privateDefenderNameProperty.GetValue(); }
            set { _privateDefenderNameProperty.SetValue(value); }
        }

        /// <summary>
        /// 胜利
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/PlayerB/Win/Winning</para>
        /// </summary>
        public bool DefenderWin
        {
            get { return _privateDefenderWinProperty.GetValue(); }
            set { _privateDefenderWinProperty.SetValue(value); }
        }

        /// <summary>
        /// 积分
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/Info/Score/Score (TextMeshProUGUI)</para>
        /// </summary>
        public string Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }

        /// <summary>
        /// 战斗回合
        /// <para>对应节点对象: PopPage_ChampionsBattleRecord(AbstractPage) / Frame/Content/TheData/Data/Content</para>
        /// </summary>
        public Collection<ChampionsBattleRecordItem> BattleList
        {
            get { return _privateBattleList; }
        }
        
        public override void OnCreate()
        {
            // Set once in OnCreate. Unlike the other header values, OnBringIn does not reset it.
            Title = LanguageManager.GetValue("BattleRecord").ToTitleUpper();
        }

        /// <summary>
        /// Raw list from the server response, one Dictionary&lt;string, object&gt; per round. It is
        /// kept across openings and replaced only when a response carries a ChampionsBattleRecord
        /// list.
        /// </summary>
        private List<object> ChampionsBattleRecord; // 数据
        /// <summary>
        /// Set by Refresh once a fourth record (index 3) has been processed. While it is true and
        /// the battle id is unchanged, OnBringIn reuses the cached list whatever its age.
        /// </summary>
        private bool AreadySyncAfterBattle3End = false; // 第三场完赛，已经执行过刷新
        /// <summary>
        /// Compared with the server timestamp in OnBringIn. A difference under 30 lets the cached
        /// list be reused for the same battle.
        /// </summary>
        private int lastSyncTime = 0; // 上次同步时间
        /// <summary>
        /// Winner id passed by the opener, defaulting to 0. Refresh compares it with the header ids
        /// and treats 0 on a finished battle as a draw.
        /// </summary>
        private int WinnerByAvatarModel = 0; // 胜者的Model
        /// <summary>
        /// Group.BattleId that the cache belongs to. Both reuse checks require it to match, so
        /// opening the page for a different battle always issues a new request.
        /// </summary>
        private int syncBattleId = 0; // 上次同步Battle数据时的BattleId,排除查看别人的BattleId的请求

        public override void OnBringIn()
        {
            // battleIds goes to the request unchanged. group must be present, because both reuse
            // checks and Refresh dereference Group.
            var battleIds = Param.Get<List<int>>("battleIds");
            Group = Param.Get<CLGroup>("group");
            WinnerByAvatarModel = Param.Get("winnerByAvatarModel", 0);
            
            // This passes 0 here, and Refresh passes the record count at its end; these are the
            // only two sizing calls on BattleList. Rows themselves are fetched by index through
            // UIBindingHelper.GetItem.
            PageHepler.RemoveMoreoutItem(0, BattleList);

            // Header avatars and names are blanked, so while a request is pending the previous
            // battle's players are not shown.
            AttackerAvatar = "";
            DefenderAvatar = "";
            AttackerName = "";
            DefenderName = "";

            // First reuse path: the data is cached, the battle is the same, and less than 30 has
            // passed between lastSyncTime and the server timestamp.
            if (ChampionsBattleRecord != null && TimeManager.Inst.ServerTimestamp - lastSyncTime < 30 &&
                syncBattleId == Group.BattleId)
            {
                Refresh();
                return;
            }
            
            // Second reuse path: once an earlier Refresh has reached a fourth record, the same
            // battle is shown from cache without any age check.
            if (AreadySyncAfterBattle3End && ChampionsBattleRecord != null && syncBattleId == Group.BattleId)
            {
                Refresh();
                return;
            }
            
            // Recorded before the request, so the reuse checks on a later opening compare against
            // this battle. The flag is cleared, so a new list must reach index 3 again before the
            // age check can be skipped.
            syncBattleId = Group.BattleId;
            AreadySyncAfterBattle3End = false;
            // 点击查看战斗详情
            ProfileMgr.ChampionsLeagueProfile.GetBattleRecord(battleIds, 
                (t) => {
                    // The callback acts only when the response has a ChampionsBattleRecord entry
                    // that is a List<object>. Otherwise the cached list and the blank header stay
                    // as they are.
                    if (t.ContainsKey("ChampionsBattleRecord")) {
                        var record = t["ChampionsBattleRecord"] as List<object>;
                        if (record != null) {
                            ChampionsBattleRecord = record;
                            Refresh();
                        }
                    }
                }
             );
        }

        private void Refresh() {
            var attackerAvatar = "";
            var attackerName = "";
            int attackerId = -1;
            var defenderAvatar = "";
            var defenderName = "";
            int defenderId = -1;

            int defenderTotalScore = 0;
            int attackerTotalScore = 0;
            bool inverse;
            // The header total comes from Group, not from summing the rounds below. With a
            // defender total of 2 and an attacker total of 1, Score reads 2:1.
            Group.GetDefenderScore2AttackerScoreIn3Group(out defenderTotalScore, out attackerTotalScore, out inverse);
            Score = defenderTotalScore + ":" + attackerTotalScore;
            for (int i = 0; i < ChampionsBattleRecord.Count; i++) {
                // The string keys read below must exist, because the dictionary indexer throws on
                // a missing key. The plane values must also be non-null for ToString.
                var record = ChampionsBattleRecord[i] as Dictionary<string, object>;
                
                int DefenderId = record.GetInt("DefenderId");
                var DefenderPlane = record["DefenderPlane"].ToString();
                int DefenderScore = record.GetInt("DefenderScore");

                string defenderCode;
                PlaneCodeMgr.GetRealPlaneCode(DefenderPlane, out defenderCode);
                
                int AttackerId = record.GetInt("AttackerId");
                var AttackerPlane = record["AttackerPlane"].ToString();
                int AttackerScore = record.GetInt("AttackerScore");
                int Winner = record.GetInt("Winner");
                
                string attackerCode;
                PlaneCodeMgr.GetRealPlaneCode(AttackerPlane, out attackerCode);
                // Row i of BattleList is fetched by index, so round i of the record always fills
                // row i.
                ChampionsBattleRecordItem item = UIBindingHelper.GetItem<ChampionsBattleRecordItem>(i, BattleList);
                // Only the first positive id on each side feeds the header. With AttackerId values
                // 0, 17, 17 across rounds, the header shows player 17; if no id is positive,
                // attackerId stays -1.
                if (AttackerId > 0 && attackerId == -1) {
                    attackerAvatar = UIDataUtils.GetAvatarSprite(CLGroupMgr.Inst.GetPlayerAvatar(AttackerId));
                    attackerName = CLGroupMgr.Inst.GetPlayerName(AttackerId);
                    attackerId = AttackerId;
                }
                
                if (DefenderId > 0 && defenderId == -1) {
                    defenderAvatar = UIDataUtils.GetAvatarSprite(CLGroupMgr.Inst.GetPlayerAvatar(DefenderId));
                    defenderName = CLGroupMgr.Inst.GetPlayerName(DefenderId);
                    defenderId = DefenderId;
                }
                    
                item.Score = DefenderScore + ":" + AttackerScore;
                // Round numbers are one-based: i is 0 for the first record, so BattleRound
                // receives 1.
                item.RoundNum = LanguageManager.GetValue("BattleRound", i + 1);
                item.AttackerPlane = AttackerPlane;
                // Cannon and missile keys are read only for a non-empty plane, so a record for a
                // side with no plane need not carry them.
                if (!string.IsNullOrEmpty(AttackerPlane)) {
                    item.AttackerPlaneName = LocalizeUtils.GetPlaneName(AttackerPlane);
                    var AttackerCannon = record["AttackerCannon"].ToString();
                    item.AttackerCannonIcon = UIDataUtils.GetWeaponSprite(AttackerCannon);
                    item.AttackerCannonName = LocalizeUtils.GetWeaponName(AttackerCannon);
                    var AttackerMissile = record["AttackerMissile"].ToString();
                    item.AttackerMissileIcon = UIDataUtils.GetWeaponSprite(AttackerMissile);
                    item.AttackerMissileName = LocalizeUtils.GetWeaponName(AttackerMissile);
                }
                item.AttackerScore = AttackerScore;
                item.AttackerEmptyTips = AttackerId == 0 ? LanguageManager.GetValue("NoPlayerShowUp") : (string.IsNullOrEmpty(AttackerPlane)? LanguageManager.GetValue("GiveUpMatch") : "");
                
                item.DefenderPlane = DefenderPlane;
                if (!string.IsNullOrEmpty(DefenderPlane)) {
                    item.DefenderPlaneName = LocalizeUtils.GetPlaneName(DefenderPlane);
                    var DefenderCannon = record["DefenderCannon"].ToString();
                    item.DefenderCannonIcon = UIDataUtils.GetWeaponSprite(DefenderCannon);
                    item.DefenderCannonName = LocalizeUtils.GetWeaponName(DefenderCannon);
                    var DefenderMissile = record["DefenderMissile"].ToString();
                    item.DefenderMissileIcon = UIDataUtils.GetWeaponSprite(DefenderMissile);
                    item.DefenderMissileName = LocalizeUtils.GetWeaponName(DefenderMissile);
                }
                item.DefenderScore = DefenderScore;
                item.DefenderEmptyTips = DefenderId == 0 ?  LanguageManager.GetValue("NoPlayerShowUp") : (string.IsNullOrEmpty(DefenderPlane) ? LanguageManager.GetValue("GiveUpMatch") : "");
                
                // A Winner of 0 marks neither side, and a positive Winner equal to neither id also
                // marks neither.
                item.AttackerWin = Winner > 0 && Winner == AttackerId;
                item.DefenderWin = Winner > 0 && Winner == DefenderId;
                // The flag needs a fourth record. The break after index 3 caps the loop, so at
                // most four rows are filled even when the list is longer.
                if (i == 3) {
                    AreadySyncAfterBattle3End = true;
                }
                if (i >= 3) {
                    break;
                }
            }
            AttackerAvatar = attackerAvatar;
            // An empty name falls back by id. An attackerId still at -1, meaning no positive id
            // was seen, gives NoPlayerShowUp; a positive id whose name lookup returned empty gives
            // GiveUpMatch.
            AttackerName = string.IsNullOrEmpty(attackerName) 
                ? (attackerId <= 0 ? LanguageManager.GetValue("NoPlayerShowUp") : LanguageManager.GetValue("GiveUpMatch")) 
                : attackerName;
            // attackerId is either -1 or a positive id, so with the default winner 0 this is
            // false. It is true only when the opener passed this player's id.
            AttackerWin = WinnerByAvatarModel == attackerId;
            // Defeat is shown only when a winner is known, it is not this side, and the other side
            // actually appeared in some record.
            AttackerLosed = WinnerByAvatarModel > 0 && WinnerByAvatarModel != attackerId && defenderId > 0;
            DefenderAvatar = defenderAvatar;
            DefenderName = string.IsNullOrEmpty(defenderName) 
                ? (defenderId <= 0 ? LanguageManager.GetValue("NoPlayerShowUp") : LanguageManager.GetValue("GiveUpMatch")) 
                : defenderName;
            DefenderWin = WinnerByAvatarModel == defenderId;
            DefenderLosed = WinnerByAvatarModel > 0 && WinnerByAvatarModel != defenderId && attackerId > 0;
            // A finished battle with no winner id marks both sides defeated, overriding the two
            // Losed values set above.
            if (Group.IsBattleFinished && WinnerByAvatarModel == 0) { // 平局
                DefenderLosed = true;
                AttackerLosed = true;
            }

            // Passed the full record count after the rows are filled, mirroring the 0 passed in
            // OnBringIn.
            PageHepler.RemoveMoreoutItem(ChampionsBattleRecord.Count, BattleList);
        }

        /// <summary>
        /// Assigned from the page parameters in OnBringIn, and read by both reuse checks and by
        /// Refresh for the total score and the finished state.
        /// </summary>
        private CLGroup Group;
    }
}
