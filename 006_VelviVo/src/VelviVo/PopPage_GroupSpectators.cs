/*
 * Shows the spectator list of a group, fills a fixed number of rows, and offers one button to join
 * or leave as a spectator. OnBringIn takes the group and the join and leave callbacks, then
 * subscribes to TBGroupMgr updates for a TBGroup or to GroupMgr updates for any other group. Each
 * update re-reads the group and calls Refresh again, and it closes the page once the group is gone
 * or no longer allows spectators. OnDismiss removes the same handler, chosen by the _isTerritory
 * flag that was set at bring-in.
 */
using System;
using Dravinix.Realtime;
using Dravinix;
using Dravinix.Tools;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class PopPage_GroupSpectators: AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public Vector2 BgSize
        {
            get => _privateBgSizeProperty.GetValue();
            set => _privateBgSizeProperty.SetValue(value);
        }
        
        public string SpectatorCntStr
        {
            get => _privateSpectatorCntStrProperty.GetValue();
            set => _privateSpectatorCntStrProperty.SetValue(value);
        }
        
        public bool IsSpectator
        {
            get => _privateIsSpectatorProperty.GetValue();
            set => _privateIsSpectatorProperty.SetValue(value);
        }
        
        public string BtnIcon
        {
            get => _privateBtnIconProperty.GetValue();
            set => _privateBtnIconProperty.SetValue(value);
        }

        public Collection<GroupSpectatorOperateItem> SpectatorList => _privateSpectatorList;

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Vector2Property _privateBgSizeProperty = new Vector2Property();
        private readonly Property<string> _privateSpectatorCntStrProperty = new Property<string>();
        private readonly BoolProperty _privateIsSpectatorProperty = new BoolProperty();
        private readonly Property<string> _privateBtnIconProperty = new Property<string>();
        private readonly Collection<GroupSpectatorOperateItem> _privateSpectatorList = new Collection<GroupSpectatorOperateItem>();
        
        private IGroup _group;
        private Action _leaveAction;
        private Action _joinAction;
        
        /// <summary>
        /// True when the group is a TBGroup; it decides the background size, the event to subscribe
        /// to, and whether spectators are filtered by team.
        /// </summary>
        private bool _isTerritory;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SpectatorList"));
        }

        public override void OnBringIn()
        {
            _group = Param.TryPopGet("group", (IGroup)null);
            _leaveAction = Param.TryPopGet("leaveAction", (Action)null);
            _joinAction = Param.TryPopGet("joinAction", (Action)null);

            _isTerritory = _group is TBGroup;
            // A TBGroup gets a 1244 by 832 background; every other group gets 1030 by 710.
            BgSize = _isTerritory ? new Vector2(1244, 832) : new Vector2(1030, 710);
            
            Refresh();

            if (_isTerritory)
            {
                TBGroupMgr.OnGroupListUpdateEvent += OnTerritoryGroupListUpdate;
            }
            else
            {
                GroupMgr.OnGroupUpdateEvent += OnGroupUpdate;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            if (_isTerritory)
            {
                TBGroupMgr.OnGroupListUpdateEvent -= OnTerritoryGroupListUpdate;
            }
            else
            {
                GroupMgr.OnGroupUpdateEvent -= OnGroupUpdate;
            }

            base.OnDismiss(destroyed);
        }

        private void OnGroupUpdate()
        {
            // Uses GroupMgr's current group, not the group passed in, and closes the page when
            // that group is missing or has spectating turned off.
            if (GroupMgr.Inst.CurrentGroup == null || !GroupMgr.Inst.CurrentGroup.AllowSpectator)
            {
                Hide(true);
                return;
            }
            _group = GroupMgr.Inst.CurrentGroup;
            Refresh();
        }

        private void OnTerritoryGroupListUpdate()
        {
            // Looks the group up again by its previous id; when the lookup fails, gives something
            // other than a TBGroup, or spectating is off, the pattern check below closes the page.
            _group = TBGroupMgr.Inst.GetGroup(_group.Id);
            if (_group is not TBGroup { AllowSpectator: true })
            {
                Hide(true);
                return;
            }
            Refresh();
        }

        /// <summary>
        /// Reuses rows by index: each spectator fills the next row, empty rows pad the list up to
        /// the mode's limit, and RemoveMoreoutItem drops the rows past the last one used.
        /// </summary>
        private void Refresh()
        {
            if (_group == null)
            {
                Hide(true);
                return;
            }
            
            var collection = _group.ActorProperties;
            
            int collectionIdx = 0;
            int curCnt = 0;
            int limit = GroupUtils.GetGroupSpectatorCountLimit(_group.GameMode);
            bool isSelf = false;

            if (collection != null && collection.Count > 0)
            {
                string clientId = RealtimeMgr.Inst.ClientId;
                int teamId = ProfileMgr.TeamProfile.TeamId;
                foreach (var data in collection)
                {
                    // Only actors whose IsSpectator value is exactly 1 are listed.
                    if (data.Value.Get<int>((byte)ActorProperty.IsSpectator) != 1)
                        continue;
                    
                    // In a TBGroup, spectators from other teams are skipped, so the list and the
                    // count cover only the local team.
                    if (_isTerritory && data.Value.Get<int>((byte)ActorProperty.TeamId) != teamId)
                        continue;
                    
                    var item = collectionIdx++.GetItem(SpectatorList);
                    item.FillData(data.Value, _group);
                    curCnt++;

                    if (item.ClientId == clientId)
                    {
                        isSelf = true;
                    }
                }
            }

            // Pads the list with cleared rows. For example, with a limit of 5 and 2 spectators,
            // rows 0 and 1 hold players, rows 2 to 4 are empty, and the count reads 2/5. With more
            // spectators than the limit, no padding is added and every spectator keeps a row.
            while (collectionIdx < limit)
            {
                var item = collectionIdx++.GetItem(SpectatorList);
                item.FillData(null, _group);
            }
            PageHepler.RemoveMoreoutItem(collectionIdx, SpectatorList);
            
            SpectatorCntStr = LanguageManager.GetAddColonValue("Spectator") + $"{curCnt}/{limit}";
            IsSpectator = isSelf;

            if (IsSpectator)
            {
                // The red icon marks the leave action; a non-spectator sees gray while a TBGroup
                // battle is running and green otherwise.
                BtnIcon = "H_BTN_Red_S";
            }
            else
            {
                BtnIcon = (_group is TBGroup { IsBattleStarted: true}) ? "H_BTN_Gray_S" : "H_BTN_Green_S";
            }
        }

        private void OnTapBtn()
        {
            // Joining is blocked during a started TBGroup battle, but a current spectator can
            // still leave.
            if (!IsSpectator && _group is TBGroup { IsBattleStarted: true})
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattleStartInProgress");
                return;
            }

            if (IsSpectator)
            {
                _leaveAction?.Invoke();
            }
            else
            {
                _joinAction?.Invoke();
            }
        }
    }
}
