/*
 * Pops up a notice that counts down to the nearest territory battle the team is waiting for and
 * lets the player go to the territory page. OnBringIn finds that region and turns its remaining
 * seconds into a target Time.time. Update counts down to that target, refreshes the text about
 * once a second and closes the page when time runs out. Agreeing re-checks reputation and battle
 * status before navigating, and leaves any current group first after a confirmation dialog.
 */
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class Territory_NoticeTips : AbstractPage
    {
        [Property("LeftTime")] public string LeftTime { get; set; }

        private int _regionId;
        private float _battleTm;
        private float _lastRefreshTm;

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // With no region the method returns without setting the timer, so _battleTm keeps its
            // earlier value, 0 on first use, and Update treats the time as already passed.
            _regionId = TerritoryUtils.GetNearestWaitBattleTerritoryBattle(out double leftTime);
            if (_regionId <= 0)
            {
                return;
            }
            _lastRefreshTm = _battleTm = Time.time + (float)leftTime;
        }

        private void Update()
        {
            float leftTime = _battleTm - Time.time;
            if (leftTime <= 0)
            {
                OnTapClose();
            }
            // After a refresh _lastRefreshTm holds the remaining seconds, so the text updates once
            // leftTime has fallen by at least one second: with 10.0 stored, 9.4 is skipped and 9.0
            // refreshes.
            if (_lastRefreshTm - leftTime < 1.0f) return;
            _lastRefreshTm = leftTime;
            LeftTime = TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.AutoDay);
        }

        public void OnTapDisagree()
        {
            OnTapClose();
        }

        public void OnTapAgree()
        {
            if(!PageHepler.CheckReputation()) return;
            // The status is read at tap time, not at bring-in, and any status other than
            // WaitBattle shows a failure tip instead of navigating.
            if (ProfileMgr.TerritoryProfile.GetTerritoryBattleStatus(Singleton<UserProfile>.Inst.TeamId, _regionId) ==
                TerritoryBattleStatus.WaitBattle)
            {
                if (PageMgr.IsPageActive(nameof(TerritoryPage)))
                {
                    OnTapClose();
                }
                else
                {
                    if (MonoSingleton<Dravinix.Realtime.GroupMgr>.Inst.CurrentGroup != null)
                    {
                        string battleType;
                        var group = MonoSingleton<Dravinix.Realtime.GroupMgr>.Inst.CurrentGroup;
                        // The dialog names the group's kind, checked in order: a friendly battle
                        // first, then any non-zero ActMode, otherwise a plain group battle.
                        if (group.IsFriendlyBattle)
                        {
                            battleType = LanguageManager.GetValue("TeamBattleTitle");
                        }
                        else if (group.ActMode != 0)
                        {
                            battleType = LanguageManager.GetValue("ClassChallenge");
                        }
                        else
                        {
                            battleType = LanguageManager.GetValue("GroupBattle");
                        }
                        DialogPage.Show("Tip", LanguageManager.GetValue("ForwardToEmpireWarConfirmMsg", battleType), string.Empty, "Cancel", null, "Ok",
                            () =>
                            {
                                // The territory page opens only after leaving the group completes.
                                MonoSingleton<Dravinix.Realtime.GroupMgr>.Inst.LeaveGroup(false).OnCommandComplete(result =>
                                {
                                    PageMgr.ShowBasePage(nameof(TerritoryPage));
                                });
                            }, true, true, default, "H_BTN_Red_S");
                    }
                    else
                    {
                        PageMgr.ShowBasePage(nameof(TerritoryPage));
                    }
                }
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("JoinEmpireWarFailed");
            }

            // Runs on every path past the reputation check, so the notice closes whether or not
            // navigation happened.
            OnTapClose();
        }

        readonly Property<string> _privateLeftTimeProperty = new Property<string>();
    }

}
