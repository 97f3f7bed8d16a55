/*
 * Shows the level-up popup. On bring-in it reads the new level from the page parameters and builds
 * unlock rows: a diamond reward, features keyed by level, a newly unlocked boss and newly owned
 * planes. Once the page has fully appeared, a coroutine animates the container and then each row
 * in turn, and isTweening blocks closing while it runs. After the rows, positive multiples of five
 * may show a story dialog. On dismiss a tutorial step may be completed and a rating prompt may
 * open for certain levels. UILevelUpUnlockItem_UGUI is the bindable row type the list holds.
 */
using UnityEngine;
using UIBinding;
using Dravinix;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using System;
using System.Linq;

namespace VelviVo
{
    public class PopPage_LevelUpPage : AbstractPage
    {
        #region Bindings
        /// <summary>
        /// Created in the constructor, like the unlock collection, rather than inline.
        /// </summary>
        private readonly IntProperty _privateLevelProperty;

        public IntProperty LevelProperty => _privateLevelProperty;

        public int Level
        {
            get => LevelProperty.GetValue();
            set => LevelProperty.SetValue(value);
        }

        private readonly Collection<UILevelUpUnlockItem_UGUI> _privateUnlockItems;

        public Collection<UILevelUpUnlockItem_UGUI> UnlockItems => _privateUnlockItems;

        /// <summary>
        /// Levels that get their own story key, "UpCon_Lv_" plus the level; other multiples of five
        /// fall back to a random key from the pools below.
        /// </summary>
        private static List<int> FixedDramaLevel = new List<int>() { 5, 65, 70, 75 };

        /// <summary>
        /// Random story keys used when Han.Exist() is true at the time of the level-up.
        /// </summary>
        private static List<string> HangarRandomDramaKey = new List<string>()
        {
            "UpCon_Rnd_A1",
            "UpCon_Rnd_A2",
            "UpCon_Rnd_A3",
            "UpCon_Rnd_A4",
            "UpCon_Rnd_A5",
            "UpCon_Rnd_A6",
        };
        
        /// <summary>
        /// Random story keys used when Han does not exist but BattleManager does.
        /// </summary>
        private static List<string> BattlefieldRandomDramaKey = new List<string>()
        {
            "UpCon_Rnd_B1",
            "UpCon_Rnd_B2",
            "UpCon_Rnd_B3",
            "UpCon_Rnd_B4",
        };

        #endregion Bindings


        /// <summary>
        /// Continue shares the close path, so it is also ignored while the animation runs.
        /// </summary>
        public void OnTapContinue()
        {
            OnTapClose();
        }

        /// <summary>
        /// Copy of the level read in RefreshPage; ShowStoryDialog and CheckRatePage later read this
        /// field, not the binding.
        /// </summary>
        private int level;

        /// <summary>
        /// Set from the start of PlayTween until the last row has appeared; OnTapClose returns
        /// early while it is true.
        /// </summary>
        private bool isTweening;

        public HorizontalOrVerticalLayoutGroup layoutGroup;

        /// <summary>
        /// Maps a player level to the features unlocked at it. It belongs to the instance and
        /// RefreshPage adds to it, so those additions persist across later bring-ins of the same
        /// page.
        /// </summary>
        public Dictionary<int, List<UnlockFuncType>> FuncLevelDic;

        private static string RateUrl
        {
            get
            {
                // Replaces "index" with "redirect" in the server address and appends type=rate
                // plus the platform, channel id and app identifier as query values; only the ok
                // button of the rating popup uses it.
                return ServerConfig.ServerAddress.Replace("index", "redirect")
                + string.Format("?type={0}&platform={1}&channelId={2}&identifier={3}", "rate",
                    Dravinix.GameFramework.GameConfig.Platform, Dravinix.GameFramework.GameConfig.ChannelId, Application.identifier);
            }
        }

        public PopPage_LevelUpPage() : base()
        {
            _privateLevelProperty = new IntProperty();
            _privateUnlockItems = new Collection<UILevelUpUnlockItem_UGUI>();
            // Fixed level table; a level with no entry here, such as 9 or 11, adds no feature rows
            // unless it matches the infinite battle level merged in at refresh.
            var tmpDic = new Dictionary<int, List<UnlockFuncType>>();

            tmpDic.Add(2, new List<UnlockFuncType>() { UnlockFuncType.Func_DailyTask });
            tmpDic.Add(3, new List<UnlockFuncType>() { UnlockFuncType.Func_Team });
            tmpDic.Add(4, new List<UnlockFuncType>() { UnlockFuncType.Func_Friend, UnlockFuncType.Func_DrGhost });
            tmpDic.Add(5, new List<UnlockFuncType>() { UnlockFuncType.Func_4V4 });
            tmpDic.Add(6, new List<UnlockFuncType>() { UnlockFuncType.Func_CPA_C, UnlockFuncType.Func_WorldChat, UnlockFuncType.Func_Group });
            tmpDic.Add(7, new List<UnlockFuncType>() { UnlockFuncType.Func_SMT ,UnlockFuncType.Func_Blueprint});
            tmpDic.Add(8, new List<UnlockFuncType>() { UnlockFuncType.Func_CPA_B, UnlockFuncType.Func_Laboratory });
            tmpDic.Add(10, new List<UnlockFuncType>() { UnlockFuncType.Func_CPA_A, UnlockFuncType.Func_Territory });
            tmpDic.Add(12, new List<UnlockFuncType>() { UnlockFuncType.Func_CPA_S });
            tmpDic.Add(19, new List<UnlockFuncType>() { UnlockFuncType.Func_PrototypeEquipment });
            tmpDic.Add(20, new List<UnlockFuncType>() { UnlockFuncType.Func_AirBase });

            FuncLevelDic =tmpDic;
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Reset before refreshing so the page can be closed until the new animation starts.
            isTweening = false;
            RefreshPage();
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // The animation starts only after the bring-in transition has finished.
            StartCoroutine(PlayTween());
        }

        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            // During tutorial step State_10_5 a friendly hint dialog opens, and its callback
            // completes that step; SetSibling is then called on the guider.
            if (HangarGuider.Exist && HangarGuider.Inst.Step == TutorialStep.State_10_5)
            {
                PageAdapter.ShowFriendlyDialog(() => { HangarGuider.Inst.CompleteCurrentState(); }, "tHint_UpgradePlane");
                HangarGuider.Inst.SetSibling();
            }
            // The rating check runs on every dismiss, after the tutorial handling.
            CheckRatePage();
        }
        protected override void OnTapClose()
        {
            // Taps during the entrance animation are swallowed so the sequence is not cut off
            // partway.
            if (isTweening)
            {
                return;
            }
            base.OnTapClose();
        }

        private void RefreshPage()
        {
            // The level is unboxed from Param["level"] as an int and stored both in the field and
            // in the Level binding.
            level = (int)Param["level"];
            Level = level;
            // reward
            UnlockItems.Clear();
            // The list is cleared first so rows from an earlier show do not pile up. The first row
            // is always the diamond reward from the misc config, shown as "+" and the amount, so
            // an amount of 50 reads "+50".
            UnlockItems.Add(new UILevelUpUnlockItem_UGUI()
            {
                Msg = "+" + CfgDataCollection.GetMiscCfgData().UpgradeRwdDmd.ToString(),
                IsReward = true
            });

            // The infinite battle level is read from GameFuncMgr at refresh time and merged into
            // the table, either as a new entry or appended to that level's list; the Contains
            // check keeps repeated refreshes from adding it twice.
            int levelDicInfiniteLevel = GameFuncMgr.UnlockInfiniteBattleLimit;
            if (!FuncLevelDic.ContainsKey(levelDicInfiniteLevel))
            {
                FuncLevelDic.Add(levelDicInfiniteLevel, new List<UnlockFuncType>()
                {
                    UnlockFuncType.Func_InfiniteBattle
                });
            }
            else
            {
                if (!FuncLevelDic[levelDicInfiniteLevel].Contains(UnlockFuncType.Func_InfiniteBattle))
                {
                    FuncLevelDic[levelDicInfiniteLevel].Add(UnlockFuncType.Func_InfiniteBattle);
                }
            }
            
            
            // func
            FuncLevelDic.TryGetValue(level, out var tmpFuncList);
            // TryGetValue leaves the list null for a level with no entry, so no feature rows are
            // added. A laboratory unlock also flags the local profile so the lab shows as newly
            // unlocked.
            if (tmpFuncList != null && tmpFuncList.Count > 0)
            {
                for (int i = 0; i < tmpFuncList.Count; i++)
                {
                    UnlockItems.Add(new UILevelUpUnlockItem_UGUI()
                    {
                        Msg = GetFuncLanguage(tmpFuncList[i]),
                        IsReward = false
                    });
                    if (tmpFuncList[i] == UnlockFuncType.Func_Laboratory)
                    {
                        ProfileMgr.LocalUserProfile.IsNewUnlockLab = true;
                    }
                }
            }
            
            // 解锁Boss
            var bossLevel = CfgDataCollection.GetMapRefreshCfgData().GetUnlockBossAtPlayerLevel(level);
            // A boss row is added only when the map refresh config gives a positive boss level for
            // this player level and boss data exists for it.
            if (bossLevel>0)
            {
                var boss = CfgDataCollection.GetMapBossDataMgr().GetBossData(bossLevel);
                if (boss != null)
                {
                    UnlockItems.Add(new UILevelUpUnlockItem_UGUI()
                    {
                        Msg = global::LanguageManager.GetValue("UnlockBoss", 
                            LocalizeUtils.GetBossName(boss.level), 
                            boss.displayLev),
                        IsReward = false
                    });
                }
            }

            // new plane
            foreach (var newPlaneInfo in FightStatusDataMgr.NewUnlockedAndOwnedPlane)
            {
                // One row for each plane in FightStatusDataMgr.NewUnlockedAndOwnedPlane: the
                // localized prefix followed by the plane's full name.
                UnlockItems.Add(new UILevelUpUnlockItem_UGUI()
                {
                    Msg = LanguageManager.GetValue("UnlockNewPlane") + LocalizeUtils.GetPlaneFullName(newPlaneInfo),
                    IsReward = false
                });
            }

            // Five or more rows make the spacing negative so they overlap to fit. For example, the
            // reward, three features and one plane make 5 rows and get -22, while four rows get 5.
            layoutGroup.spacing = UnlockItems.Count >= 5 ? -22 : 5;
        }

        /// <summary>
        /// Maps a feature to its localized text. Most types choose a key that is looked up at the
        /// end, while the four class challenge types return early.
        /// </summary>
        private string GetFuncLanguage(UnlockFuncType type)
        {
            string tmpStr = string.Empty;
            switch (type)
            {
                case UnlockFuncType.Func_DailyTask:
                    tmpStr = "GameFuncUnlock_DailyTask";
                    break;
                case UnlockFuncType.Func_Team:
                    tmpStr = "GameFuncUnlock_Team";
                    break;
                case UnlockFuncType.Func_Friend:
                    tmpStr = "GameFuncUnlock_Friend";
                    break;
                case UnlockFuncType.Func_DrGhost:
                    tmpStr = "GameFuncUnlock_DrGhost";
                    break;
                case UnlockFuncType.Func_CPA_C:
                case UnlockFuncType.Func_CPA_B:
                case UnlockFuncType.Func_CPA_A:
                case UnlockFuncType.Func_CPA_S:
                    // The grade is the last character of the enum name, so Func_CPA_S yields 'S',
                    // which is passed as the argument of the shared class challenge text.
                    return LanguageManager.GetValue("GameFuncUnlock_ClassChallenge", type.ToString().Last());
                case UnlockFuncType.Func_4V4:
                    tmpStr = "GameFuncUnlock_Pvp4";
                    break;
                case UnlockFuncType.Func_WorldChat:
                    tmpStr = "GameFuncUnlock_GlobalChat";
                    break;
                case UnlockFuncType.Func_Group:
                    tmpStr = "GameFuncUnlock_Group";
                    break;
                case UnlockFuncType.Func_Laboratory:
                    tmpStr = "GameFuncUnlock_Lab";
                    break;
                case UnlockFuncType.Func_Territory:
                    tmpStr = "GameFuncUnlock_Territory";
                    break;
                case UnlockFuncType.Func_SMT:
                    tmpStr = "GameFuncUnlock_SeasonGuide";
                    break;
                case UnlockFuncType.Func_Blueprint:
                    tmpStr = "GameFuncUnlock_BlueprintItem";
                    break;
                case UnlockFuncType.Func_InfiniteBattle:
                    tmpStr = "GameFuncUnlock_AirSupremacy";
                    break;
                case UnlockFuncType.Func_AirBase:
                    tmpStr = "GameFuncUnlock_AirBase";
                    break;
                case UnlockFuncType.Func_PrototypeEquipment:
                    tmpStr = "GameFuncUnlock_PrototypeEquipment";
                    break;
            }

            // A type without a case leaves the key empty, and that empty key is what gets looked
            // up.
            return LanguageManager.GetValue(tmpStr);
        }

        /// <summary>
        /// Waits use YieldTime on real time and every tween calls SetUpdate(true), so the sequence
        /// runs independent of Time.timeScale. With n rows it takes about 0.2 + 0.5 + 0.5 + 0.5·n
        /// seconds before the story step, which is 2.7 s for 3 rows.
        /// </summary>
        private IEnumerator PlayTween()
        {
            isTweening = true;
            Dravinix.UnitsAudioHelper.PlayUIClip("BringinLevelUpPage");
            yield return StartCoroutine(YieldTime(0.2f));
            Transform containerItemTrans = transform.Find("Container");
            // The container is made visible, then scales to 0.8 over 0.3 s, and later moves to
            // local (0, 180, 0) over 0.2 s.
            containerItemTrans.GetComponent<CanvasGroup>().alpha = 1;
            DOTween.To(() =>
            {
                return containerItemTrans.localScale;
            }, x =>
            {
                containerItemTrans.localScale = x;
            }, Vector3.one * 0.8f, 0.3f).SetUpdate(true);
            yield return StartCoroutine(YieldTime(0.5f));
            DOTween.To(() =>
            {
                return containerItemTrans.localPosition;
            }, x =>
            {
                containerItemTrans.localPosition = x;
            }, new Vector3(0, 180, 0), 0.2f).SetUpdate(true);
            yield return StartCoroutine(YieldTime(0.5f));
            List<Transform> subItems = new List<Transform>();
            // Rows are taken from the children of Grid/ItemList at this moment, not from
            // UnlockItems, and each one needs a CanvasGroup for the fade.
            Transform funcItemListTransform = transform.Find("Grid/ItemList");
            for (int i = 0; i < funcItemListTransform.childCount; i++)
            {
                subItems.Add(funcItemListTransform.GetChild(i));
            }
            for (int i = 0; i < subItems.Count; i++)
            {
                Dravinix.UnitsAudioHelper.PlayUIClip("LevelUpRewardItem", false);
                Transform tmpTrans = subItems[i];
                CanvasGroup tmpTransGroup = tmpTrans.GetComponent<CanvasGroup>();
                // Each row scales to 1 and fades to full alpha over 0.3 s with a sound, and the
                // next row starts 0.5 s later.
                DOTween.To(() =>
                {
                    return tmpTrans.localScale;
                }, x =>
                {
                    tmpTrans.localScale = x;
                }, Vector3.one * 1f, 0.3f).SetUpdate(true);
                DOTween.To(() => tmpTransGroup.alpha, (alpha) => tmpTransGroup.alpha = alpha, 1, 0.3f).SetUpdate(true);
                yield return StartCoroutine(YieldTime(0.5f));
            }
            // Closing is allowed again before the story dialog, so the page can be closed while
            // the dialog is showing.
            isTweening = false;

            yield return StartCoroutine(ShowStoryDialog());
        }

        /// <summary>
        /// Polls Time.realtimeSinceStartup once per frame, so the wait ignores time scale and ends
        /// on the first frame at or after needTime.
        /// </summary>
        private IEnumerator YieldTime(float needTime)
        {
            float beginTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - beginTime < needTime)
            {
                yield return null;
            }
        }

        private IEnumerator ShowStoryDialog()
        {
            yield return null;
            // Waits one frame, then goes on only for positive multiples of five: level 10 passes,
            // while level 12 or 0 stops here.
            if (level<=0 || level%5!=0)
            {
                yield break;
            }
            // Story
            string storyKey = string.Empty;
            // Level 65 gives "UpCon_Lv_65". A level such as 10 picks uniformly among the hangar
            // keys when Han exists, otherwise among the battlefield keys when BattleManager
            // exists; if neither exists it gets no key and nothing is shown.
            if (FixedDramaLevel.Contains(level))
            {
                storyKey = "UpCon_Lv_"+level.ToString();
            }
            else
            {
                if (Han.Exist())
                {
                    var storyIndex = UnityEngine.Random.Range(0, HangarRandomDramaKey.Count);
                    storyKey = HangarRandomDramaKey[storyIndex];
                }
                else if (BattleManager.Exist())
                {
                    var storyIndex = UnityEngine.Random.Range(0, BattlefieldRandomDramaKey.Count);
                    storyKey = BattlefieldRandomDramaKey[storyIndex];
                }
            }
            if (!string.IsNullOrEmpty(storyKey))
            {
                List<DialogText> dialogTexts = new List<DialogText>()
                    {
                        new DialogText(storyKey,0)
                    };
                PageParam param = PageParam.Hash("dialogText", dialogTexts, "block", true, "alpha", 0.8f);
                // The coroutine polls this flag every frame and ends only when the dialog's close
                // callback clears it.
                bool isDialogActive = true;
                PageAdapter.ShowStoryDialog(param, () =>
                {
                    isDialogActive = false;
                });
                while (isDialogActive)
                {
                    yield return null;
                }
            }
        }

        private void CheckRatePage()
        {
            // Prompts at level 5 and then every third level: 5, 8, 11, 14 and so on.
            if (level >= 5 && (level - 5) % 3 == 0)
            {
                ShowRatePage();
            }
        }

        public static void ShowRatePage()
        {
            // Returns at once on the iPhone player; elsewhere it builds a confirm popup whose ok
            // handler opens RateUrl.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return;
            }
            PageParam param = new PageParam();
            string tipString = "RateHint";
            string okString = global::LanguageManager.GetValue("RateReview");
            string cancelString = global::LanguageManager.GetValue("RateLater");
            param["tips"] = tipString;
            param["okText"] = okString;
            param["cancelText"] = cancelString;
            Action okHandle = () =>
            {
                DravinixApplication.OpenURL(RateUrl);
            };
            param["okHandle"] = okHandle;
            // The title key depends on a channel check from GameConfigExtensions.
            string titleString = global::LanguageManager.GetValue(GameConfigExtensions.IsSuperJoyChannel() ? "RateTitle_OverG" : "RateTitle");
            param["title"] = titleString;
            PageMgr.ShowPopPage("PopPage_Appraise", param);
        }
    }

    /// <summary>
    /// Bindable row for the level-up list: Msg holds the text and IsReward marks the reward row
    /// apart from unlock rows.
    /// </summary>
    public class UILevelUpUnlockItem_UGUI : ItemContext
    {
        #region Bindings
        private readonly BoolProperty _privateIsRewardProperty = new BoolProperty();
        
        public bool IsReward
        {
            get => _privateIsRewardProperty.GetValue();
            set => _privateIsRewardProperty.SetValue(value);
        }

        private readonly Property<string> _privateMsgProperty = new Property<string>();

        public Property<string> MsgProperty => _privateMsgProperty;

        public string Msg
        {
            get => MsgProperty.GetValue();
            set => MsgProperty.SetValue(value);
        }

        #endregion Bindings
    }
}
