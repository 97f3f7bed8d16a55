/*
 * Builds the detail panel for one airbase facility and manages the pooled per-facility widgets and
 * the menus that follow facilities on screen. AirbaseFacilityDetail.Init reads the facility's
 * config at a clamped level and fills the bindable properties. It then fills AttrList with one
 * item per attribute type taken from a static table, plus extra rows chosen by config values and
 * unlock checks; while the panel is enabled, every item is ticked once per second.
 * AirbaseFacilityHudMgr is a singleton whose Update, each frame, positions the build menu, shows
 * or hides the operate menus for the selected facility, and keeps one pooled Hud_AirbaseFacility
 * per visible facility, keyed by facility id. InitOperateMenu has to run before any per-facility
 * widget can appear, because it loads the template and CheckHuds skips all work while
 * facilityOperateMenu is null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIBinding;
using VelviVo;

namespace Dravinix
{
    /// <summary>
    /// Panel context filled by Init; every public property below is only a pass-through to one of
    /// the private UIBinding property objects declared here.
    /// </summary>
    public class AirbaseFacilityDetail : UIBinding.MonoBehaviourContext
    {
        private readonly Property<string> _privateIconFacilityProperty = new Property<string>();
        private readonly Property<string> _privateLevelProperty = new Property<string>();
        private readonly Property<string> _privateAddProperty = new Property<string>();
        private readonly Property<string> _privateProsperityStrProperty = new Property<string>();
        private readonly BoolProperty _privateShowProsperityProperty = new BoolProperty();
        /// <summary>
        /// Prosperity gained by the next level; Init sets it above zero only for a supplier in the
        /// Add state.
        /// </summary>
        private readonly IntProperty _privateAddProsperityProperty = new IntProperty();

        /// <summary>
        /// Attribute rows fetched by position through UIBindingHelper.GetItem; Init trims the rows
        /// past the last position it filled.
        /// </summary>
        public Collection<AirbaseFacilityAttrItem> AttrList { get; } = new Collection<AirbaseFacilityAttrItem>();
        
        /// <summary>
        /// Maps a facility's common type to the attribute rows Init shows first, in array order. A
        /// type with no entry gets no rows at all, not even the power-cost or support rows Init
        /// appends, because those are added only when an entry exists. Several types share the same
        /// arrays; for example, every AccGachaCoinPer and AccGalCoinPer variant shows a per-minute
        /// coin rate followed by ReadyReqBuildLastMs.
        /// </summary>
        private static readonly Dictionary<AirbaseFacilityCommonType, AirbaseFacilityAttrType[]> AttrDic =
            new Dictionary<AirbaseFacilityCommonType, AirbaseFacilityAttrType[]>
            {
                {AirbaseFacilityCommonType.PowerProduce, new[] {AirbaseFacilityAttrType.LimitPower,}},
                {
                    AirbaseFacilityCommonType.SupportFacility, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.IncreaseSupport
                    }
                },
                {
                    AirbaseFacilityCommonType.UtilityClub, new[]
                    {
                        AirbaseFacilityAttrType.PerBelieverCoinLimit, AirbaseFacilityAttrType.PerBelieverPowerCoin,
                        AirbaseFacilityAttrType.AddPowerMinusCoinCount
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGachaCoinPer0, new[]
                    {
                        AirbaseFacilityAttrType.OpenedCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGachaCoinPer1, new[]
                    {
                        AirbaseFacilityAttrType.OpenedCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGachaCoinPer2, new[]
                    {
                        AirbaseFacilityAttrType.OpenedCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGalCoinPer0, new[]
                    {
                        AirbaseFacilityAttrType.OpenedGalCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGalCoinPer1, new[]
                    {
                        AirbaseFacilityAttrType.OpenedGalCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGalCoinPer3, new[]
                    {
                        AirbaseFacilityAttrType.OpenedGalCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {
                    AirbaseFacilityCommonType.AccGalCoinPer2, new[]
                    {
                        AirbaseFacilityAttrType.OpenedGalCoinPerMin, AirbaseFacilityAttrType.ReadyReqBuildLastMs
                    }
                },
                {AirbaseFacilityCommonType.IncreaseSupport, new[] {AirbaseFacilityAttrType.IncreaseSupport}},
                {
                    AirbaseFacilityCommonType.AccConcurrent, new[]
                    {
                        AirbaseFacilityAttrType.EnhancelAddCoin
                    }
                },
                {
                    AirbaseFacilityCommonType.GachaConsum0, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ConsumePerMin1,
                        AirbaseFacilityAttrType.ConsumePerMin2
                    }
                },
                {
                    AirbaseFacilityCommonType.EnhanceFire, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.FirePowerSub, AirbaseFacilityAttrType.PowerMinus, AirbaseFacilityAttrType.EnhanceFireDesc
                    }
                },
                {
                    AirbaseFacilityCommonType.GachaConsum1, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ConsumePerMin1,
                        AirbaseFacilityAttrType.ConsumePerMin2
                    }
                },
                {
                    AirbaseFacilityCommonType.EnhancePower, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.FirePowerSub, AirbaseFacilityAttrType.PowerMinus, AirbaseFacilityAttrType.EnhanceFireDesc
                    }
                },
                {
                    AirbaseFacilityCommonType.IncreaseCodeEffect, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.BenefitCodeCoin
                    }
                },
                {
                    AirbaseFacilityCommonType.IncreaseDbCodeEffect, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.DbCodeEffect
                    }
                },
                {
                    AirbaseFacilityCommonType.GashaPro, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ConsumePerMin1,
                        AirbaseFacilityAttrType.ConsumePerMin2, AirbaseFacilityAttrType.BenefitProsperity
                    }
                },
                {
                    AirbaseFacilityCommonType.GachaEnvelope, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ConsumePerMin1,
                        AirbaseFacilityAttrType.ConsumePerMin2, AirbaseFacilityAttrType.BenefitEnvelopeRedCoin
                    }
                },
                {
                    AirbaseFacilityCommonType.StorageDbCoin, new[]
                    {
                        AirbaseFacilityAttrType.LimitDbCoin, AirbaseFacilityAttrType.AfterAddCount, AirbaseFacilityAttrType.DbCoinAddAfter
                    }
                },
                {
                    AirbaseFacilityCommonType.StorageGalCoin, new[]
                    {
                        AirbaseFacilityAttrType.LimitGalCoinForProsperity, AirbaseFacilityAttrType.LimitGalCoinForBoost,
                        AirbaseFacilityAttrType.AddAfterCountLimit
                    }
                },
                {
                    AirbaseFacilityCommonType.EnhanceProtect, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ProtectEffect
                    }
                },
                {
                    AirbaseFacilityCommonType.TotalRateEffect, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ConsumePerMin2,
                        AirbaseFacilityAttrType.ConsumePerMin1, AirbaseFacilityAttrType.TotalRateRequire
                    }
                },
                {
                    AirbaseFacilityCommonType.StorageDiamond, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.DiamondAddDailyCount
                    }
                },
                {
                    AirbaseFacilityCommonType.GachaConsum2, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.ConsumePerMin2,
                        AirbaseFacilityAttrType.ConsumePerMin1
                    }
                },
                {
                    AirbaseFacilityCommonType.Season, new[]
                    {
                        AirbaseFacilityAttrType.ConsumeCoin, AirbaseFacilityAttrType.DbCodeEffectTotalRate,
                        AirbaseFacilityAttrType.DbCoinTotalRate
                    }
                }
            };


        public string IconFacility
        {
            get { return _privateIconFacilityProperty.GetValue(); }
            set { _privateIconFacilityProperty.SetValue(value); }
        }

        public string Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value); }
        }

        public string Add
        {
            get { return _privateAddProperty.GetValue(); }
            set { _privateAddProperty.SetValue(value); }
        }
        
        public string ProsperityStr
        {
            get { return _privateProsperityStrProperty.GetValue(); }
            set { _privateProsperityStrProperty.SetValue(value); }
        }
        
        public bool ShowProsperity
        {
            get { return _privateShowProsperityProperty.GetValue(); }
            set { _privateShowProsperityProperty.SetValue(value); }
        }
        
        public int AddProsperity
        {
            get { return _privateAddProsperityProperty.GetValue(); }
            set { _privateAddProsperityProperty.SetValue(value); }
        }

        private void OnEnable()
        {
            // Runs RefreshPerSec at once and then every second; OnDisable cancels it, so the ticks
            // run only while the panel is enabled.
            InvokeRepeating(nameof(RefreshPerSec), 0, 1);
        }

        private void OnDisable()
        {
            // Cancels every Invoke on this behaviour, not just RefreshPerSec.
            CancelInvoke();
        }

        private void RefreshPerSec()
        {
            // Goes up to AttrList.Count only, so rows trimmed by Init stop receiving ticks.
            for (var i = 0; i < AttrList.Count; i++)
            {
                AttrList.GetItem(i).RefreshPerSec();
            }
        }

        /// <summary>
        /// Fills the panel for facilityId at level. The Add state previews an upgrade: it shows
        /// "+1" and, for prosperity suppliers, the gain to the next level. The header and config
        /// use the clamped showLevel, while each row's Init gets the unclamped level.
        /// </summary>
        public void Init(int facilityId, int level, AirbaseFacilityAttrState state)
        {
            int facilityCfgId = AirbaseFacilityTypeUtils.GetFacilityCfgId(facilityId);
            int maxLevel = CfgDataCollection.GetAirbaseFacilityCfgData().GetMaxLevel(facilityCfgId);
            // Keeps the config lookup inside 1..maxLevel; for example, with maxLevel 10, level 0
            // shows level 1 and level 12 shows level 10.
            int showLevel = Mathf.Clamp(level, 1, maxLevel);
            var cfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facilityCfgId, showLevel);
            IconFacility = cfg.Icon;
            Level = LanguageManager.GetValue("Lev", Mathf.Max(1, showLevel));
            // Only the Add state shows the "+1" marker; any other state leaves the text empty.
            Add = state == AirbaseFacilityAttrState.Add ? "+1" : "";
            
            var type = AirbaseFacilityUtils.GetFacilityType(facilityId);
            var commonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(type);
            // When commonType has no entry, arr stays null and the row-building block below is
            // skipped.
            AttrDic.TryGetValue(commonType, out var arr);

            // Prosperity is shown for a PowerProduce facility that can still level up, where the
            // next level's RequireProsperity is displayed, or for any facility whose current
            // config supplies prosperity.
            ShowProsperity = (type == AirbaseFacilityType.PowerProduce && showLevel < maxLevel)
                             || cfg.SupplyProsperity > 0;
            if (ShowProsperity)
            {
                // Capped at maxLevel, so a facility already at the top reads its own config as the
                // next one; for example, level 10 of 10 gives nextLevel 10 and an AddProsperity of
                // 0.
                int nextLevel = Mathf.Min(level + 1, maxLevel);
                var nextCfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facilityCfgId, nextLevel);
                if (type == AirbaseFacilityType.PowerProduce)
                {
                    // For PowerProduce the text is current prosperity over the next level's
                    // requirement, with the current value coloured by a rich-text tag when it
                    // falls short. For example, 80 against 100 gives a coloured 80 followed by
                    // /100, while 120 against 100 gives plain 120/100.
                    int curPro = ProfileMgr.AirbaseProfile.GetCurrentProsperity();
                    int reqPro = nextCfg.RequireProsperity;
                    ProsperityStr = curPro < reqPro ? $"<color=#ff7655>{curPro}</color>/{reqPro}" : $"{curPro}/{reqPro}";
                    AddProsperity = 0;
                }
                else
                {
                    // For suppliers the text is the current supply, and the Add state also shows
                    // the gain; for example, a supply of 5 now and 8 at the next level gives
                    // AddProsperity 3.
                    ProsperityStr = $"{cfg.SupplyProsperity}";
                    if (state == AirbaseFacilityAttrState.Add)
                    {
                        AddProsperity = nextCfg.SupplyProsperity - cfg.SupplyProsperity;
                    }
                    else
                    {
                        AddProsperity = 0;
                    }
                }
            }
            
            // index counts the filled rows; after this block it is the number of rows to keep.
            int index = 0;
            if (arr != null)
            {
                foreach (var attrType in arr)
                {
                    var item = UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(index++, AttrList);
                    item.Init(attrType, facilityId, level, state);
                }

                // A power-cost row follows the table rows whenever the current config has a
                // positive CostPower, whatever the facility type.
                if (cfg != null && cfg.CostPower > 0)
                {
                    var item = UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(index++, AttrList);
                    item.Init(AirbaseFacilityAttrType.ConsumePower, facilityId, level, state);
                }

                // Support-type facilities add up to two more rows, each only when the matching
                // facility is unlocked by the center level.
                if (commonType == AirbaseFacilityCommonType.SupportFacility || commonType == AirbaseFacilityCommonType.IncreaseSupport)
                {
                    if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.UtilityCoinGachaPar))
                    {
                        var item = UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(index++, AttrList);
                        item.Init(AirbaseFacilityAttrType.SupportCount, facilityId, level, state);
                    }
                    if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.UtilityCubageGachaPar))
                    {
                        var item = UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(index++, AttrList);
                        item.Init(AirbaseFacilityAttrType.CubageLimitCoin, facilityId, level, state);
                    }
                }

                // IncreaseSupport facilities end with two further rows. For example, with
                // CostPower 0 and both unlocks, such a facility shows IncreaseSupport,
                // SupportCount, CubageLimitCoin, EnhancedFacilityEffect and SupportEffect, five
                // rows in all.
                if (commonType == AirbaseFacilityCommonType.IncreaseSupport)
                {
                    var item = UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(index++, AttrList);
                    item.Init(AirbaseFacilityAttrType.EnhancedFacilityEffect, facilityId, level, state);
                    var item2 = UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(index++, AttrList);
                    item2.Init(AirbaseFacilityAttrType.SupportEffect, facilityId, level, state);
                }
            }

            var lastAttr = AttrList.GetItem(index - 1);
            if (lastAttr != null)
            {
                // The last filled row gets ShowLine turned off, so no line trails the list.
                lastAttr.ShowLine = false;
            }
           
            // Passed the count of filled rows, so rows past it, left from an earlier and longer
            // fill, are removed.
            PageHepler.RemoveMoreoutItem(index, AttrList);
        }

        /// <summary>
        /// Opens the general bubble in the Down direction with the localized prosperity title and
        /// description.
        /// </summary>
        private void OnTapProsperity()
        {
            string title = LanguageManager.GetValue("ResName_Prosperity");
            string msg = LanguageManager.GetValue("Desc_Prosperity");
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Down,
                PageParam.Hash("title", title, "msg", msg));
        }
        
    }

    /// <summary>
    /// Singleton that owns the widget pool, the operate, other and build menus, and the Hud_GHost
    /// widget, all instantiated under its own transform.
    /// </summary>
    public class AirbaseFacilityHudMgr : MonoSingleton<AirbaseFacilityHudMgr>
    {
        /// <summary>
        /// Inactive widgets waiting for reuse; GetHud takes from here before instantiating a new
        /// copy of Template.
        /// </summary>
        private readonly Queue<Hud_AirbaseFacility> airbaseFacilityPool = new Queue<Hud_AirbaseFacility>();
        /// <summary>
        /// Widgets on screen, keyed by facility id; there is at most one per facility, because
        /// CheckHuds creates a widget only for ids not yet present.
        /// </summary>
        private readonly Dictionary<int, Hud_AirbaseFacility> activeHuds = new Dictionary<int, Hud_AirbaseFacility>();
        /// <summary>
        /// Set in Construct and passed, along with the camera, to every OnUpdate of the menus and
        /// widgets.
        /// </summary>
        private RectTransform rectTransform;

        private Hud_AirbaseFacility Template;
        private FacilityOperateMenu facilityOperateMenu;
        private OtherFacilityMenu otherFacilityMenu;

        private FacilityBuildMenu facilityBuildMenu;

        //全息投影hud
        private Hud_GHost _gHostHud;

        /// <summary>
        /// Loads the widget template and creates the hidden operate menu; CheckHuds does nothing
        /// until facilityOperateMenu is set here.
        /// </summary>
        public void InitOperateMenu()
        {
            var template = Loader.UIPrefabLoader("Hud_AirbaseFacility");
            if (template)
            {
                Template = template.GetComponent<Hud_AirbaseFacility>();
            }

            var instance = Object.Instantiate(Loader.UIPrefabLoader("FacilityOperateMenu"), transform);
            if (instance)
            {
                facilityOperateMenu = instance.GetComponent<FacilityOperateMenu>();
                facilityOperateMenu.Hide();
            }
        }

        public void InitOtherMenu()
        {
            var instance = Object.Instantiate(Loader.UIPrefabLoader("OtherFacilityMenu"), transform);
            if (instance)
            {
                otherFacilityMenu = instance.GetComponent<OtherFacilityMenu>();
                otherFacilityMenu.Hide();
            }
        }

        /// <summary>
        /// Returns a pooled widget, otherwise a fresh copy of Template reset to the parent's origin
        /// with identity rotation and unit scale, otherwise null when no template was loaded;
        /// CreateHud treats null as no widget.
        /// </summary>
        private Hud_AirbaseFacility GetHud()
        {
            if (airbaseFacilityPool.Count > 0)
            {
                return airbaseFacilityPool.Dequeue();
            }

            if (Template)
            {
                var hud = Object.Instantiate(Template, transform);
                var trans = hud.transform;
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
                return hud;
            }

            return null;
        }

        /// <summary>
        /// Deactivates the widget before pooling it; the caller is responsible for removing it from
        /// activeHuds.
        /// </summary>
        private void RecycleHud(Hud_AirbaseFacility hud)
        {
            hud.gameObject.SetActive(false);
            airbaseFacilityPool.Enqueue(hud);
        }

        protected override void Construct()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Clears only the pool queue; activeHuds and the menus are left as they are.
        /// </summary>
        protected override void Release()
        {
            airbaseFacilityPool.Clear();
        }

        /// <summary>
        /// Per-frame driver. Nothing runs until the site manager singleton exists and a main camera
        /// is available. After that the order is: build menu, operate menus, widgets, and then the
        /// GHost widget when it is active in the hierarchy.
        /// </summary>
        private void Update()
        {
            if (!MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
            {
                return;
            }

            if (!MainCamera)
            {
                return;
            }

            facilityBuildMenu?.OnUpdate(MainCamera, rectTransform);
            CheckOperateMenu();
            CheckHuds();
            
            if (_gHostHud && _gHostHud.gameObject.activeInHierarchy)
            {
                _gHostHud.OnUpdate(MainCamera, rectTransform);
            }
        }

        private void CheckHuds()
        {
            if (facilityOperateMenu == null)
            {
                return;
            }

            // Once the season has ended, all widgets go back to the pool every frame and no new
            // ones are created.
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd(false))
            {
                RecycleAllHuds();
                return;
            }

            // Widgets whose facility is no longer alive are removed first, so their ids can be
            // filled again below in the same frame.
            CheckActiveHuds();

            foreach (var kvp in MonoSingleton<AirbaseFacilitySiteMgr>.Inst.AllFacilities)
            {
                if (!activeHuds.ContainsKey(kvp.Key))
                {
                    var facility = kvp.Value;
                    // A widget is made only for a live object that is visible and not EnhanceBase.
                    // A facility without BoundFacilityData passes the type test, because the
                    // null-conditional yields null, which is not EnhanceBase.
                    if (facility && facility.IsVisible() && facility.BoundFacilityData?.CommonType != AirbaseFacilityCommonType.EnhanceBase)
                    {
                        // The facility currently held by the operate menu gets no widget here.
                        if (!facility.Equals(facilityOperateMenu?.Facility))
                        {
                            CreateHud(facility);
                        }
                    }
                }
            }

            // Cleared after this frame's creations, so only widgets created while the flag was set
            // receive true through Setup.
            AirbaseEnv.NeedCheckFacilityRuined = false;
            UpdateHud();
        }

        /// <summary>
        /// While a facility is selected, both menus are shown for it and repositioned every frame;
        /// otherwise both are hidden.
        /// </summary>
        private void CheckOperateMenu()
        {
            if (MnpltHelper.IsFacilitySelected(out AirbaseFacility facility))
            {
                if (facilityOperateMenu != null)
                {
                    facilityOperateMenu.Show(facility);
                    facilityOperateMenu.OnUpdate(MainCamera, rectTransform);
                }

                if (otherFacilityMenu != null)
                {
                    otherFacilityMenu.Show(facility);
                    otherFacilityMenu.OnUpdate(MainCamera, rectTransform);
                }
            }
            else
            {
                facilityOperateMenu?.Hide();
                otherFacilityMenu?.Hide();
            }
        }

        /// <summary>
        /// Gives each widget the rank of its id in ascending order as its sibling index, so larger
        /// ids draw later, on top; for example, ids 7, 3 and 12 get indices 1, 0 and 2.
        /// </summary>
        private void UpdateHud()
        {
            var keys = activeHuds.Keys.ToList();
            keys.Sort((x, y) => x.CompareTo(y));
            foreach (var kvp in activeHuds)
            {
                var hud = kvp.Value;
                // Skips entries whose widget object is null or has been destroyed.
                if (hud == null)
                {
                    continue;
                }

                var i = keys.IndexOf(kvp.Key);
                hud.transform.SetSiblingIndex(i);
                hud.OnUpdate(MainCamera, rectTransform);
            }
        }

        /// <summary>
        /// Null when the AirbaseEnv singleton is missing, which makes Update return early.
        /// </summary>
        private Camera MainCamera => MonoSingleton<AirbaseEnv>.Inst?.MainCamera;

        /// <summary>
        /// Does nothing when GetHud yields no widget; otherwise the new widget is activated and
        /// replaces any entry for the same facility id.
        /// </summary>
        private void CreateHud(AirbaseFacility facility)
        {
            var hud = GetHud();
            if (!hud)
            {
                return;
            }

            hud.Setup(facility, AirbaseEnv.NeedCheckFacilityRuined);
            hud.gameObject.SetActive(true);
            activeHuds[facility.FacilityId] = hud;
        }

        /// <summary>
        /// Ids are collected first and removed afterwards, because removing from activeHuds inside
        /// its own foreach would throw.
        /// </summary>
        private void CheckActiveHuds()
        {
            if (activeHuds.Count > 0)
            {
                List<int> removeHuds = new List<int>(activeHuds.Count);
                foreach (var kvp in activeHuds)
                {
                    var facility = kvp.Value;
                    if (!facility.IsFacilityAlive())
                    {
                        RecycleHud(facility);
                        removeHuds.Add(kvp.Key);
                    }
                }

                if (removeHuds.Count > 0)
                {
                    foreach (var key in removeHuds)
                    {
                        activeHuds.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// The dictionary is cleared after the loop for the same reason.
        /// </summary>
        private void RecycleAllHuds()
        {
            foreach (var kvp in activeHuds)
            {
                RecycleHud(kvp.Value);
            }

            activeHuds.Clear();
        }

        /// <summary>
        /// Creates the build menu on first use, then hands it the facility data, model and target
        /// slot; nothing happens if the prefab cannot be loaded.
        /// </summary>
        public void RequireBuildMenu(AirbaseFacilityData facilityData, GameObject facilityModel, int targetSlotIndex)
        {
            CheckBuildMenu();
            if (facilityBuildMenu != null)
            {
                facilityBuildMenu.Build(facilityData, facilityModel, targetSlotIndex);
            }
        }

        /// <summary>
        /// ChangeBuildSlot and ExitBuildMenu do nothing until RequireBuildMenu has created the
        /// menu.
        /// </summary>
        public void ChangeBuildSlot(int newSlotIndex)
        {
            if (facilityBuildMenu != null)
            {
                facilityBuildMenu.ChangeTargetSlot(newSlotIndex);
            }
        }

        public void ExitBuildMenu()
        {
            if (facilityBuildMenu != null)
            {
                facilityBuildMenu.Hide();
            }
        }

        /// <summary>
        /// Instantiates the build menu once and keeps that instance afterwards; if the prefab fails
        /// to load, the field stays null and the next call tries again.
        /// </summary>
        private void CheckBuildMenu()
        {
            if (facilityBuildMenu == null)
            {
                var prefab = Loader.UIPrefabLoader("FacilityBuildMenu");
                if (prefab)
                {
                    var instance = Object.Instantiate(prefab, transform);
                    facilityBuildMenu = instance.GetComponent<FacilityBuildMenu>();
                }
            }
        }

        #region 全息投影

        /// <summary>
        /// Creates the GHost widget on first request, then sets it up for the facility and shows
        /// it; Update keeps it positioned only while it is active in the hierarchy.
        /// </summary>
        public void RequireGHostHud(AirbaseFacility facility)
        {
            if (_gHostHud == null)
            {
                var prefab = Loader.UIPrefabLoader("Hud_GHost");
                if (prefab)
                {
                    var instance = GameObject.Instantiate(prefab, transform);
                    _gHostHud = instance.GetComponent<Dravinix.Hud_GHost>();
                }
            }

            if (_gHostHud != null)
            {
                _gHostHud.Setup(facility);
                _gHostHud.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Toggles visibility without running Setup again; does nothing before RequireGHostHud has
        /// created the widget.
        /// </summary>
        public void ShowGHostHud(bool active)
        {
            if (_gHostHud != null)
            {
                _gHostHud.gameObject.SetActive(active);
            }
        }

        #endregion
    }
}
