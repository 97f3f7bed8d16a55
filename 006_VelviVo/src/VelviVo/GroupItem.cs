/*
 * Drives one player slot on a group or territory team screen. SetUpWithMode stores the player's
 * realtime cid, the group and the camp. It then calls SetUp, which reads the player's game data,
 * keyed by integer ids, into bindable properties and branches on whether the group is in territory
 * battle mode. The tap handlers for changing plane, kicking and inviting all act on the stored
 * group, so SetUpWithMode must run before any of them. With null game data only HasPlayer is
 * cleared, and the other properties keep what they held.
 */
namespace VelviVo {
    using System;
    using System.Collections.Generic;
    using UIBinding;
    using UnityEngine;
    using Dravinix;
    using Dravinix.Aot;
    using Dravinix.Base.EF5;
    using Dravinix.Realtime;
    
    public class GroupItem : ItemContext {
        
        /// <summary>
        /// Set in SetUp. When it is non-empty it takes precedence over PlaneCode for the displayed
        /// Plane.
        /// </summary>
        public String EggPlaneCode;
        
        public String PlaneCode;
        
        /// <summary>
        /// Camp passed to the invite page for non-territory groups. It is Camp.None unless one is
        /// given to SetUpWithMode.
        /// </summary>
        Camp _camp;
        
        int _regionId;
        
        // It's this player's cid(client id used in realtime server)
        String _cid;
        
        IGroup _group;
        
        // It's only a flag telling ui to hide this player's avatar etc.
        public bool HasPlayer { get {return _privateHasPlayerProperty.GetValue(); } set { _privateHasPlayerProperty.SetValue(value); } }
        private readonly BoolProperty _privateHasPlayerProperty = new BoolProperty();
        
        public string Avatar { get {return _privateAvatarProperty.GetValue(); } set { _privateAvatarProperty.SetValue(value); } }
        private readonly Property<string> _privateAvatarProperty = new Property<string>();
        
        public string Plane { get {return _privatePlaneProperty.GetValue(); } set { _privatePlaneProperty.SetValue(value); } }
        private readonly Property<string> _privatePlaneProperty = new Property<string>();
        
        public string PlaneName { get {return _privatePlaneNameProperty.GetValue(); } set { _privatePlaneNameProperty.SetValue(value); } }
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        
        public string Alias { get {return _privateAliasProperty.GetValue(); } set { _privateAliasProperty.SetValue(value); } }
        private readonly Property<string> _privateAliasProperty = new Property<string>();
        
        public int AliasType { get {return _privateAliasTypeProperty.GetValue(); } set { _privateAliasTypeProperty.SetValue(value); } }
        private readonly IntProperty _privateAliasTypeProperty = new IntProperty();
        
        public int Medal { get {return _privateMedalProperty.GetValue(); } set { _privateMedalProperty.SetValue(value); } }
        private readonly IntProperty _privateMedalProperty = new IntProperty();
        
        public string Missile { get {return _privateMissileProperty.GetValue(); } set { _privateMissileProperty.SetValue(value); } }
        private readonly Property<string> _privateMissileProperty = new Property<string>();
        
        public string MissileName { get {return _privateMissileNameProperty.GetValue(); } set { _privateMissileNameProperty.SetValue(value); } }
        private readonly Property<string> _privateMissileNameProperty = new Property<string>();
        
        public string Cannon { get {return _privateCannonProperty.GetValue(); } set { _privateCannonProperty.SetValue(value); } }
        private readonly Property<string> _privateCannonProperty = new Property<string>();
        
        public string CannonName { get {return _privateCannonNameProperty.GetValue(); } set { _privateCannonNameProperty.SetValue(value); } }
        private readonly Property<string> _privateCannonNameProperty = new Property<string>();
        
        public bool IsMe { get {return _privateIsMeProperty.GetValue(); } set { _privateIsMeProperty.SetValue(value); } }
        private readonly BoolProperty _privateIsMeProperty = new BoolProperty();
        
        public bool IsVip { get {return _privateIsVipProperty.GetValue(); } set { _privateIsVipProperty.SetValue(value); } }
        private readonly BoolProperty _privateIsVipProperty = new BoolProperty();
        
        public bool IsShowKick { get {return _privateIsShowKickProperty.GetValue(); } set { _privateIsShowKickProperty.SetValue(value); } }
        private readonly BoolProperty _privateIsShowKickProperty = new BoolProperty();
        
        public bool IsReady { get {return _privateIsReadyProperty.GetValue(); } set { _privateIsReadyProperty.SetValue(value); } }
        private readonly BoolProperty _privateIsReadyProperty = new BoolProperty();
        
        public bool ChangePlaneVisible { get {return _privateChangePlaneVisibleProperty.GetValue(); } set { _privateChangePlaneVisibleProperty.SetValue(value); } }
        private readonly BoolProperty _privateChangePlaneVisibleProperty = new BoolProperty();
        
        public bool NeedReady { get {return _privateNeedReadyProperty.GetValue(); } set { _privateNeedReadyProperty.SetValue(value); } }
        private readonly BoolProperty _privateNeedReadyProperty = new BoolProperty();
        
        public string Title { get {return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        
        public bool RoomTitleVisible { get {return _privateRoomTitleVisibleProperty.GetValue(); } set { _privateRoomTitleVisibleProperty.SetValue(value); } }
        private readonly BoolProperty _privateRoomTitleVisibleProperty = new BoolProperty();
        
        public bool TerritoryTitleVisible { get {return _privateTerritoryTitleVisibleProperty.GetValue(); } set { _privateTerritoryTitleVisibleProperty.SetValue(value); } }
        private readonly BoolProperty _privateTerritoryTitleVisibleProperty = new BoolProperty();
        
        public bool PlaneForbid { get {return _privatePlaneForbidProperty.GetValue(); } set { _privatePlaneForbidProperty.SetValue(value); } }
        private readonly Property<bool> _privatePlaneForbidProperty = new Property<bool>();
        
        public bool MissileForbid { get {return _privateMissileForbidProperty.GetValue(); } set { _privateMissileForbidProperty.SetValue(value); } }
        private readonly Property<bool> _privateMissileForbidProperty = new Property<bool>();
        
        public bool CannonForbid { get {return _privateCannonForbidProperty.GetValue(); } set { _privateCannonForbidProperty.SetValue(value); } }
        private readonly Property<bool> _privateCannonForbidProperty = new Property<bool>();
        
        public void OnTapChange() {
            // Category precedence: AnyPlane by default, replaced by the territory's configured
            // category in territory battles, then replaced again by the activity mode's category
            // whenever ActMode is not None. So ActMode wins when both apply.
            PlaneCategory category = PlaneCategory.AnyPlane;
            if (_group.GameMode == GameMode.TerritoryBattle) {
                int territoryId = ((TBGroup)_group).TerritoryId;
                category = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryPlaneCategory(territoryId);
            }
            if (_group.ActMode != ActMode.None) {
                category = PopPage_CPA.GetTargetPlaneCategory(_group.ActMode);
            }
            
            // The chooser starts from the current Plane. Its callback sends the chosen plane and
            // egg plane code back to the group as actor properties, and skips this if _group is
            // null by then.
            PageHepler.ChoosePlane(_group.GameMode, _group.ActMode, category, Plane, delegate(string newPlane, string eggPlaneCode) {
                if (_group != null) {
                    _group.UpdateActorProperty(GroupUtils.GetPlaneRelatedProperty(newPlane, eggPlaneCode));
                }
            });
        }
        
        public void OnTapKick() {
            // Nothing happens until the player confirms. The removal targets this slot's cid, and
            // only a successful result shows a tip; a failure is silent.
            DialogPage.Show("Tip", LanguageManager.GetValue("RemoveFromGroupConfirmMsg", Alias), String.Empty, "Cancel", null, "Ok", delegate {
                if (_group != null) {
                    _group.RemovePlayer(_cid).OnCommandComplete(delegate (CommandResult t) {
                        if (t.Success) {
                            MonoSingletonAC<TipsMgr>.Inst.Create("RemoveFromTeamSuccessful");
                            return;
                        }
                    });
                }
            }, true, true, null, "H_BTN_Red_S");
        }
        
        public void OnTapInvite() {
            // In territory battles, inviting needs the viewer's own team title to be above 10 and
            // opens a single-invite page; otherwise a failure tip appears. Other modes pass both
            // the camp and the group to the invite page.
            if (_group.GameMode == GameMode.TerritoryBattle) {
                int myPlayerTitle = (int)ProfileMgr.TeamProfile.Myself.TeamTitle;
                if (myPlayerTitle > 10) {
                    PageMgr.ShowPopPage("PopPage_Invite", PageParam.Hash("Group", _group, "SingleInvite", 1));
                }else {
                    MonoSingletonAC<TipsMgr>.Inst.Create("InviteFailedTip6");
                }
            }else {
                PageMgr.ShowPopPage("PopPage_Invite", PageParam.Hash("Camp", _camp, "Group", _group));
            }
        }
        
        /// <summary>
        /// The fields are stored before SetUp because SetUp reads _group for the mode check and the
        /// master checks.
        /// </summary>
        public void SetUpWithMode(String cid, Dictionary<String, object> playerGameData, IGroup group, Camp camp = Camp.None) {
            _cid = cid;
            _group = group;
            _camp = camp;
            SetUp(cid, playerGameData);
        }
        
        void SetUp(String cid, Dictionary<String, object> playerGameData) {
            HasPlayer = playerGameData != null;
            if (HasPlayer) {
                Avatar = UIDataUtils.GetAvatarSprite(playerGameData.Get<string>(177, null));
                Alias = playerGameData.Get<string>(7, null);
                IsVip = playerGameData.Get(179, false);
                // AliasType combines the VIP flag with a second boolean read from the data.
                AliasType = PageHepler.GetAliasType(IsVip, playerGameData.Get(185, false));
                Medal = playerGameData.Get(182, 0);
                PlaneCode = playerGameData.Get<string>(149, null);
                EggPlaneCode = playerGameData.Get<string>(56, null);
                // Plane shows the egg plane when one is set, otherwise the regular plane. For
                // example, EggPlaneCode null or "" with PlaneCode "P1" gives "P1". The restriction
                // check below tests PlaneCode, not Plane.
                Plane = String.IsNullOrEmpty(EggPlaneCode) ? PlaneCode : EggPlaneCode;
                PlaneName = LocalizeUtils.GetPlaneName(Plane, "");
                string cannonCode = playerGameData.Get<string>(189, null);
                Cannon = UIDataUtils.GetWeaponSprite(cannonCode);
                CannonName = LocalizeUtils.GetWeaponName(cannonCode);
                string missileCode = playerGameData.Get<string>(190, null);
                Missile = UIDataUtils.GetWeaponSprite(missileCode);
                MissileName = LocalizeUtils.GetWeaponName(missileCode);
                int playerId = playerGameData.Get(52, 0);
                // IsMe compares the player id in the data with the logged-in user. A missing id
                // reads as 0.
                IsMe = playerId == Singleton<UserProfile>.Inst.id;
                bool isTerritoryTeam = _group.GameMode == GameMode.TerritoryBattle;
                bool isMaster = false;
                if (isTerritoryTeam) {
                    // In the territory branch, Title shows only for titles above 1. Kick shows
                    // when the slot belongs to someone else with a lower title than the viewer and
                    // the viewer's title is above 10. For example, viewer 12 and target 5 shows
                    // kick; viewer 12 and target 12 does not.
                    int IdInterritory = (int)ProfileMgr.TeamProfile.GetTeamTitle(playerId);
                    int myPlayerTitle = (int)ProfileMgr.TeamProfile.Myself.TeamTitle;
                    Title = IdInterritory > 1 ? LocalizeUtils.GetTeamTitle(IdInterritory) : string.Empty;
                    TerritoryTitleVisible = !String.IsNullOrEmpty(Title);
                    RoomTitleVisible = false;
                    IsShowKick = !IsMe && IdInterritory < myPlayerTitle && myPlayerTitle > 10;
                }else {
                    // This branch requires _group to be a Group; the cast throws otherwise.
                    Group group = (Group)_group;
                    // Ready state is read only for non-territory groups; in territory mode IsReady
                    // keeps its earlier value.
                    IsReady = playerGameData.Get(42, false);
                    isMaster = group.IsMaster(cid);
                    // Only the master's slot gets the HOST text. RoomTitleVisible follows whether
                    // the resulting Title is non-empty.
                    Title = LanguageManager.GetValue(isMaster ? "HOST" : string.Empty);
                    RoomTitleVisible = !string.IsNullOrEmpty(Title);
                    TerritoryTitleVisible = false;
                    // Kick shows on other players' slots only when the viewer is the master.
                    IsShowKick = !IsMe && group.IsMaster();
                    // Each Forbid flag is the negation of the group's restriction check for the
                    // player's plane, missile or cannon code.
                    PlaneForbid = !group.CheckPlaneRestriction(PlaneCode);
                    MissileForbid = !group.CheckMissileRestriction(missileCode);
                    CannonForbid = !group.CheckCannonRestriction(cannonCode);
                }
                // isMaster stays false in territory mode, but NeedReady is still false there
                // through isTerritoryTeam. In other modes every non-master slot needs ready.
                NeedReady = !isTerritoryTeam && !isMaster;
                // Changing plane is offered only on the viewer's own slot, and only in PVP-only
                // modes or territory battles.
                ChangePlaneVisible = IsMe && (GameModeHelper.IsOnlyPVPMode(_group.GameMode) || isTerritoryTeam);
            }
        }
    }
}
