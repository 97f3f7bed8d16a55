/*
 * Offers a free test flight in one of the first-purchase planes the player has not yet tried.
 * OnBringIn builds the candidate list, hides at once when it is empty, and otherwise shows the
 * first candidate. SwitchPrev and SwitchNext flip between two candidates by setting SwitchIndex
 * and redrawing. The shown plane is _planeCodes[1 - SwitchIndex], so the index runs opposite to
 * list order. OnTapConfirm starts an offline match with the chosen plane, hides the page and logs
 * the trial.
 */
namespace VelviVo
{
    using System.Collections.Generic;
    using Dravinix.Aot;
    using Dravinix;
    using UIBinding;
    using Dravinix.Base.EF5;
    using Photon;
    using UnityEngine;

    public class PopPage_PlaneTrial : AbstractPage
    {
        public bool Silence
        {
            get
            {
                return _privateSilenceProperty.GetValue();
            }
            set
            {
                _privateSilenceProperty.SetValue(value);
            }
        }
        public bool CloseVisible
        {
            get
            {
                return _privateCloseVisibleProperty.GetValue();
            }
            set
            {
                _privateCloseVisibleProperty.SetValue(value);
            }
        }
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }
        public string PlaneIcon
        {
            get
            {
                return _privatePlaneIconProperty.GetValue();
            }
            set
            {
                _privatePlaneIconProperty.SetValue(value);
            }
        }
        public string CateIcon
        {
            get
            {
                return _privateCateIconProperty.GetValue();
            }
            set
            {
                _privateCateIconProperty.SetValue(value);
            }
        }
        public string PlaneName
        {
            get
            {
                return _privatePlaneNameProperty.GetValue();
            }
            set
            {
                _privatePlaneNameProperty.SetValue(value);
            }
        }

        public string PlaneLevel
        {
            get
            {
                return _privatePlaneLevelProperty.GetValue();
            }
            set
            {
                _privatePlaneLevelProperty.SetValue(value);
            }
        }
        public string PlaneScore
        {
            get
            {
                return _privatePlaneScoreProperty.GetValue();
            }
            set
            {
                _privatePlaneScoreProperty.SetValue(value);
            }
        }
        public string NatureIcon
        {
            get
            {
                return _privateNatureIconProperty.GetValue();
            }
            set
            {
                _privateNatureIconProperty.SetValue(value);
            }
        }
        public string PlaneNature
        {
            get
            {
                return _privatePlaneNatureProperty.GetValue();
            }
            set
            {
                _privatePlaneNatureProperty.SetValue(value);
            }
        }
        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value);
            }
        }
        public bool CanSwitch
        {
            get
            {
                return _privateCanSwitchProperty.GetValue();
            }
            set
            {
                _privateCanSwitchProperty.SetValue(value);
            }
        }
        /// <summary>
        /// 1 shows _planeCodes[0] and 0 shows _planeCodes[1]; these are the only values the page
        /// sets.
        /// </summary>
        public int SwitchIndex
        {
            get
            {
                return _privateSwitchIndexProperty.GetValue();
            }
            set
            {
                _privateSwitchIndexProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Selects the second candidate, so it needs two codes; CanSwitch is true only when there
        /// are two or more.
        /// </summary>
        public void SwitchPrev()
        {
            SwitchIndex = 0;
            RefreshPlaneInfo();
        }

        /// <summary>
        /// Returns to the first candidate, the one shown on opening.
        /// </summary>
        public void SwitchNext()
        {
            SwitchIndex = 1;
            RefreshPlaneInfo();
        }

        public void OnTapConfirm()
        {
            // Mode, map position and stage are taken from the current fight status and game room,
            // not from this page.
            GameMode gameMode = FightStatusDataMgr.GameMode;
            string mapPosId = FightStatusDataMgr.MapPosId;
            TerrainName terrainName = CfgDataCollection.GetMapCloudCfgData().GetScene(mapPosId);
            int stage = GameRoomMgr.Inst.Stage;
            string planeCode = _planeCodes[1 - SwitchIndex];
            // Stage and map position are passed under the byte keys shown, and the stage again as
            // its own argument. The coroutine runs on this component.
            StartCoroutine(PhotonHelper.OfflineMode(gameMode, terrainName, new Dictionary<byte, object>
            {
                { (byte)67, stage },
                { (byte)202, mapPosId },
            }, stage, planeCode));
            // Hides right after starting the coroutine, then records the chosen plane code for
            // analytics.
            Hide(true);
            GA.GameAnalysis.GA_PlaneTrial(planeCode);
        }

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("TestFlight");
            // Two localised tips are joined with a single line break.
            Tip = LanguageManager.GetValue("FirstTestFlightTestTip") + "\n" + LanguageManager.GetValue("FirstRechargeFlightTestTip");
            CloseVisible = true;
        }

        public override void OnBringIn()
        {
            // Rebuilt on every opening, so planes trialed since the last opening drop out.
            PreparePlanes();
            if (_planeCodes.Count == 0)
            {
                Hide(true);
                return;
            }
            
            // Switching is offered only with two or more candidates, and only the first two are
            // reachable.
            CanSwitch = _planeCodes.Count > 1;
            // Starts on _planeCodes[0].
            SwitchIndex = 1;
            RefreshPlaneInfo();
        }

        private void RefreshPlaneInfo()
        {
            string planeCode = _planeCodes[1 - SwitchIndex];
            // The category and nature icons below both come from this config entry.
            PlaneEtcInfo planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            PlaneName = LocalizeUtils.GetPlaneFullName(planeCode);
            PlaneIcon = UIDataUtils.GetPlaneTexturePath(planeCode, "");
            CateIcon = UIDataUtils.GetPlaneCategoryIcon(planeEtcInfo.Category);
            // Shows the plane's maximum upgrade level, not the player's own level for it.
            PlaneLevel = LanguageManager.GetValue("LevelNumber", CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode));
            NatureIcon = UIDataUtils.GetPlaneNatureIcon(planeEtcInfo.Nature);
            PlaneNature = LocalizeUtils.GetPlaneNature(planeEtcInfo.Nature);
            // The score is computed as if the plane were fully upgraded in tech and level,
            // counting performance only. "F0" rounds to a whole number, so 1234.6 shows as 1235.
            PlaneScore = (ProfileMgr.PlaneProfile.GetPlaneScoreWithFullTechAndLevel(planeCode, out _, PlaneScoreType.PerformanceOnly)).ToString("F0");
        }

        private void PreparePlanes()
        {
            _planeCodes.Clear();
            // Keeps a first-purchase plane only if it is not the room's current trial plane and
            // the battle record has no trial of it.
            foreach (string planeCode in PlaneProfile.FirstPurchasePlaneCode)
            {
                if (GameRoomMgr.Inst.TrialPlaneCode != planeCode && !ProfileMgr.BattleRecordProfile.IsPlaneTrialed(planeCode))
                {
                    _planeCodes.Add(planeCode);
                }
            }
        }

        private readonly BoolProperty _privateSilenceProperty = new BoolProperty();
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privatePlaneIconProperty = new Property<string>();
        private readonly Property<string> _privateCateIconProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly Property<string> _privatePlaneLevelProperty = new Property<string>();
        private readonly Property<string> _privatePlaneScoreProperty = new Property<string>();
        private readonly Property<string> _privateNatureIconProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNatureProperty = new Property<string>();
        private readonly Property<string> _privateTipProperty = new Property<string>();
        private readonly BoolProperty _privateCanSwitchProperty = new BoolProperty();
        private readonly IntProperty _privateSwitchIndexProperty = new IntProperty();
        /// <summary>
        /// Candidate plane codes; the initial capacity of two matches the two switch positions.
        /// </summary>
        private readonly List<string> _planeCodes = new List<string>(2);
    }
}
