/*
 * Runs a share popup that sends plane or battle detail content to the global chat, team or friend
 * channel. The "type" parameter sets the titles and decides which of two cool-down counters is
 * used. OnTapConfirm checks that the chosen channel is unlocked and that the cool-down has ended,
 * then opens SocialPage, going through the friend picker when the friend channel is chosen. A
 * share-success message starts a one-second countdown, and CheckColdDown turns its counters into
 * CanConfirm and the confirm button text.
 */
using System.Collections;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_ShareToSocial : AbstractPage
    {
        public int ActiveIndex
        {
            get => _privateActiveIndexProperty.GetValue();
            set => _privateActiveIndexProperty.SetValue(value);
        }

        public bool CanConfirm
        {
            get => _privateCanConfirmProperty.GetValue();
            set => _privateCanConfirmProperty.SetValue(value);
        }

        public string ConfirmTip
        {
            get => _privateConfirmTipProperty.GetValue();
            set => _privateConfirmTipProperty.SetValue(value);
        }
        
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        
        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value);
        }

        private readonly Property<int> _privateActiveIndexProperty = new Property<int>();
        private readonly Property<bool> _privateCanConfirmProperty = new Property<bool>();
        private readonly Property<string> _privateConfirmTipProperty = new Property<string>();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateTipProperty = new Property<string>();

        /// <summary>
        /// Cool-down length in seconds, copied into the counter for the current share type.
        /// </summary>
        private int CoodTime = 120;

        private SocialShareType _shareType;

        private Coroutine _coroutine;
        /// <summary>
        /// Index 0 is the plane cool-down and index 1 the battle detail cool-down; values at or
        /// below zero mean sharing is allowed.
        /// </summary>
        private int[] _coldDownTimes = new int[2];

        public override void OnCreate()
        {
            CanConfirm = true;
            // The listener is added in OnCreate and removed only in OnDestroy, so it stays in
            // place while the page is hidden.
            Messenger.AddListener("MSG_ShareInfoSuccess", StartCountDown);
        }

        public override void OnBringIn()
        {
            _shareType = (SocialShareType)Param.TryPopGet("type", 0);
            if (_shareType == SocialShareType.Plane)
            {
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("PlaneShare"));
                Tip = LanguageManager.GetValue("PlaneShareToChannel");
            }
            else
            {
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ReportShare"));
                Tip = LanguageManager.GetValue("ReportShareToChannel");
            }

            CheckColdDown();
            // Resets the selected channel to index 0 each time the page is shown.
            OnTapBtn(0);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener("MSG_ShareInfoSuccess", StartCountDown);
        }

        private void OnTapConfirm()
        {
            SocialPage.SocialSubPageTyp socialIndex = SocialPage.SocialSubPageTyp.None;

            // Index 0 is global chat, 1 is team, and any other value is friends.
            switch (ActiveIndex)
            {
                case 0:
                    if (!GameFuncMgr.IsWorldChatUnlock)
                    {
                        if (!GameFuncMgr.IsWorldChatLevelUnlock)
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("GlobalChatUnlockTip", Color.white);
                            return;
                        }

                        if (!GameFuncMgr.IsWorldChatRegisterTimeUnlock)
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("SpeakingTimeTip", Color.white);
                            return;
                        }

                        // Reached when world chat is locked even though the level and
                        // register-time checks pass; the tap is dropped without a tip.
                        return;
                    }

                    socialIndex = SocialPage.SocialSubPageTyp.GlobalChatPage;
                    break;
                case 1:
                    if (!GameFuncMgr.IsTeamOpened())
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TeamFunctionLocked"));
                        return;
                    }

                    if (!Singleton<UserProfile>.Inst.InTeam)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NotJoinTeam"));
                        return;
                    }

                    socialIndex = SocialPage.SocialSubPageTyp.TeamPage;
                    break;
                default:
                    if (!GameFuncMgr.IsFriendOpen())
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("FriendFunctionLocked");
                        return;
                    }

                    if (ProfileMgr.FriendSysProfile.GetFriendsCount() <= 0)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("NoFriendTip");
                        return;
                    }

                    socialIndex = SocialPage.SocialSubPageTyp.FriendPage;
                    break;
            }

            if (_shareType == SocialShareType.BattleDetail)
            {
                if (CanConfirm)
                {
                    if (socialIndex ==SocialPage.SocialSubPageTyp.FriendPage)
                    {
                        // The cool-down is checked again when a friend is picked, because a
                        // countdown can start while the picker is open.
                        System.Action<int> Func = (int id) =>
                        {
                            if (CanConfirm)
                            {
                                ShareBattleDetail(socialIndex, id);
                                // The first analytics value is 0 when the opener passed
                                // "fromResult" as true and 1 otherwise; Param.Get reads the value
                                // without removing it.
                                GA.GameAnalysis.GA_SharePlaneAndMail(Param.Get<bool>("fromResult", false) ? 0 : 1, ActiveIndex);
                            }
                            else
                            {
                                MonoSingletonAC<TipsMgr>.Inst.Create("ShareCoolDown");
                            }
                        };

                        PageMgr.ShowPopPage("PopPage_ShareChooseFriend", PageParam.Hash("send", Func));
                    }
                    else
                    {
                        ShareBattleDetail(socialIndex);
                        GA.GameAnalysis.GA_SharePlaneAndMail(Param.Get<bool>("fromResult", false) ? 0 : 1, ActiveIndex);
                    }
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("ShareCoolDown");
                }
            }
            else
            {
                if (CanConfirm)
                {
                    if (socialIndex ==SocialPage.SocialSubPageTyp.FriendPage)
                    {
                        System.Action<int> Func = (int id) =>
                        {
                            if (CanConfirm)
                            {
                                SharePlane(socialIndex, id);
                                // Friend plane shares always report 2 and 2, while other plane
                                // shares report the selected channel index.
                                GA.GameAnalysis.GA_SharePlaneAndMail(2, 2);
                            }
                            else
                            {
                                MonoSingletonAC<TipsMgr>.Inst.Create("ShareCoolDown");
                            }
                        };

                        PageMgr.ShowPopPage("PopPage_ShareChooseFriend", PageParam.Hash("send", Func));
                    }
                    else
                    {
                        SharePlane(socialIndex);
                        GA.GameAnalysis.GA_SharePlaneAndMail(2, ActiveIndex);
                    }
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("ShareCoolDown");
                }
            }
        }

        private void OnTapBtn(params object[] param)
        {
            // Boxes and unboxes the channel index; the first argument must be an int or the cast
            // throws.
            ActiveIndex = (int)param[0];
        }

        private void ShareBattleDetail(SocialPage.SocialSubPageTyp index, int id = 0)
        {
            var data = Param.Get<string>("data", null);
            // The opener's "cb" callback runs and the page hides before SocialPage opens with the
            // shared data.
            Param.Get<System.Action>("cb", null)?.Invoke();
            Hide(true);
            var param = PageParam.Hash("shareType", _shareType,
                "index", index,"data", data, "id", id);
            PageMgr.ShowBasePage("SocialPage", param);
        }

        private void SharePlane(SocialPage.SocialSubPageTyp index, int id = 0)
        {
            var param = PageParam.Hash("shareType", _shareType,
                "index", index, "id", id);
            PageMgr.ShowBasePage("SocialPage", param);
            Hide(true);
        }

        private void StartCountDown()
        {
            // A new share stops the previous countdown; the new coroutine decrements both
            // counters, so a counter that was still running keeps counting down.
            if (_coroutine != null)
            {
                MonoSingletonAC<Invoker>.Inst.StopCoroutine(_coroutine);    
            }

            // The coroutine runs on the Invoker singleton rather than on this page, so it keeps
            // counting while the page is hidden.
            _coroutine = MonoSingletonAC<Invoker>.Inst.StartCoroutine(CountdownTimer());
        }

        private IEnumerator CountdownTimer()
        {
            // Waits one frame, then starts the cool-down for the current share type.
            yield return null;

            if (_shareType == SocialShareType.Plane)
            {
                _coldDownTimes[0] = CoodTime;
            }
            else if (_shareType == SocialShareType.BattleDetail)
            {
                _coldDownTimes[1] = CoodTime;
            }

            CheckColdDown();

            // Decrements both counters every real-time second, so the idle counter goes below
            // zero, which still counts as allowed. For example, a plane share sets index 0 to 120,
            // the button reads "120S", then "119S" one second later, and it reads "Ok" after 120
            // ticks.
            while (_coldDownTimes[0] > 0 || _coldDownTimes[1] > 0)
            {
                yield return new WaitForSecondsRealtime(1f);
                for (int i = 0; i < _coldDownTimes.Length; i++)
                {
                    _coldDownTimes[i]--;
                }
                CheckColdDown();
            }
            
            CheckColdDown();
            _coroutine = null;
        }

        /// <summary>
        /// When the share type is neither Plane nor BattleDetail, CanConfirm keeps its previous
        /// value.
        /// </summary>
        private void CheckColdDown()
        {
            if (_shareType == SocialShareType.Plane)
            {
                CanConfirm = _coldDownTimes[0] <= 0;
            }
            else if (_shareType == SocialShareType.BattleDetail)
            {
                CanConfirm = _coldDownTimes[1] <= 0;
            }
            
            if (CanConfirm)
            {
                ConfirmTip = LanguageManager.GetValue("Ok");
            }
            else
            {
                if (_shareType == SocialShareType.Plane)
                {
                    ConfirmTip = _coldDownTimes[0] + "S";
                }
                else if (_shareType == SocialShareType.BattleDetail)
                {
                    ConfirmTip = _coldDownTimes[1] + "S";
                }
            }
        }
    }
}
