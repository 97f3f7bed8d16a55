/*
 * Shows a countdown prompt before a Champions League match and, on agreement, moves the player
 * into that match's battle group. OnBringIn snapshots the current prepare group's id and battle
 * time. Update turns that time into a ticking LeftTime label and closes the prompt when the time
 * runs out. OnTapAgree re-checks the snapshot before joining. When the player is already in
 * another group, joining waits for a confirmation dialog and for LeaveGroup to complete.
 */
using UnityEngine;
using EF5 = Dravinix.Base.EF5;
using Dravinix;
using Dravinix.Base;
using Dravinix.Realtime;

namespace VelviVo
{
    public class ChampionsLeague_NoticeTips : AbstractPage
    {
        private int _regionId;
        /// <summary>
        /// Absolute battle start on the server clock; Update subtracts the server timestamp from it
        /// to get the time left.
        /// </summary>
        private double _battleTm;
        /// <summary>
        /// Remaining time at the last label redraw. It is seeded with the absolute battle time, so
        /// on the first Update the difference equals the current server timestamp and the label is
        /// always drawn.
        /// </summary>
        private double _lastRefreshTm;
        private string curGroupId;

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateDetailsProperty = new UIBinding.Property<string>();
        public string Details { get { return _privateDetailsProperty.GetValue(); } set { _privateDetailsProperty.SetValue(value); } }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            var hitGroup = MonoSingleton<CLGroupMgr>.Inst.GetCurrentPrepareGroup();
            // With no prepare group the fields keep their earlier or default values.
            if(hitGroup == null)
            {
                return;
            }
           
            if(hitGroup.GameMode == EF5.GameMode.GroupBattle)
            {
                Details = LanguageManager.GetValue("PrepareGroupMatchConfirmMsg");
            }
            else
            {
                Details = LanguageManager.GetValue("PrepareFinalMatchConfirmMsg");
            }
            curGroupId = hitGroup.Id;
            _lastRefreshTm = _battleTm = hitGroup.BattleTime;
        }

        private void Update()
        {
            var unixBattleTm = _battleTm - TimeManager.Inst.ServerTimestamp;
            if (unixBattleTm <= 0)
            {
                OnTapClose();
            }
            // Throttle: redraw only after the remaining time has dropped by at least one whole
            // unit since the last redraw. For example, last 30.4 and now 30.1 skips, while 29.4
            // redraws.
            if (_lastRefreshTm - unixBattleTm < 1)
            {
                return;
            }
            _lastRefreshTm = unixBattleTm;
            LeftTime = TimeFormatter.FormatTime(unixBattleTm);
        }

        public void OnTapDisagree()
        {
            OnTapClose();
        }

        public void OnTapAgree()
        {
            var curGroup = MonoSingleton<CLGroupMgr>.Inst.GetCurrentPrepareGroup();
            if (curGroup == null)
            {
               
                OnTapClose();
                return;
            }
            // The prepare group may have changed since the prompt opened, and a group other than
            // the one shown is not joined.
            if(curGroup.Id != curGroupId)
            {
                OnTapClose();
                return;
            }

            if (PageMgr.IsPageActive("PopPage_Versus"))
            {
                OnTapClose();
                return;
            }

            if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
            {
                string modeStr;
                if ( MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsFriendlyBattle)
                {
                    modeStr = LanguageManager.GetValue("TeamBattleTitle");
                }
                else if (MonoSingleton<GroupMgr>.Inst.CurrentGroup.ActMode != 0)
                {
                    modeStr = LanguageManager.GetValue("ClassChallenge");
                }
                else
                {
                    modeStr = LanguageManager.GetValue("GroupBattle");
                }

                string content = "";

                if (curGroup.GameMode == EF5.GameMode.GroupBattle)
                {
                    content = LanguageManager.GetValue("GoGroupMatchConfirmMsg",modeStr);
                }
                else
                {
                    content = LanguageManager.GetValue("GoFinalMatchConfirmMsg",modeStr);
                }
                // The join runs in the dialog's Ok callback, and only after LeaveGroup's command
                // completes, so the player leaves the current group before entering the battle
                // group; the prompt itself closes right away below.
                DialogPage.Show("Tip",
                content, string.Empty, "Cancel", null,
                "Ok",
                () =>
                {
                    MonoSingleton<GroupMgr>.Inst.LeaveGroup().OnCommandComplete((t) =>
                    {
                        CLGroupMgr.JoinChampionsLeagueBattleGroup(curGroup.Id, curGroup.GameMode);
                    });
                },true,true,null,"H_BTN_Red_S");
            }
            else
            {
                CLGroupMgr.JoinChampionsLeagueBattleGroup(curGroup.Id, curGroup.GameMode);
            }
            OnTapClose();
        }
    }
}
