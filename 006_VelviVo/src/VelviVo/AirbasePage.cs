/*
 * Drives the main airbase screen: bound header values (alias, level, season score and stage icon),
 * a row of economy resources, and flags that gate the tutorial, research, build and menu buttons.
 * Bringing the page in subscribes to the user and airbase profile messages and refreshes
 * everything once. Finishing bring-in runs the tutorial check, season check, camera block,
 * facility upgrade tips and weather, and may open the ranking pop page at once. While the page is
 * shown, Update runs a once-per-second pass that syncs the ghost facility display and refreshes
 * the JZGR entry.
 */
using System;
using UnityEngine;
using Dravinix;
using System.Collections.Generic;
using VelviVo;
using UnityEngine.SceneManagement;

namespace VelviVo
{
    public class AirbasePage : AbstractPage
    {
        /// <summary>
        /// Starts at 0, so the first per-second pass runs once realtimeSinceStartup passes 1.
        /// </summary>
        private float _lastUpdateTime; //* 计算每秒执行一次

        //* 头像的数据
        private readonly UIBinding.Property<string> _privateSeasonRankProperty = new UIBinding.Property<string>();
        public string SeasonRank
        {
            get => _privateSeasonRankProperty.GetValue();
            set => _privateSeasonRankProperty.SetValue(value); 
        }
        
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }            
        
        private readonly UIBinding.Property<string> _privateSeasonScoreProperty = new UIBinding.Property<string>();
        public string SeasonScore
        {
            get => _privateSeasonScoreProperty.GetValue();
            set => _privateSeasonScoreProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateShowTutorialBtnProperty = new UIBinding.Property<bool>();
        public bool ShowTutorialBtn
        {
            get => _privateShowTutorialBtnProperty.GetValue();
            set => _privateShowTutorialBtnProperty.SetValue(value);
        }  
        
        private readonly UIBinding.Property<UnityEngine.Vector2> _privateTutorialPosProperty = new UIBinding.Property<UnityEngine.Vector2>();
        public UnityEngine.Vector2 TutorialPos
        {
            get => _privateTutorialPosProperty.GetValue();
            set => _privateTutorialPosProperty.SetValue(value);
        } 
        
        private readonly UIBinding.BoolProperty _privateCantResearchProperty = new UIBinding.BoolProperty();
        public bool CantResearch
        {
            get => _privateCantResearchProperty.GetValue();
            set => _privateCantResearchProperty.SetValue(value);
        }
        
        /// <summary>
        /// 当前是否存在升级建筑
        /// </summary>
        private readonly UIBinding.BoolProperty _privateIsUpgradingProperty = new UIBinding.BoolProperty();
        public bool IsUpgrading
        {
            get => _privateIsUpgradingProperty.GetValue();
            set => _privateIsUpgradingProperty.SetValue(value);
        }
        
        /// <summary>
        /// 当前赛季是否即将结束
        /// </summary>
        private readonly UIBinding.BoolProperty _privateShowSeasonEndTipProperty = new UIBinding.BoolProperty();
        public bool ShowSeasonEndTip
        {
            get => _privateShowSeasonEndTipProperty.GetValue();
            set => _privateShowSeasonEndTipProperty.SetValue(value);
        }
        
        /// <summary>
        /// 当前隐藏菜单按钮
        /// </summary>
        private readonly UIBinding.BoolProperty _privateHideBtnProperty = new UIBinding.BoolProperty();
        public bool HideBtn
        {
            get => _privateHideBtnProperty.GetValue();
            set => _privateHideBtnProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateCanUpgradeNodeProperty = new UIBinding.BoolProperty();
        public bool CanUpgradeNode
        {
            get => _privateCanUpgradeNodeProperty.GetValue();
            set => _privateCanUpgradeNodeProperty.SetValue(value);
        }
        
        public UIBinding.Collection<EconomyModel> EconomyList { get; } = new UIBinding.Collection<EconomyModel>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            SetBtnsVisible(true);
            // These listeners are removed again in OnDismiss; both events end in
            // RefreshUserProfile, directly or through RefreshProfile.
            Messenger.AddListener("UserProfileUpdate", RefreshUserProfile);
            Messenger.AddListener("AirbaseProfileUpdate", RefreshProfile);
            RefreshProfile();
        }

        public override void OnFinishBringIn()
        {
            CheckTutorial();
            ProfileMgr.AirbaseSeasonProfile.CheckSeasonOrLevelChanged();
            // The camera stays blocked for as long as Tutorial31 is incomplete.
            MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Tutorial31));
            CheckFacilityUpgradeTip();
            MonoSingleton<AirbaseEnv>.Inst.ActivateWeather(true);
            // 从基地中点击直接进入排行版
            if (SGData.PopBool("DirectEnterMyAirbaseLeaderBoard", false, SGData.DataScope.Game))
            {
                // The flag is read from game-scope SGData with a default of false; when it is set,
                // the ranking pop page opens right after bring-in.
                OnTapRank();
            }
        }

        private void Update()
        {
            // 每秒执行一次
            float now = Time.realtimeSinceStartup;
            // Example: after a pass at 10.2, a frame at 11.1 does nothing and a frame at 11.3
            // runs. Storing now rather than adding 1 lets frame gaps stretch each interval
            // slightly past a second.
            if (_lastUpdateTime + 1.0f < now)
            {
                UpdatePerSecond();
                _lastUpdateTime = now;
            }
        }

        private void UpdatePerSecond()
        {
            //检查周围GHost数量，扩大建筑
            CheckGHost();
            //每秒钟刷新“繁荣度”的显示
            CheckJZGR();
        }

        /// <summary>
        /// 刷新繁荣度的显示，此处没有实际的数据变动，只负责数据刷新
        /// </summary>
        private void CheckJZGR()
        {
            // Only entries bound to resource JZGR are refreshed each second; the other entries are
            // not touched here.
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyModel eco = EconomyList.GetItem(i);
                if (eco.BindResId != "JZGR")
                {
                    continue;
                }
                
                eco.RefreshVal();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            MnpltHelper.ExitCurrentState();
            Messenger.RemoveListener("UserProfileUpdate", RefreshUserProfile);
            Messenger.RemoveListener("AirbaseProfileUpdate", RefreshProfile);
        }

        /// <summary>
        /// Handles AirbaseProfileUpdate and the first bring-in. It also runs RefreshUserProfile, so
        /// the header and economy list refresh together with the airbase values. The CantResearch
        /// value set here is what later blocks OnTapTech and OnTapBuild.
        /// </summary>
        private void RefreshProfile()
        {
            RefreshUserProfile();
            IsUpgrading = ProfileMgr.AirbaseProfile.IsAnyUpgrading();
            int seasonScore = ProfileMgr.AirbaseProfile.SeasonScore;
            SeasonScore = seasonScore.ToString();
            // GetProgress maps the season score to a stage through its out parameter, and that
            // stage selects the icon shown as SeasonRank.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(seasonScore, out int level);
            SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(level);
            CantResearch = ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd();
            CanUpgradeNode = ProfileMgr.AirbaseProfile.GetCanUpgradeNodeNum() > 0;
            MonoSingleton<AirbaseFacilitySiteMgr>.Inst.UpdateMyFacility();
        }

        private void RefreshUserProfile()
        {
            UserAlias = Singleton<UserProfile>.Inst.UserAlias;
            Level = Singleton<UserProfile>.Inst.Level;
            RefreshEconomy();
            //开启过一次新手引导后就不再显示重做按钮
            if (ShowTutorialBtn && ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Tutorial31))
            {
                ShowTutorialBtn = false;
            }
        }

        private void RefreshEconomy()
        {
            // The base order is JS, JZGR, diamond, and each unlocked facility inserts at the
            // front. With both unlocked the list reads SY, GC, JS, JZGR, diamond. The list is
            // rebuilt on every user profile refresh.
            List<string> resList = new List<string>()
            {
                "JS",
                "JZGR",
                "diamond",
            };
            if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.GHostHouse))
            {
                resList.Insert(0, "GC");
            }

            if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.CrashCenter))
            {
                resList.Insert(0, "SY");
            }
            PageHepler.Init(EconomyList, resList.ToArray());
            //最后一个需要加入对齐
            EconomyList.GetItem(EconomyList.Count - 1).MoreAlign = true;
        }

        public void OnTapBack()
        {
            MonoSingleton<AirbaseEnv>.Inst.GoToLevel2();
        }

        /// <summary>
        /// 点击排行版
        /// </summary>
        public void OnTapRank()
        {
            PageMgr.ShowPopPage<PopPage_AirbaseRank>();
        }

        public void OnTapExpTip()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("ExpBubble", BubbleDirection.LeftTop);
        }

        /// <summary>
        /// After the season ends, the tech and build taps both show the BattlePassEnd_Tip tip
        /// instead. Otherwise tech opens the tech page and hides this one.
        /// </summary>
        public void OnTapTech()
        {
            if (CantResearch)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattlePassEnd_Tip");
                return;
            }
            PageMgr.ShowBasePage<AirbaseTechPage>();
            Hide(true);
        }

        public void OnTapBuild()
        {
            // Leaves the current manipulation state even when the tap is then refused.
            MnpltHelper.ExitCurrentState();
            if (CantResearch)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattlePassEnd_Tip");
                return;
            }
            PageMgr.ShowPopPage<PopPage_AirbaseBuild>();
        }

        /// <summary>
        /// 等级里面的手册说明
        /// </summary>
        public void OnClickSeasonRank()
        {
            PageMgr.ShowBasePage<AirBaseStarManualPage>();
        }

        private void CheckTutorial()
        {
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Tutorial31))
            {
                ShowTutorialBtn = true;
                // Projects the Commander site into viewport coordinates from 0 to 1 and scales
                // them component-wise by the parent rect size. Example: viewport (0.5, 0.25) in a
                // 1920 by 1080 rect gives (960, 270). On a fringe screen x moves to 870, and the
                // fixed lift below makes y 290.
                TutorialPos = (Vector2)Camera.main!.WorldToViewportPoint(MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindSite((int)AirbaseFacilityType.Commander).transform.position) * transform.parent.GetComponent<RectTransform>().rect.size;
                if (CanvasPaddingHelper.IsFringeScreen)
                {
                    TutorialPos += new Vector2(-90.0f, 0f);
                }

                TutorialPos += new Vector2(0, 20);
                MonoSingletonAC<TutorialMgr>.Inst.StartWork(TutorialStage.Tutorial31);
            }
            else
            {
                ShowTutorialBtn = false;
                // With Tutorial31 done, the button is hidden and control passes to
                // TutorialMgr.CheckTutorial.
                MonoSingletonAC<TutorialMgr>.Inst.CheckTutorial();
            }
        }

        public void OnTapShowTutorialBtn()
        {
            // Opens AirBaseRebuildBubble, whose tap rebuilds the Commander facility.
            MonoSingletonAC<BubbleManager>.Inst.Show("AirBaseRebuildBubble", BubbleDirection.LeftTop, PageParam.Hash());
        }

        /// <summary>
        /// 星球是否展开的指令缓存，仅触发时更改
        /// </summary>
        private bool ghostOpened = false;

        /// <summary>
        /// 检查周围的GHost数量，扩大星球
        /// </summary>
        private void CheckGHost()
        {
            // ShowGHostFacility is called only when the state changes, once per opening or
            // closing. Because the cache starts false, nothing is called while the state stays
            // closed.
            bool ghostOpen = ProfileMgr.AirBaseGHostHouseProfile.CheckGHostOpen(out _);
            if (ghostOpen != ghostOpened)
            {
                MonoSingleton<AirbaseFacilitySiteMgr>.Inst.ShowGHostFacility(ghostOpen);
                ghostOpened = ghostOpen;
            }
        }

        private void OnTapSettings()
        {
            PageMgr.ShowPopPage("PopPage_SettingPage");
        }

        public void SetBtnsVisible(bool show)
        {
            // HideBtn stores the inverse, so passing true clears it.
            HideBtn = !show;
        }

        /// <summary>
        /// 等级点击
        /// </summary>
        public void OnTapScore()
        {
            PageHepler.ShowResBubble("AirbaseSeasonScore", BubbleDirection.TopLeft);
        }

        /// <summary>
        /// 检查有哪些建筑升级了
        /// </summary>
        private void CheckFacilityUpgradeTip()
        {
            // Collects each real facility that is built, is not mid-upgrade, and is reported by
            // LocalUserProfile as upgraded outside the airbase, together with the kind of change.
            List<(AirbaseFacilityData data, int upgradeType)> lst = new List<(AirbaseFacilityData data, int upgradeType)>();
            foreach (var kv in ProfileMgr.AirbaseProfile.Facility)
            {
                AirbaseFacilityData fData = kv.Value;
                if (!(fData.IsRealFacility && fData.IsBuild && !fData.IsUpgrading && ProfileMgr.LocalUserProfile.IsUpgradeOutOfAirbase(fData, out int upgradeType)))
                {
                    continue;
                }
                    
                lst.Add((fData, upgradeType));
            }
            if (lst.Count > 0)
            {
                bool playSound = false;
                foreach (var entry in lst)
                {
                    var fData = entry.data;
                    var upgradeType = entry.upgradeType;
                    // 0 picks the build text, 1 the upgrade text, and any other value the rebuild
                    // text.
                    string key = upgradeType switch
                    {
                        0 => "BuildSuccess",
                        1 => "UpgradeSuccess",
                        _ => "ReBuildSuccess"
                    };
                    string msg = LanguageManager.GetAddColonValue(key) + AirbaseFacilityUtils.GetFacilityName(fData.Id, fData.FacilityType);
                    MonoSingletonAC<TipsMgr>.Inst.AddToQueue(msg, Color.white, 2.0f);

                    // Ruined facilities still get a text tip but no particle, and they don't count
                    // toward the sound. The sound plays at most once, however many facilities
                    // qualify.
                    if (!ProfileMgr.GameEtcProfile.IsFacilityRuined(fData.Id))
                    {
                        playSound = true;
                        AirbaseFacility facility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(fData.Id);
                        if (facility != null)
                        {
                            WorldParticleUnitMgr.Play("建筑升级完成", facility.transform.position);
                        }
                    }
                }
                if (playSound)
                {
                    UnitsAudioHelper.PlayUIClip("BuildAirbaseComplete");
                }
            }
            // Called whether or not any facility qualified.
            ProfileMgr.LocalUserProfile.RemoveFacilityUpgrade();
        }

    }
}
