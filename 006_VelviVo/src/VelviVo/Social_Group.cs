/*
 * Runs a team lobby panel on top of Social_Chat. It lets a player pick one of five mode buttons
 * and create a group, then copies GroupMgr.Inst.CurrentGroup into bound properties and into
 * member, camp and spectator lists on every Update. OnCreate builds the mode buttons and the
 * plane, missile and cannon restriction options once, and OnBringIn and OnDismiss add and remove
 * the same handlers and subscription. Restriction picks are kept in _restrictionIdxArr, one
 * position per category; the captain pushes them to the group as its "restriction" property, and
 * OnGroupUpdate reads them back. Tap handlers check restrictions, fullness and readiness before
 * calling GroupMgr.
 */
using Cysharp.Threading.Tasks;
using Photon;
using System;
using System.Collections.Generic;
using System.Linq;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class Social_Group : Social_Chat
    {
        #region Bindings
        
        /// <summary>
        /// Each public property below reads and writes its own binding property object from the
        /// UIBinding namespace, so the page changes what the view shows by assigning through the
        /// setter. HasRoom is true while a current group exists, and while a battle scene is about
        /// to load after the group is gone.
        /// </summary>
        private readonly BoolProperty _privateHasRoomProperty = new BoolProperty();
        public bool HasRoom { get => _privateHasRoomProperty.GetValue(); set => _privateHasRoomProperty.SetValue(value); }
        /// <summary>
        /// Flipped by OnTapModeSelect and set back to false whenever ModelSelect handles a mode
        /// button.
        /// </summary>
        private readonly BoolProperty _privateIsSelectModeProperty = new BoolProperty();
        public bool IsSelectMode { get => _privateIsSelectModeProperty.GetValue(); set => _privateIsSelectModeProperty.SetValue(value); }
        /// <summary>
        /// Set from group.IsMaster() on each Update. It gates the invite countdown, the ready tip,
        /// edits to restrictions and the spectate settings popup.
        /// </summary>
        private readonly BoolProperty _privateIsHomeownerProperty = new BoolProperty();
        public bool IsHomeowner { get => _privateIsHomeownerProperty.GetValue(); set => _privateIsHomeownerProperty.SetValue(value); }
        /// <summary>
        /// True only for a member who is neither the master nor a spectator. It is recomputed every
        /// Update and is false when there is no group.
        /// </summary>
        private readonly BoolProperty _privateCanReadyProperty = new BoolProperty();
        public bool CanReady { get => _privateCanReadyProperty.GetValue(); set => _privateCanReadyProperty.SetValue(value); }
        private readonly BoolProperty _privateIsReadyProperty = new BoolProperty();
        public bool IsReady { get => _privateIsReadyProperty.GetValue(); set => _privateIsReadyProperty.SetValue(value); }
        /// <summary>
        /// Mirrors _inviteMsgCd &gt; 0, and it is only refreshed while the player is the homeowner.
        /// </summary>
        private readonly BoolProperty _privateIsCoolDownProperty = new BoolProperty();
        public bool IsCoolDown { get => _privateIsCoolDownProperty.GetValue(); set => _privateIsCoolDownProperty.SetValue(value); }

        private readonly Property<string> _privateInviteTextProperty = new Property<string>();
        /// <summary>
        /// Shows either the remaining invite cooldown in whole seconds or the localized
        /// "SendInvitation" text.
        /// </summary>
        public string InviteText { get => _privateInviteTextProperty.GetValue(); set => _privateInviteTextProperty.SetValue(value); }

        private readonly Property<string> _privateModelTextProperty = new Property<string>();
        /// <summary>
        /// Colored name of the current mode. Update stops rewriting it once the match has
        /// succeeded, and without a group it follows the last selected mode button unless a battle
        /// is loading.
        /// </summary>
        public string ModelText { get => _privateModelTextProperty.GetValue(); set => _privateModelTextProperty.SetValue(value); }

        private readonly IntProperty _privateModelTypeProperty = new IntProperty();
        /// <summary>
        /// Holds the value of GetGameModelType for the current group, and UpdateGroupDetail uses it
        /// to decide which row lists to fill.
        /// </summary>
        public int ModelType { get => _privateModelTypeProperty.GetValue(); set => _privateModelTypeProperty.SetValue(value); }

        private readonly BoolProperty _privateIsFullProperty = new BoolProperty();
        /// <summary>
        /// Always true for ranked groups, so only a friendly battle can be stopped by an unfilled
        /// room. It is also set to true when there is no group.
        /// </summary>
        public bool IsFull { get => _privateIsFullProperty.GetValue(); set => _privateIsFullProperty.SetValue(value); }

        private readonly BoolProperty _privateCanSpectateProperty = new BoolProperty();
        public bool CanSpectate { get => _privateCanSpectateProperty.GetValue(); set => _privateCanSpectateProperty.SetValue(value); }

        private readonly BoolProperty _privateAllowSpectateProperty = new BoolProperty();
        public bool AllowSpectate { get => _privateAllowSpectateProperty.GetValue(); set => _privateAllowSpectateProperty.SetValue(value); }

        /// <summary>
        /// Built as "current/max" by RefreshSpectate; for example, two spectators with a limit of
        /// four gives "2/4".
        /// </summary>
        private readonly Property<string> _privateSpectatorCntStrProperty = new Property<string>();
        public string SpectatorCntStr { get => _privateSpectatorCntStrProperty.GetValue(); set => _privateSpectatorCntStrProperty.SetValue(value); }

        private readonly Property<bool> _privateWillLoadBattleSceneProperty = new Property<bool>();
        /// <summary>
        /// Set only from group.MatchSuccess inside the branch where it is true, so nothing in this
        /// class sets it back to false. It keeps HasRoom true after the group disappears, and it
        /// makes OnTapCreatRoom return early.
        /// </summary>
        public bool WillLoadBattleScene { get => _privateWillLoadBattleSceneProperty.GetValue(); set => _privateWillLoadBattleSceneProperty.SetValue(value); }

        private readonly Collection<GroupItem> _privateGroupItemList = new Collection<GroupItem>();
        /// <summary>
        /// Rows for ranked mode: one for each non-spectator member, then empty rows up to the
        /// group's MaxPlayerCount.
        /// </summary>
        public Collection<GroupItem> GroupItemList => _privateGroupItemList;

        private readonly Collection<GroupItem> _privateLeftGroupList = new Collection<GroupItem>();
        /// <summary>
        /// LeftGroupList and RightGroupList hold the two camps for model type 1. The "_1" pair
        /// below holds them for type 2, the friendly 4V4.
        /// </summary>
        public Collection<GroupItem> LeftGroupList => _privateLeftGroupList;

        private readonly Collection<GroupItem> _privateRightGroupList = new Collection<GroupItem>();
        public Collection<GroupItem> RightGroupList => _privateRightGroupList;

        private readonly Collection<GroupItem> _privateLeftGroupList_1 = new Collection<GroupItem>();
        public Collection<GroupItem> LeftGroupList_1 => _privateLeftGroupList_1;

        private readonly Collection<GroupItem> _privateRightGroupList_1 = new Collection<GroupItem>();
        public Collection<GroupItem> RightGroupList_1 => _privateRightGroupList_1;

        private readonly Collection<GroupModelItem> _privateModelList = new Collection<GroupModelItem>();
        /// <summary>
        /// One GroupModelItem for each entry of gameModeList, in the same order, so an item's
        /// PositionIndex indexes straight back into gameModeList and friendlyBattleList.
        /// </summary>
        public Collection<GroupModelItem> ModelList => _privateModelList;

        private readonly Collection<Dravinix.GroupSpectatorItem> _privateSpectatorList = new Collection<Dravinix.GroupSpectatorItem>();
        public Collection<Dravinix.GroupSpectatorItem> SpectatorList => _privateSpectatorList;

        // Restriction
        private readonly Property<bool> _privateShowRestrictionProperty = new Property<bool>();
        public bool ShowRestriction { get => _privateShowRestrictionProperty.GetValue(); set => _privateShowRestrictionProperty.SetValue(value); }

        private readonly Collection<GroupRestrictionItem> _privatePlaneRestrictionList = new Collection<GroupRestrictionItem>();
        /// <summary>
        /// Option i of each restriction list matches entry i of the name array built in
        /// CreateRestrictionBtn, and option 0 of every list is the unlimited choice.
        /// </summary>
        public Collection<GroupRestrictionItem> PlaneRestrictionList => _privatePlaneRestrictionList;
        private readonly Collection<GroupRestrictionItem> _privateMissileRestrictionList = new Collection<GroupRestrictionItem>();
        public Collection<GroupRestrictionItem> MissileRestrictionList => _privateMissileRestrictionList;
        private readonly Collection<GroupRestrictionItem> _privateCannonRestrictionList = new Collection<GroupRestrictionItem>();
        public Collection<GroupRestrictionItem> CannonRestrictionList => _privateCannonRestrictionList;

        private readonly Property<int> _privateRestrictionIndexProperty = new Property<int>();
        /// <summary>
        /// The category being edited: 0 for none, then 1 plane, 2 missile and 3 cannon. These are
        /// one higher than the 0-based category numbers used by _restrictionIdxArr and
        /// item.RestrictionIndex.
        /// </summary>
        public int RestrictionIndex { get => _privateRestrictionIndexProperty.GetValue(); set => _privateRestrictionIndexProperty.SetValue(value); }
        private readonly Property<string> _privatePlaneRestrictionStrProperty = new Property<string>();
        public string PlaneRestrictionStr { get => _privatePlaneRestrictionStrProperty.GetValue(); set => _privatePlaneRestrictionStrProperty.SetValue(value); }
        private readonly Property<string> _privateMissileRestrictionStrProperty = new Property<string>();
        public string MissileRestrictionStr { get => _privateMissileRestrictionStrProperty.GetValue(); set => _privateMissileRestrictionStrProperty.SetValue(value); }
        private readonly Property<string> _privateCannonRestrictionStrProperty = new Property<string>();
        public string CannonRestrictionStr { get => _privateCannonRestrictionStrProperty.GetValue(); set => _privateCannonRestrictionStrProperty.SetValue(value); }

        private readonly Property<string> _privateMissileRestrictionIconProperty = new Property<string>();
        /// <summary>
        /// Icon names for the chosen missile and cannon restriction. Position 0 uses the generic
        /// weapon icon inserted in CreateRestrictionBtn.
        /// </summary>
        public string MissileRestrictionIcon { get => _privateMissileRestrictionIconProperty.GetValue(); set => _privateMissileRestrictionIconProperty.SetValue(value); }
        private readonly Property<string> _privateCannonRestrictionIconProperty = new Property<string>();
        public string CannonRestrictionIcon { get => _privateCannonRestrictionIconProperty.GetValue(); set => _privateCannonRestrictionIconProperty.SetValue(value); }

        // ReadyTip btn
        private readonly Property<bool> _privateReadyTipVisibleProperty = new Property<bool>();
        /// <summary>
        /// The ready-reminder button is shown only to the homeowner. While it is on cooldown,
        /// ReadyTipText shows the remaining seconds.
        /// </summary>
        public bool ReadyTipVisible { get => _privateReadyTipVisibleProperty.GetValue(); set => _privateReadyTipVisibleProperty.SetValue(value); }
        private readonly Property<bool> _privateCanSendReadyTipProperty = new Property<bool>();
        public bool CanSendReadyTip { get => _privateCanSendReadyTipProperty.GetValue(); set => _privateCanSendReadyTipProperty.SetValue(value); }
        private readonly Property<string> _privateReadyTipTextProperty = new Property<string>();
        public string ReadyTipText { get => _privateReadyTipTextProperty.GetValue(); set => _privateReadyTipTextProperty.SetValue(value); }
        #endregion

        /// <summary>
        /// Format strings that wrap text in a Unity rich-text color tag, with the mode name placed
        /// at {0}. Ranked modes use yellowStr, and friendly modes use blueStr.
        /// </summary>
        string yellowStr = "<color=#D7D5A7FF>{0}</color>";
        string blueStr = "<color=#B3DEE4FF>{0}</color>";
        /// <summary>
        /// The five mode buttons are indexed in parallel by this list and friendlyBattleList; index
        /// i is gameModeList[i] with friendlyBattleList[i]. Indexes 0 and 1 are ranked 2V2 and
        /// 4V4, 2 is 1V1, and 3 and 4 are the friendly versions of 2V2 and 4V4.
        /// </summary>
        List<GameMode> gameModeList = new List<GameMode>()
        {
            GameMode.PHOTON_VER_2V2,
            GameMode.PHOTON_VER_4V4,
            GameMode.PHOTON_VER_1V1,
            GameMode.PHOTON_VER_2V2,
            GameMode.PHOTON_VER_4V4
        };
        /// <summary>
        /// A value of 1 marks a friendly entry, and each value is read as the flag isFriendlyBattle
        /// through the test value == 1.
        /// </summary>
        List<int> friendlyBattleList = new List<int>()
        {
            0,
            0,
            1,
            1,
            1
        };

        /// <summary>
        /// Copied from the group on every Update while a group exists. Without a group, _gameMode
        /// follows the last selected mode button, and OnTapCreatRoom passes it to GroupAutoMatch.
        /// </summary>
        GameMode _gameMode;
        bool _isFriendlyBattle;

        public RectTransform BtnReadyTrans;

        /// <summary>
        /// Display names for each restriction category, built in CreateRestrictionBtn with the
        /// unlimited text at position 0.
        /// </summary>
        List<string> _planeResArr;
        List<string> _missileResNameArr;
        List<string> _cannonResNameArr;
        /// <summary>
        /// Chosen option position for each category: [0] plane, [1] missile, [2] cannon. For
        /// example, { 0, 2, 0 } means no plane limit, the second missile weapon code (the unlimited
        /// entry sits at 0), and no cannon limit. All zeros means no restriction.
        /// </summary>
        int[] _restrictionIdxArr = new int[3];
        List<string> _missileResIconArr;
        List<string> _cannonResIconArr;
        /// <summary>
        /// The item highlighted in each category so far, kept so its IsSelected can be cleared when
        /// another option is picked.
        /// </summary>
        GroupRestrictionItem[] _lastSelectedRestrictionItemArr = new GroupRestrictionItem[3];

        /// <summary>
        /// Null until the first ModelSelect. While it is null, OnTapCreatRoom does nothing, and
        /// Update without a group leaves ModelText and _gameMode as they are.
        /// </summary>
        GroupModelItem _lastSelectModelItem;

        /// <summary>
        /// This must run before OnBringIn, which reads ModelList.GetItem(1), and before
        /// OnGroupUpdate, which indexes the restriction name arrays.
        /// </summary>
        public override void OnCreate()
        {
            CreateModelBtn();
            CreateRestrictionBtn();
        }

        /// <summary>
        /// Creates one button per gameModeList entry and colors its label by GetGameModelType. For
        /// example, index 3 (friendly 2V2) gives type 1 and therefore blueStr, while index 0
        /// (ranked 2V2) gives type 0 and yellowStr.
        /// </summary>
        private void CreateModelBtn()
        {
            for (int i = 0; i < gameModeList.Count; i++)
            {
                GroupModelItem model = UIBindingHelper.GetItem(i, ModelList);

                GameMode gameMode = gameModeList[i];
                bool isFriendlyBattle = friendlyBattleList[i] == 1;
                model.IsFriendBattle = isFriendlyBattle;
                model.Text = string.Format(GetGameModelType(gameMode, isFriendlyBattle) == 0 ? yellowStr : blueStr,
                    gameMode.GetGroupGameModeName(isFriendlyBattle));
            }
        }

        /// <summary>
        /// Fills the three restriction lists, each with the unlimited text first. The second
        /// argument to SetUp is the category number 0, 1 or 2, which matches the typeIndex values
        /// that UpdateRestrictionItem switches on.
        /// </summary>
        private void CreateRestrictionBtn()
        {
            //Plane
            string unlimit = LanguageManager.GetValue("UnlimitedRestriction");
            _planeResArr = new List<string>()
            {
                unlimit,
                "S",
                "A",
                "B",
                "C"
            };       
            for (int i = 0; i < _planeResArr.Count; i++)
            {
                UIBindingHelper.GetItem(i, PlaneRestrictionList).SetUp(_planeResArr[i], 0);
            }

            List<string> weaponCodeList = Dravinix.CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Missile);

            // Names and icons are both projected from the same weaponCodeList in the same order,
            // so the two arrays stay aligned. Inserting at 0 in both shifts weapon k to option k +
            // 1.
            _missileResNameArr = weaponCodeList.Select(item => item.GetWeaponName()).ToList();
            _missileResNameArr.Insert(0, unlimit);

            _missileResIconArr = weaponCodeList.Select(item => item.GetWeaponSprite()).ToList();
            _missileResIconArr.Insert(0, "Icon_Weapon_Missile");
            for (int i = 0; i < _missileResNameArr.Count; i++)
            {
                UIBindingHelper.GetItem(i, MissileRestrictionList).SetUp(_missileResNameArr[i], 1);
            }

            // The cannon lists are built the same way, with the generic cannon icon standing for
            // the unlimited option.
            weaponCodeList = Dravinix.CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Cannon);

            _cannonResNameArr = weaponCodeList.Select(item => item.GetWeaponName()).ToList();
            _cannonResNameArr.Insert(0, unlimit);

            _cannonResIconArr = weaponCodeList.Select(item => item.GetWeaponSprite()).ToList();
            _cannonResIconArr.Insert(0, "Icon_Weapon_Cannon");
            for (int i = 0; i < _cannonResNameArr.Count; i++)
            {
                UIBindingHelper.GetItem(i, CannonRestrictionList).SetUp(_cannonResNameArr[i], 2);
            }
        }

        /// <summary>
        /// Subscribes the handlers that OnDismiss removes, selects the mode button that fits the
        /// current state, then calls LoginAndSubs on GroupMgr.
        /// </summary>
        public override void OnBringIn()
        {
            GroupMgr.OnGroupListUpdateEvent += OnGroupListUpdateEvent;
            ModelList.OnItemSelect += ModelSelect;

            PlaneRestrictionList.OnItemSelect += OnRestrictionItemSelected;
            MissileRestrictionList.OnItemSelect += OnRestrictionItemSelected;
            CannonRestrictionList.OnItemSelect += OnRestrictionItemSelected;

            // With no team yet, the 4V4 mode button at index 1 is the default. Otherwise the
            // button matching the group's mode and friendly flag is selected.
            HasRoom = (GroupMgr.Inst.CurrentGroup != null);
            if (!HasRoom)
            {
                ModelSelect(ModelList.GetItem(1));
            }
            else
            {
                var gameMode = GroupMgr.Inst.CurrentGroup.GameMode;
                var isFriendlyBattle = GroupMgr.Inst.CurrentGroup.IsFriendlyBattle;
                // IndexOf cannot be used here, because 2V2 and 4V4 each appear twice, so mode and
                // friendly flag are compared together. If no entry matches, no button is selected
                // by this call.
                for (int i = 0; i < gameModeList.Count; i++)
                {
                    if (gameModeList[i] == gameMode &&
                        friendlyBattleList[i] == (isFriendlyBattle ? 1 : 0))
                    {
                        ModelSelect(ModelList.GetItem(i));
                        break;
                    }
                }

                // Called directly so the restriction labels and highlights match the group before
                // any OnGroupUpdateEvent fires. The event itself is subscribed just below.
                OnGroupUpdate();
            }

            GroupMgr.Inst.LoginAndSubs();
            GroupMgr.OnGroupUpdateEvent += OnGroupUpdate;
        }

        /// <summary>
        /// Removes every handler OnBringIn added and ends the GroupMgr subscription. If a -= is
        /// missing, the handler runs twice after the next OnBringIn.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            GroupMgr.OnGroupListUpdateEvent -= OnGroupListUpdateEvent;
            ModelList.OnItemSelect -= ModelSelect;
            PlaneRestrictionList.OnItemSelect -= OnRestrictionItemSelected;
            MissileRestrictionList.OnItemSelect -= OnRestrictionItemSelected;
            CannonRestrictionList.OnItemSelect -= OnRestrictionItemSelected;

            GroupMgr.Inst.UnSubs();
            GroupMgr.OnGroupUpdateEvent -= OnGroupUpdate;
        }

        /// <summary>
        /// Returns 0 for ranked (single team list, yellow text), 2 for a friendly 4V4 battle,
        /// and 1 for any other friendly battle (both shown as two camps in blue). For example,
        /// 4V4 with isFriendlyBattle true gives 2, and 1V1 with false gives 0.
        /// </summary>
        private static int GetGameModelType(GameMode gameMode, bool isFriendlyBattle)
        {
            if (gameMode == GameMode.PHOTON_VER_4V4 && isFriendlyBattle)
            {
                return 2;
            }

            if (!isFriendlyBattle)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// This maps the current mode back to a button index. 1V1 is fixed at 2. Otherwise the
        /// first match in gameModeList is taken and 3 is added for friendly; for example, friendly
        /// 4V4 gives 1 + 3 = 4.
        /// </summary>
        private int GetModeIndexByMode()
        {
            // 1V1 appears only at index 2 and is handled apart. Through the general path, a
            // friendly 1V1 would give 2 + 3 = 5, which is past the last button. For the other
            // modes IndexOf returns the ranked entry, so friendly 2V2 gives 0 + 3 = 3.
            if (_gameMode == GameMode.PHOTON_VER_1V1)
            {
                return 2;
            }

            var result = gameModeList.IndexOf(_gameMode);
            if (_isFriendlyBattle)
            {
                result += 3;
            }

            return result;
        }

        /// <summary>
        /// Moves the highlight box from the previous mode button to the chosen one and records the
        /// chosen mode. The highlight is tracked through BoxVisible and _lastSelectModelItem, while
        /// the collection's SelectedItem is cleared on every call, whatever the context is.
        /// </summary>
        private void ModelSelect(ItemContext context)
        {
            if (context is GroupModelItem item)
            {
                if (_lastSelectModelItem != null)
                {
                    _lastSelectModelItem.BoxVisible = false;
                }

                _lastSelectModelItem = item;

                _lastSelectModelItem.BoxVisible = true;

                IsSelectMode = false;
                // Only _gameMode is taken from the button. The friendly flag is read later from
                // item.IsFriendBattle when a room is created.
                _gameMode = gameModeList[_lastSelectModelItem.PositionIndex];
                ModelText = _lastSelectModelItem.Text;
            }
            ModelList.SelectedItem = null;
        }

        public override async UniTask<bool> SendMsg(string text, bool containFilterWorld)
        {
            await UniTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Runs whenever GroupMgr reports a change to the group list and refreshes the listing
        /// through the base UpdateMsg.
        /// </summary>
        private void OnGroupListUpdateEvent()
        {
            UpdateMsg();
        }

        /// <summary>
        /// Polled every frame. With a group, it copies mode, readiness, ownership and fullness into
        /// the bindings, rebuilds the rows, runs the invite cooldown and opens the versus popup.
        /// Without a group, it resets those bindings and falls back to the selected mode button.
        /// base.Update runs last in both cases.
        /// </summary>
        public override void Update()
        {
            Group group = GroupMgr.Inst.CurrentGroup;
            if (group != null)
            {
                if (group.MatchSuccess)
                {
                    // Once a match has succeeded, the loading flag is set and the SocialPage, if
                    // one exists, is locked.
                    WillLoadBattleScene = group.MatchSuccess;
                    AbstractPage existedPage = PageMgr.GetExistedPage("SocialPage");
                    if (existedPage != null)
                    {
                        ((SocialPage)existedPage).Locked = true;
                    }
                }

                HasRoom = true;
                IsReady = group.IsReady();
                _gameMode = group.GameMode;
                _isFriendlyBattle = group.IsFriendlyBattle;
                if (!group.MatchSuccess)
                {
                    // The label is left alone after a match succeeds, so the last text stays shown
                    // while the battle loads.
                    ModelText = string.Format(GetGameModelType(_gameMode, _isFriendlyBattle) == 0 ? yellowStr : blueStr, _gameMode.GetGroupGameModeName(_isFriendlyBattle));
                }
                ModelType = GetGameModelType(_gameMode, _isFriendlyBattle);
                IsHomeowner = group.IsMaster();
                CanReady = !IsHomeowner && !group.IsSpectator();
                // For example, a ranked group gives true at once, while a friendly group gives
                // whatever IsRoomFull reports.
                IsFull = (!_isFriendlyBattle || group.IsRoomFull());
                UpdateGroupDetail();
                if (IsHomeowner)
                {
                    // The cooldown is reduced by unscaled frame time, so it runs in real time
                    // whatever Time.timeScale is. The text rounds up, so 4.3 seconds left shows as
                    // 5.
                    IsCoolDown = (_inviteMsgCd > 0);
                    if (IsCoolDown)
                    {
                        _inviteMsgCd -= Time.unscaledDeltaTime;
                        InviteText = TimeFormatter.FormatTime(Mathf.Ceil(_inviteMsgCd), TimeFormatter.TimeUnitType.Second);
                    }
                    else
                    {
                        InviteText = LanguageManager.GetValue("SendInvitation");
                    }
                }

                // The versus popup opens only for ranked groups, when the match will begin or has
                // succeeded. The IsPageActive check keeps it from being shown again on every
                // frame.
                if (group.MatchWillBegin || group.MatchSuccess)
                {
                    if (!_isFriendlyBattle && !PageMgr.IsPageActive("PopPage_Versus"))
                    {
                        PageMgr.ShowBasePage("PopPage_Versus", PageParam.Hash("GameMode", _gameMode, "AutoStart", false));
                    }
                }

                // Restrictions are shown only for friendly battles.
                ShowRestriction = _isFriendlyBattle;
                
                // ready tip:
                ReadyTipVisible = IsHomeowner;
                if (ReadyTipVisible)
                {
                    // Sending needs GroupMgr's permission and at least one member who is not
                    // ready. If sending is blocked and cd is 0 or more, the button shows that many
                    // seconds, such as "12S". A negative cd falls back to the "Remind" text.
                    CanSendReadyTip = GroupMgr.Inst.CanSendReadyTip(out int cd) && !group.IsAllReady();
                    if (CanSendReadyTip)
                    {
                        ReadyTipText = LanguageManager.GetValue("Remind");
                    }
                    else
                    {
                        ReadyTipText = cd >= 0 ? $"{cd}S" : LanguageManager.GetValue("Remind");
                    }
                }
            }
            else
            {
                // With no group, the invite cooldown is cleared, and HasRoom follows
                // WillLoadBattleScene so the room view stays up while a battle scene is loading.
                _inviteMsgCd = 0;
                HasRoom = WillLoadBattleScene;

                IsFull = true;
                IsHomeowner = false;
                CanReady = false;
                if (_lastSelectModelItem != null)
                {
                    if (!HasRoom)
                    {
                        // ModelText goes back to the selected button's label only when no battle
                        // is loading, but _gameMode always follows the button.
                        ModelText = _lastSelectModelItem.Text;
                    }
                    _gameMode = gameModeList[_lastSelectModelItem.PositionIndex];
                }
            }

            base.Update();
        }

        /// <summary>
        /// Adds one fake item for each entry of DisplayGroups at consecutive positions and advances
        /// the caller's index through the ref parameter. For example, a start of 3 with two groups
        /// uses 3 and 4 and leaves 5.
        /// </summary>
        protected override void UpdateRealyMsg(ref int realyIndex)
        {
            foreach (var group in GroupMgr.Inst.DisplayGroups)
            {
                FakeChatItemMgr.AddFakeItem(realyIndex, 148f, group);
                realyIndex++;
            }
        }

        public override void OnScrollRefresh()
        {
        }

        /// <summary>
        /// Asks for confirmation, and the group is left with LeaveGroup(false) only when Ok is
        /// pressed.
        /// </summary>
        public void OnTapDismissed()
        {
            DialogPage.Show("Tip", "QuitGroupConfirmMsg", "", "Cancel", null, "Ok", () =>
            {
                GroupMgr.Inst.LeaveGroup(false);
            },true, true, null, "H_BTN_Red_S");
        }

        /// <summary>
        /// Fills the member rows for the current ModelType, then refreshes the spectator area. It
        /// reads CurrentGroup without a null check and is called only from the branch of Update
        /// where a group exists.
        /// </summary>
        void UpdateGroupDetail()
        {
            var shareInfo = GroupMgr.Inst.CurrentGroup.ActorProperties;
            if (ModelType == 0)
            {
                // Ranked layout: members fill rows in the dictionary's order and spectators are
                // skipped. For example, two players with MaxPlayerCount 4 fill rows 0 and 1, rows
                // 2 and 3 get empty slots, and the index ends at 4.
                int index = 0;
                foreach (var groupPlayerInfo in shareInfo)
                {
                    if (groupPlayerInfo.Value.Get(GroupMemberInfoDataType.IsSpectator, 0) == 0)
                    {
                        GroupItem item = UIBindingHelper.GetItem(index++, GroupItemList);
                        item.SetUpWithMode(groupPlayerInfo.Key, groupPlayerInfo.Value, GroupMgr.Inst.CurrentGroup, Camp.Auto);
                    }
                }

                for (; index < GroupMgr.Inst.CurrentGroup.MaxPlayerCount; index++)
                {
                    GroupItem item = UIBindingHelper.GetItem(index, GroupItemList);
                    item.SetUpWithMode(null, null, GroupMgr.Inst.CurrentGroup, Camp.Auto);
                }

                // Called with the number of rows that were just filled.
                PageHepler.RemoveMoreoutItem(index, GroupItemList);
            }
            if (ModelType == 1 || ModelType == 2)
            {
                int left_index = 0;
                int right_index = 0;
                // Friendly 4V4 (type 2) uses a separate pair of lists from the other friendly
                // modes (type 1).
                Collection<GroupItem> leftList = ModelType == 1 ? LeftGroupList : LeftGroupList_1;
                Collection<GroupItem> rightList = ModelType == 1 ? RightGroupList : RightGroupList_1;
                foreach (var groupPlayerInfo in shareInfo)
                {
                    if (groupPlayerInfo.Value.Get(GroupMemberInfoDataType.IsSpectator, 0) == 0)
                    {
                        // Camp defaults to 0 when missing. Any value other than Camp.Left goes to
                        // the right list.
                        var camp = (Camp)groupPlayerInfo.Value.Get(GroupMemberInfoDataType.Camp, 0);
                        if (camp == Camp.Left)
                        {
                            GroupItem item = UIBindingHelper.GetItem(left_index++, leftList);
                            item.SetUpWithMode(groupPlayerInfo.Key, groupPlayerInfo.Value, GroupMgr.Inst.CurrentGroup, Camp.Auto);
                        }
                        else
                        {
                            GroupItem item = UIBindingHelper.GetItem(right_index++, rightList);
                            item.SetUpWithMode(groupPlayerInfo.Key, groupPlayerInfo.Value, GroupMgr.Inst.CurrentGroup, Camp.Auto);
                        }
                    }
                }
                {
                    // Each camp gets half of MaxPlayerCount through integer division; 8 gives 4
                    // per side. Missing slots are padded with empty rows that carry their camp,
                    // while filled rows are set up with Camp.Auto.
                    int campMax = GroupMgr.Inst.CurrentGroup.MaxPlayerCount / 2;
                    for (; left_index < campMax; left_index++)
                    {
                        GroupItem item = UIBindingHelper.GetItem(left_index, leftList);
                        item.SetUpWithMode(null, null, GroupMgr.Inst.CurrentGroup, Camp.Left);
                    }
                    for (; right_index < campMax; right_index++)
                    {
                        GroupItem item = UIBindingHelper.GetItem(right_index, rightList);
                        item.SetUpWithMode(null, null, GroupMgr.Inst.CurrentGroup, Camp.Right);
                    }


                    // Each list is trimmed by its own count, since the two camps may have
                    // different numbers of members.
                    PageHepler.RemoveMoreoutItem(left_index, leftList);
                    PageHepler.RemoveMoreoutItem(right_index, rightList);
                }
            }
            
            // Called for every model type, including the ranked layout.
            RefreshSpectate(GroupMgr.Inst.CurrentGroup, shareInfo);
        }

        /// <summary>
        /// Seconds left before another invite may be sent. It is set from InviteInterval only after
        /// a send succeeds, reduced in Update, and zeroed when there is no group.
        /// </summary>
        private float _inviteMsgCd;

        /// <summary>
        /// The cooldown starts only in the success callback, so a send that fails leaves it at zero
        /// and allows an immediate retry. Tapping during the cooldown shows FrequentTip.
        /// </summary>
        public void OnTapSendInvite()
        {
            if (_inviteMsgCd <= 0)
            {
                GroupMgr.Inst.SendToChannel(string.Empty).OnCommandSuccess(t =>
                {
                    _inviteMsgCd = (Dravinix.CfgDataCollection.GetMiscCfgData().InviteInterval);
                    TipsMgr.Inst.Create("AlreadySentToGroup", Color.white);
                    Dravinix.ProfileMgr.NewbieTaskProfile.HandleNewbieTaskCount(5130);
                });
            }
            else
            {
                TipsMgr.Inst.Create("FrequentTip", Color.white);
            }
        }

        /// <summary>
        /// The checks run in this order: unit restrictions, a full room, then every member ready;
        /// the first failure shows its tip and stops. For a friendly battle the group's restriction
        /// list is copied to GameRoomMgr before StartMatch.
        /// </summary>
        public void OnTapStartBattle()
        {
            string hasError;
            if (!GroupMgr.Inst.CurrentGroup.CheckRestriction(out hasError))
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("UnitRoomRestriction", hasError));
                return;
            }

            if (!IsFull)
            {
                TipsMgr.Inst.Create("GroupIsNotFull", Color.white);
                return;
            }

            if (GroupMgr.Inst.CurrentGroup == null) return;
            if (!GroupMgr.Inst.CurrentGroup.IsAllReady())
            {
                TipsMgr.Inst.Create("NotAllReady", Color.white);
                return;
            }

            if (GroupMgr.Inst.CurrentGroup.IsFriendlyBattle)
            {
                GameRoomMgr.Inst.Restriction = GroupMgr.Inst.CurrentGroup.Restriction;
            }

            GroupMgr.Inst.StartMatch();
        }

        /// <summary>
        /// Restrictions are checked only when switching to ready, so un-readying is always allowed.
        /// ChangeOpinion gets the opposite of the current state, which toggles it.
        /// </summary>
        public void OnTapStartReady()
        {
            // validate restriction only when being ready
            if (!IsReady && !(GroupMgr.Inst.CurrentGroup.CheckRestriction(out string hasError)))
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("UnitRoomRestriction", hasError));
                return;
            }
            GroupMgr.Inst.ChangeOpinion(!IsReady);
        }

        public void OnTapModeSelect()
        {
            // Opens or closes the mode chooser on each tap.
            IsSelectMode = !IsSelectMode;
        }

        /// <summary>
        /// Does nothing while a battle is loading or before any mode button has been picked. Ranked
        /// modes also need CheckReputation to pass, while friendly modes skip that check.
        /// </summary>
        public void OnTapCreatRoom()
        {
            if (WillLoadBattleScene)
            {
                return;
            }
            if (_lastSelectModelItem != null)
            {
                if (!_lastSelectModelItem.IsFriendBattle && !PageHepler.CheckReputation())
                {
                    return;
                }
            }
            else
            {
                return;
            }

            GroupMgr.GroupAutoMatch(_gameMode, ActMode.Practise, 0, _lastSelectModelItem.IsFriendBattle);
            Dravinix.ProfileMgr.NewbieTaskProfile.HandleNewbieTaskCount(5129);
        }

        /// <summary>
        /// Applies the group's restriction list, for friendly groups only. An empty list becomes
        /// three zeros, which means unlimited everywhere. The master gets the real items selected
        /// and highlighted through UpdateRestrictionItem, while other members only get labels and
        /// icons from the name arrays. Every index must fall within its category's options.
        /// </summary>
        void OnGroupUpdate()
        {
            var group = GroupMgr.Inst.CurrentGroup;
            if (group?.IsFriendlyBattle == true)
            {
                if (group.Restriction.Count > 0)
                {
                    _restrictionIdxArr = group.Restriction.ToArray();
                }
                else
                {
                    _restrictionIdxArr = new int[3];
                }

                if (group.IsMaster())
                {
                    var item = PlaneRestrictionList.GetItem(_restrictionIdxArr[0]);
                    PlaneRestrictionList.SelectedItem = item;
                    UpdateRestrictionItem(item);

                    item = MissileRestrictionList.GetItem(_restrictionIdxArr[1]);
                    MissileRestrictionList.SelectedItem = item;
                    UpdateRestrictionItem(item);

                    item = CannonRestrictionList.GetItem(_restrictionIdxArr[2]);
                    CannonRestrictionList.SelectedItem = item;
                    UpdateRestrictionItem(item);
                }
                else
                {
                    PlaneRestrictionStr = _planeResArr[_restrictionIdxArr[0]];
                    MissileRestrictionStr = _missileResNameArr[_restrictionIdxArr[1]];
                    CannonRestrictionStr = _cannonResNameArr[_restrictionIdxArr[2]];

                    MissileRestrictionIcon = _missileResIconArr[_restrictionIdxArr[1]];
                    CannonRestrictionIcon = _cannonResIconArr[_restrictionIdxArr[2]];
                }
            }
        }

        private void OnTapRestriction(params object[] args)
        {
            // The argument is parsed from text, and 0 ends editing for any player. For 1 to 3, a
            // non-homeowner gets a tip naming the category, for example "2" names Missile, and
            // only the homeowner gets RestrictionIndex set.
            int type = int.Parse(args[0].ToString());

            if (type == 0)
            {
                RestrictionIndex = type;
                return;
            }

            string str = type switch
            {
                1 => "Plane",
                2 => "Missile",
                3 => "Cannon",
            };
            if (!IsHomeowner)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("CaptainChangesRestrictionTip", LanguageManager.GetValue(str)));
                return;
            }
            RestrictionIndex = type;
        }

        /// <summary>
        /// Records the item's position under its 0-based category, refreshes that category's label
        /// and icon, moves the highlight from the previous item, and ends editing by setting
        /// RestrictionIndex to 0. For example, the missile item at position 2 sets
        /// _restrictionIdxArr[1] to 2 and uses _missileResNameArr[2] and _missileResIconArr[2].
        /// </summary>
        private void UpdateRestrictionItem(GroupRestrictionItem item)
        {
            int typeIndex = item.RestrictionIndex;
            _restrictionIdxArr[typeIndex] = item.PositionIndex;

            switch (typeIndex)
            {
                case 0:
                    PlaneRestrictionStr = _planeResArr[item.PositionIndex];
                    break;
                case 1:
                    MissileRestrictionStr = _missileResNameArr[item.PositionIndex];
                    MissileRestrictionIcon = _missileResIconArr[item.PositionIndex];
                    break;
                case 2:
                    CannonRestrictionStr = _cannonResNameArr[item.PositionIndex];
                    CannonRestrictionIcon = _cannonResIconArr[item.PositionIndex];
                    break;
            }

            if (_lastSelectedRestrictionItemArr[typeIndex] != null)
            {
                _lastSelectedRestrictionItemArr[typeIndex].IsSelected = false;
            }

            item.IsSelected = true;
            _lastSelectedRestrictionItemArr[typeIndex] = item;

            RestrictionIndex = 0;
        }

        /// <summary>
        /// Applies the pick on this client first, then sends all three indexes to the group as a
        /// new list under "restriction". That is the key OnGroupUpdate reads back through
        /// group.Restriction.
        /// </summary>
        private async void OnRestrictionItemSelected(ItemContext itemcontext)
        {
            GroupRestrictionItem item = itemcontext as GroupRestrictionItem;
            UpdateRestrictionItem(item);

            Dictionary<string, object> customProperties = new Dictionary<string, object>() { { "restriction", new List<int>(_restrictionIdxArr) } };
            await GroupMgr.Inst.UpdateGroupProperty(customProperties);
        }

        /// <summary>
        /// Sends the reminder only while CanSendReadyTip, set in Update, allows it. Otherwise it
        /// shows NoReminderTip.
        /// </summary>
        private async void OnTapReadyTip()
        {
            if (CanSendReadyTip)
            {
                await GroupMgr.Inst.SendReadyTip();
            }
            else
            {
                TipsMgr.Inst.Create("NoReminderTip");
            }
        }
        
        #region spectate

        /// <summary>
        /// When spectating is allowed, spectator avatars fill the first rows and empty rows follow
        /// up to the mode's limit. For example, one spectator with a limit of 3 gives one avatar,
        /// two blanks and "1/3". When it is not allowed, the list is left untouched and the count
        /// shows "0/max".
        /// </summary>
        private void RefreshSpectate(Group group, Dictionary<string, Dictionary<string, object>> actorProperties)
        {
            // Spectator slots appear only for modes that support spectators, or for friendly 1V1.
            // Otherwise the previous spectator state is left unchanged.
            CanSpectate = (_gameMode.IsModeWithSpectator() || (_gameMode == GameMode.PHOTON_VER_1V1 && group.IsFriendlyBattle));
            if (!CanSpectate)
            {
                return;
            }
            AllowSpectate = group.AllowSpectator;

            int maxCnt = GroupUtils.GetGroupSpectatorCountLimit(_gameMode);
            int index = 0;
            int currCnt = 0;
            
            if (AllowSpectate)
            {
                foreach (var groupPlayerInfo in actorProperties)
                {
                    if (groupPlayerInfo.Value.Get(GroupMemberInfoDataType.IsSpectator, 0) == 1)
                    {
                        UIBindingHelper.GetItem(index++, SpectatorList).Avatar = groupPlayerInfo.Value.Get<string>(GroupMemberInfoDataType.AvatarName, null).GetAvatarSprite();
                        currCnt++;
                    }
                }

                while (index < maxCnt)
                {
                    UIBindingHelper.GetItem(index++, SpectatorList).Avatar = string.Empty;
                }

                PageHepler.RemoveMoreoutItem(index, SpectatorList);
            }
            SpectatorCntStr = $"{currCnt}/{maxCnt}";
        }

        /// <summary>
        /// A non-homeowner gets a tip only when spectating is disabled; otherwise the tap does
        /// nothing for them. The homeowner gets the settings popup for the current group.
        /// </summary>
        private void OnTapSetSpectate()
        {
            if (!IsHomeowner)
            {
                if (!GroupMgr.Inst.CurrentGroup.AllowSpectator)
                {
                    TipsMgr.Inst.Create("RoomSpectateDisabledTip");
                }
                return;
            }
            PageMgr.ShowPopPage<PopPage_GroupSpectateSetting>(PageParam.Hash("group", GroupMgr.Inst.CurrentGroup));
        }

        /// <summary>
        /// The spectators popup receives the group and the two handlers below, which run when the
        /// player asks to leave or join spectating.
        /// </summary>
        private void ShowSpectators()
        {
            PageMgr.ShowPopPage<PopPage_GroupSpectators>(PageParam.Hash(
                "group", GroupMgr.Inst.CurrentGroup,
                "leaveAction", new Action(LeaveSpectatorHandle),
                "joinAction", new Action(JoinSpectatorHandle)));
        }

        /// <summary>
        /// Confirmation is asked only when the group reports a full room. With no group, or a room
        /// that is not full, it leaves spectating at once.
        /// </summary>
        private void LeaveSpectatorHandle()
        {
            if (GroupMgr.Inst.CurrentGroup?.IsRoomFull() ?? false)
            {
                DialogPage.Show("Tip", "ConfirmExitTeamTip", string.Empty, "Cancel", null, "Ok",
                    new Action(LeaveSpectator), true, true, null, "H_BTN_Red_S");
            }
            else
            {
                LeaveSpectator();
            }
        }

        /// <summary>
        /// The popup is hidden only after the command succeeds.
        /// </summary>
        private void LeaveSpectator()
        {
            GroupMgr.Inst.LeaveSpectator().OnCommandSuccess(t =>
            {
                PageMgr.Hide("PopPage_GroupSpectators");
            });
        }

        /// <summary>
        /// Refuses when the spectator slots are full or the group has a single player. The master
        /// must confirm before joining, and everyone else joins at once.
        /// </summary>
        private void JoinSpectatorHandle()
        {
            Group group = GroupMgr.Inst.CurrentGroup;
            if (group?.IsSpectatorFull() == true)
            {
                TipsMgr.Inst.Create("SpectatorFullTip");
                return;
            }

            if (group?.PlayerCount == 1)
            {
                TipsMgr.Inst.Create("NotEnoughPlayersTip");
                return;
            }

            if (group?.IsMaster() == true)
            {
                DialogPage.Show("Tip", "ConfirmTransferLeadershipTip", string.Empty, "Cancel", null, "Ok",
                    new Action(JoinSpectator), true, true, null, "H_BTN_Red_S");
                return;
            }

            JoinSpectator();
        }

        /// <summary>
        /// On success the spectators popup is hidden and a confirmation tip is shown.
        /// </summary>
        private void JoinSpectator()
        {
            GroupMgr.Inst.BecomeSpectator().OnCommandSuccess(t =>
            {
                PageMgr.Hide("PopPage_GroupSpectators");
                TipsMgr.Inst.Create("JoinSpectatorSuccess");
            });
        }
        #endregion
    }
}
