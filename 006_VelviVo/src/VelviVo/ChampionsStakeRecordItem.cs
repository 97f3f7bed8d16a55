using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DG.Tweening;
using Dravinix.Realtime;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

namespace VelviVo
{
    public class ChampionsStakeRecordItem : UIBinding.ItemContext
    {
        /// <summary>
        /// 押注标题
        /// </summary>
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Type { get { return _privateTypeProperty.GetValue(); } set { _privateTypeProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateTypeProperty = new UIBinding.Property<string>();

        public string BtnState { get { return _privateBtnStateProperty.GetValue(); } set { _privateBtnStateProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateBtnStateProperty = new UIBinding.Property<string>();

        public int StakeGold { get { return _privateStakeGoldProperty.GetValue(); } set { _privateStakeGoldProperty.SetValue(value); } }
        private readonly UIBinding.Property<int> _privateStakeGoldProperty = new UIBinding.Property<int>();

        /// <summary>
        /// 攻击方头像
        /// </summary>
        public string AttackerAvatar { get { return _privateAttackerAvatarProperty.GetValue(); } set { _privateAttackerAvatarProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateAttackerAvatarProperty = new UIBinding.Property<string>();

        public bool AttackerWin { get { return _privateAttackerWinProperty.GetValue(); } set { _privateAttackerWinProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateAttackerWinProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// 攻击方名称
        /// </summary>
        public string AttackerName { get { return _privateAttackerNameProperty.GetValue(); } set { _privateAttackerNameProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateAttackerNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 防守方头像
        /// </summary>
        public string DefenderAvatar { get { return _privateDefenderAvatarProperty.GetValue(); } set { _privateDefenderAvatarProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateDefenderAvatarProperty = new UIBinding.Property<string>();
        /// <summary>
        /// 防守方名称
        /// </summary>
        public string DefenderName { get { return _privateDefenderNameProperty.GetValue(); } set { _privateDefenderNameProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateDefenderNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 防守方是否获胜
        /// </summary>
        public bool DefenderWin { get { return _privateDefenderWinProperty.GetValue(); } set { _privateDefenderWinProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateDefenderWinProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// 结果
        /// </summary>
        public string Result { get { return _privateResultProperty.GetValue(); } set { _privateResultProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateResultProperty = new UIBinding.Property<string>();

        public bool IsRankOneStake { get { return _privateIsRankOneStakeProperty.GetValue(); } set { _privateIsRankOneStakeProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateIsRankOneStakeProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// 是否猜得队伍1
        /// </summary>
        public bool StakedDefender { get { return _privateStakedDefenderProperty.GetValue(); } set { _privateStakedDefenderProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateStakedDefenderProperty = new UIBinding.Property<bool>();
        /// <summary>
        /// 是否猜得队伍2
        /// </summary>
        public bool StakedAttacker { get { return _privateStakedAttackerProperty.GetValue(); } set { _privateStakedAttackerProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateStakedAttackerProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// 押注状态 0 所有人未开奖 1 自己开奖 2 所有人开奖
        /// </summary>
        public int StakeState { get { return _privateStakeStateProperty.GetValue(); } set { _privateStakeStateProperty.SetValue(value); } }
        private readonly UIBinding.Property<int> _privateStakeStateProperty = new UIBinding.Property<int>();

        public ChampionsLeagueStake Stake;
        public int AttackerId;
        public int DefenderId;

        public void OnTapReceive()
        {
            if(Stake.RecvState == ChampionsLeagueStakeRecvStateType.Received)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("RewardsReceived"));
                return;
            }
            if(Stake.ResultType == ChampionsLeagueStakeResultType.StakePlayerWin || Stake.ResultType == ChampionsLeagueStakeResultType.DefaultStakeTypeWin)
            {
                ProfileMgr.ChampionsLeagueProfile.ReceiveStakeResult(Stake.SqlId);
            }
        }

        public void OnTapAttacker()
        {
            if (Stake == null)
                return;
            if(AttackerId == 0)
                return;
            if(AttackerId == Singleton<UserProfile>.Inst.PlayerId)
                return;
            BubbleManager.Inst.Show("ChampionsRankBubble", BubbleDirection.Up, PageParam.Hash("alias", CLGroupMgr.Inst.GetPlayerName(AttackerId), "playerId", AttackerId, "teamId", CLGroupMgr.Inst.GetPlayerTeamId(AttackerId), "posOffset", Vector2.zero));
        }

        public void OnTapDefender()
        {
            if (Stake == null)
                return;
            if(DefenderId == 0)
                return;
            if(DefenderId == Singleton<UserProfile>.Inst.PlayerId)
                return;
            BubbleManager.Inst.Show("ChampionsRankBubble", BubbleDirection.Up, PageParam.Hash("alias", CLGroupMgr.Inst.GetPlayerName(DefenderId), "playerId", DefenderId, "teamId", CLGroupMgr.Inst.GetPlayerTeamId(DefenderId), "posOffset", Vector2.zero));
        }
    }
}
