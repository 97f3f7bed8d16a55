/*
 * Shows one of three battle-pass tracks, selected by BtnIndex, as a bound page with titles,
 * progress amount, premium lock state, price and one row per reward tier. On bring-in it reads the
 * requested track from the page parameters, rebuilds the rows, scrolls to the row just before the
 * first claimable one, and starts a countdown that refreshes once per second. While the page is
 * shown, each "UserProfileUpdate" message reruns Refresh, so rows pick up newly earned or claimed
 * rewards. OnDismiss removes that listener and cancels the timer, so it must stay paired with
 * OnBringIn.
 */
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Activity_BattlePass : AbstractPage
    {
        /// <summary>
        /// Countdown text, rewritten by RefreshPerSec every second while the page is shown.
        /// </summary>
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        public string Time
        {
            get
            {
                return this._privateTimeProperty.GetValue();
            }
            set
            {
                this._privateTimeProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Selected track, 0, 1 or 2. Every config and profile lookup below uses it. Refresh throws
        /// for any other value, because its switch expression has no default arm.
        /// </summary>
        private readonly Property<int> _privateBtnIndexProperty = new Property<int>();

        public int BtnIndex
        {
            get
            {
                return this._privateBtnIndexProperty.GetValue();
            }
            set
            {
                this._privateBtnIndexProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateTitleImgProperty = new Property<string>();

        public string TitleImg
        {
            get
            {
                return this._privateTitleImgProperty.GetValue();
            }
            set
            {
                this._privateTitleImgProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateTipsProperty = new Property<string>();

        public string Tips
        {
            get
            {
                return this._privateTipsProperty.GetValue();
            }
            set
            {
                this._privateTipsProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateTaskTitleProperty = new Property<string>();

        public string TaskTitle
        {
            get
            {
                return this._privateTaskTitleProperty.GetValue();
            }
            set
            {
                this._privateTaskTitleProperty.SetValue(value, false);
            }
        }

        private readonly Property<int> _privateTaskAmtProperty = new Property<int>();

        public int TaskAmt
        {
            get
            {
                return this._privateTaskAmtProperty.GetValue();
            }
            set
            {
                this._privateTaskAmtProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// True while the premium tier of the current track has not been bought; set from IsAdvBuy
        /// in RefreshTitle.
        /// </summary>
        private readonly Property<bool> _privateExtLockedProperty = new Property<bool>();

        public bool ExtLocked
        {
            get
            {
                return this._privateExtLockedProperty.GetValue();
            }
            set
            {
                this._privateExtLockedProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privatePriceProperty = new Property<string>();

        public string Price
        {
            get
            {
                return this._privatePriceProperty.GetValue();
            }
            set
            {
                this._privatePriceProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateExtIconProperty = new Property<string>();

        public string ExtIcon
        {
            get
            {
                return this._privateExtIconProperty.GetValue();
            }
            set
            {
                this._privateExtIconProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateNormalIconProperty = new Property<string>();

        public string NormalIcon
        {
            get
            {
                return this._privateNormalIconProperty.GetValue();
            }
            set
            {
                this._privateNormalIconProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Raised by OnBuyPrivilege and reset to false on every OnRefresh and OnDismiss, so the
        /// flag does not carry over into a later showing.
        /// </summary>
        private readonly Property<bool> _privatePlayUnlockEffectProperty = new Property<bool>();

        public bool PlayUnlockEffect
        {
            get
            {
                return this._privatePlayUnlockEffectProperty.GetValue();
            }
            set
            {
                this._privatePlayUnlockEffectProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Holds one BattlePassItem per config tier, in tier order, and is refilled by position on
        /// each refresh.
        /// </summary>
        private readonly Collection<BattlePassItem> _privateTaskList = new Collection<BattlePassItem>();

        public Collection<BattlePassItem> TaskList
        {
            get
            {
                return _privateTaskList;
            }
        }

        public ScrollRect ScrollRect;

        /// <summary>
        /// False while the scroll started in OnRefresh is running, and true once its completion
        /// callback fires.
        /// </summary>
        public bool IsMoveEnd
        {
            get;
            private set;
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            OnRefresh();
            // Profile changes only rebuild titles and rows. They do not re-read subIndex or scroll
            // again.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            // InvokeRepeating finds the method by its string name, so renaming RefreshPerSec stops
            // the countdown without any compile error.
            InvokeRepeating("RefreshPerSec", 0f, 1f);
        }

        public override void OnDismiss(bool destroyed)
        {
            PlayUnlockEffect = false;
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            // CancelInvoke with no arguments stops every pending Invoke on this component,
            // including the countdown.
            CancelInvoke();
        }

        public override void OnRefresh()
        {
            // Takes the requested track from the "subIndex" page parameter and falls back to track
            // 0 when none is given.
            int key = Param.TryPopGet("subIndex", 0);

            // The finger hint is hidden only when the track actually changes, not on a refresh of
            // the same track.
            if (BtnIndex != key)
            {
                NewbieTaskUtils.HideFingerTween(true);
            }

            PlayUnlockEffect = false;
            BtnIndex = key;
            Refresh();
            int targetRow = 0;

            // Finds the first row with a claimable reward and targets the row before it. For
            // example, if rows 0–2 are claimed and row 3 is claimable, targetRow becomes 2.
            for (int i = 0; i < TaskList.Count; i++)
            {
                BattlePassItem item = TaskList.GetItem(i);
                if (item.NormalCanReceive || item.ExtCanReceive)
                {
                    targetRow = i - 1;
                    break;
                }
            }

            // When row 0 is the first claimable, or nothing is claimable, targetRow is -1 or 0 and is
            // held at 0.
            if (targetRow < 0)
            {
                targetRow = 0;
            }

            IsMoveEnd = false;

            // Scrolls over 0.3 seconds with linear easing. The callback sets IsMoveEnd so other
            // code can tell when the scroll has finished.
            ScrollRectExtend.Move2TargetPosition(ScrollRect, targetRow, 0.3f, Vector2.zero, Ease.Linear, delegate
            {
                IsMoveEnd = true;
            });

            // Fills in the countdown for the newly chosen track immediately, instead of waiting
            // for the next timer tick.
            RefreshPerSec();
        }
        
        /// <summary>
        /// Maps track to icon number: 0→1, 1→3, 2→2. For example, track 1 yields
        /// "FalconActionIcon_3_1" and "FalconActionIcon_3_2". It then rebuilds the titles and the
        /// rows.
        /// </summary>
        private void Refresh()
        {
            int iconNumber = BtnIndex switch
            {
                0 => 1,
                1 => 3,
                2 => 2,
            };

            NormalIcon = string.Format("FalconActionIcon_{0}_1", iconNumber);
            ExtIcon = string.Format("FalconActionIcon_{0}_2", iconNumber);
            RefreshTitle();
            RefreshTaskList();
        }

        /// <summary>
        /// Picks the localized tips, the task title and a title image per track; only Chinese
        /// Simplified gets the _CH image, and every other language gets _EN. It then reads the
        /// track's progress amount and premium purchase state.
        /// </summary>
        private void RefreshTitle()
        {
            if (BtnIndex == 0)
            {
                Tips = LanguageManager.GetValue("LevelsClearedTip");
                TaskTitle = LanguageManager.GetAddColonValue("LevelsCleared");
                TitleImg = ((LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified) ? "Campaign_Title_CH" : "Campaign_Title_EN");
            }
            else if (BtnIndex == 1)
            {
                Tips = LanguageManager.GetValue("MatchesWonTip");
                TaskTitle = LanguageManager.GetAddColonValue("MatchesWon");
                TitleImg = ((LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified) ? "PvPMaster_Title_CH" : "PvPMaster_Title_EN");
            }
            else if (BtnIndex == 2)
            {
                Tips = LanguageManager.GetValue("WavesClearedTip");
                TaskTitle = LanguageManager.GetAddColonValue("WavesCleared");
                TitleImg = ((LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified) ? "Breakthrough_Title_CH" : "Breakthrough_Title_EN");
            }

            TaskAmt = ProfileMgr.BattlePassProfile.GetAmt(BtnIndex);
            ExtLocked = !ProfileMgr.BattlePassProfile.IsAdvBuy(BtnIndex);
        }

        /// <summary>
        /// Reads the track's tier list and IAP id from config and shows that product's price. It
        /// then sets up one row per tier, in order, passing the track index to each row. The final
        /// row count goes to RemoveMoreoutItem, so rows left over from a track with more tiers do
        /// not stay in the list.
        /// </summary>
        private void RefreshTaskList()
        {
            BattlePassCfgData battlePassCfgData = CfgDataCollection.GetBattlePassCfgData();
            List<BattlePassCfgItem> taskList = battlePassCfgData.GetTaskList(BtnIndex);
            int iap = battlePassCfgData.GetIAP(BtnIndex);
            IAPProduct productByPrimaryKey = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iap);
            Price = productByPrimaryKey.Price;
            int rowCount = 0;

            foreach (BattlePassCfgItem item in taskList)
            {
                UIBindingHelper.GetItem<BattlePassItem>(rowCount++, TaskList).SetUp(item, BtnIndex);
            }

            PageHepler.RemoveMoreoutItem(rowCount, TaskList);
        }

        /// <summary>
        /// Converts the track's IAP id, as a string, into a store product id through the product-id
        /// config, then starts the purchase with no callback.
        /// </summary>
        public void OnTapBuy()
        {
            int iap = CfgDataCollection.GetBattlePassCfgData().GetIAP(BtnIndex);
            IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID(iap.ToString()), null);
        }

        public void OnBuyPrivilege(string iapId)
        {
            PlayUnlockEffect = true;
        }

        /// <summary>
        /// Uses the same scan as OnRefresh but returns the index of the first claimable row itself,
        /// or -1 when no row is claimable. The result reflects TaskList as of the last refresh.
        /// </summary>
        public int GetFirstCanReceiveTaskIndex()
        {
            for (int i = 0; i < TaskList.Count; i++)
            {
                BattlePassItem item = TaskList.GetItem(i);
                if (item.NormalCanReceive || item.ExtCanReceive)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Joins the localized "EventEndsIn" label with the formatted time left for the current
        /// track.
        /// </summary>
        private void RefreshPerSec()
        {
            Time = LanguageManager.GetAddColonValue("EventEndsIn") + TimeFormatter.FormatTime(ProfileMgr.BattlePassProfile.GetLeftTime(BtnIndex));
        }
    }
}
