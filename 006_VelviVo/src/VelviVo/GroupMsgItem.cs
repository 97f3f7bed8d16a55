/*
 * Shows a group invitation inside a message list. SetUp copies a DisplayGroup into the inherited
 * message properties and the member counts. Update refreshes the elapsed-time text and whether
 * joining is possible. ClickButton tries to join and offers spectator entry if the first attempt
 * is answered with code 25.
 */
namespace VelviVo {
    using System;
    using DG.Tweening;
    using UIBinding;
    using UnityEngine;
    using Dravinix;
    using Dravinix.Realtime;

    public sealed class GroupMsgItem : TextMsgItem {
        
        /// <summary>
        /// Time.time of the last TimeInfo refresh. It starts at 0, so the first refresh happens
        /// once game time passes 0.5 seconds.
        /// </summary>
        float _lastUpdateTime;
        
        DisplayGroup _displayGroup;
        
        public bool CanJoin { get {return _privateCanJoinProperty.GetValue(); } set { _privateCanJoinProperty.SetValue(value); } }
        private readonly BoolProperty _privateCanJoinProperty = new BoolProperty();
        
        public string TimeInfo { get {return _privateTimeInfoProperty.GetValue(); } set { _privateTimeInfoProperty.SetValue(value); } }
        private readonly Property<string> _privateTimeInfoProperty = new Property<string>();
        
        public string BattleMembers { get {return _privateBattleMembersProperty.GetValue(); } set { _privateBattleMembersProperty.SetValue(value); } }
        private readonly Property<string> _privateBattleMembersProperty = new Property<string>();
        
        public string SpectatorMembers { get {return _privateSpectatorMembersProperty.GetValue(); } set { _privateSpectatorMembersProperty.SetValue(value); } }
        private readonly Property<string> _privateSpectatorMembersProperty = new Property<string>();
        
        public string PlaneStr { get {return _privatePlaneStrProperty.GetValue(); } set { _privatePlaneStrProperty.SetValue(value); } }
        private readonly Property<string> _privatePlaneStrProperty = new Property<string>();
        
        public bool HasSpectator { get {return _privateHasSpectatorProperty.GetValue(); } set { _privateHasSpectatorProperty.SetValue(value); } }
        private readonly BoolProperty _privateHasSpectatorProperty = new BoolProperty();
        
        public void ClickButton() {
            // Friendly battles skip the reputation check; other battles stop here if the check
            // fails.
            if (!_displayGroup.IsFriendlyBattle) {
                if (!PageHepler.CheckReputation()) {
                    return;
                }
            }
            GroupMgr.JoinGroupMatch(_displayGroup.Id, _displayGroup.GameMode, _displayGroup.ActMode, _displayGroup.Stage, Camp.None, false).OnCommandComplete(delegate (CommandResult t) {
                // On code 25 the player may confirm a second join that passes the creator's camp
                // and an extra 1. A code 24 on that retry shows a failure tip; other outcomes show
                // nothing here.
                if (t.Code == 25) {
                    DialogPage.Show("Tip", "JoinTeamAsSpectatorTip", String.Empty, "Cancel", null, "Ok", delegate {
                        GroupMgr.JoinGroupMatch(_displayGroup.Id, _displayGroup.GameMode, _displayGroup.ActMode, _displayGroup.Stage, _displayGroup.CreatorCamp, false, 1).OnCommandComplete(delegate (CommandResult a) {
                            if (a.Code == 24) {
                                MonoSingletonAC<TipsMgr>.Inst.Create("JoinRoomFailedTip1");
                            }
                        });
                    }, true, true, null, "H_BTN_Red_S");
                }
            });
        }
        
        public void SetUp(DisplayGroup group) {
            Visible = true;
            _displayGroup = group;
            IsVip = group.IsVip;
            Msg = LanguageManager.GetAddColonValue("BRP_Mode", AppendPos.Front) + LocalizeUtils.GetGroupGameModeName(group.GameMode, group.IsFriendlyBattle);
            IsMe = (group.Creator == Singleton<UserProfile>.Inst.id);
            Alias = IsMe ? LanguageManager.GetValue("YOU") : group.CreatorName;
            AliasType = PageHepler.GetAliasType(IsVip, group.HasPrivilege);
            // Counts render as current/max, so 3 of 4 players gives "3/4". Spectator counts appear
            // only when spectating is allowed.
            BattleMembers = group.PlayerCount.ToString() + "/" + group.MaxPlayerCount.ToString();
            HasSpectator = group.AllowSpectate;
            if(HasSpectator) {
                SpectatorMembers = group.SpectatorCount.ToString() + "/" + group.MaxSpectatorCount.ToString();
            }else {
                SpectatorMembers = string.Empty;
            }
        }
        
        public void Update() {
            // TimeInfo is rebuilt at most every 0.5 seconds. CanJoin is recomputed on every call
            // and is true only when the viewer is in no group.
            if (Time.time - this._lastUpdateTime > 0.5f) {
                this._lastUpdateTime = Time.time;
                // CreateAt is divided by 1000 with integer division before formatting, so 90500
                // becomes 90.
                this.TimeInfo = LocalizeUtils.GetCorrespondenceTime(this._displayGroup.CreateAt / 1000L);
            }
            this.CanJoin = (MonoSingleton<GroupMgr>.Inst.CurrentGroup == null);
        }
    }
}
