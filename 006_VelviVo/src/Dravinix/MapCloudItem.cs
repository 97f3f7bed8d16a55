/*
 * Binds one locked map position to its cloud images. Init copies a MapPosConfig, the player's
 * level and the player's resources into bindable properties: lock state, lock tip, price,
 * affordability, special icon and world position. It also wires every cloud image's button to
 * ClickCloud. A click on an unlocked item that may show info plays a sound, opens the
 * MapCloudBubble with the config and an OnHide callback, and tints the clouds light blue; the
 * callback tints them back to white. Locked or hidden items instead show a tip bubble, but only
 * for the two special building types.
 */
namespace Dravinix
{
    using System.Collections.Generic;
    using CustomUI;
    using DG.Tweening;
    using UIBinding;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using VelviVo;

    public class MapCloudItem : ItemContext
    {
        public string PosId { get; set; }

        public bool IsLock
        {
            get => _privateIsLockProperty.GetValue();
            set => _privateIsLockProperty.SetValue(value, false);
        }

        public bool ShowCloudInfo
        {
            get => _privateShowCloudInfoProperty.GetValue();
            set => _privateShowCloudInfoProperty.SetValue(value, false);
        }

        public string LockTip
        {
            get => _privateLockTipProperty.GetValue();
            set => _privateLockTipProperty.SetValue(value, false);
        }

        public int Price
        {
            get => _privatePriceProperty.GetValue();
            set => _privatePriceProperty.SetValue(value, false);
        }

        public Vector3 Pos
        {
            get => _privatePosProperty.GetValue();
            set => _privatePosProperty.SetValue(value, false);
        }

        public string SpecialIcon
        {
            get => _privateSpecialIconProperty.GetValue();
            set => _privateSpecialIconProperty.SetValue(value, false);
        }

        public bool PriceEnough
        {
            get => _privatePriceEnoughProperty.GetValue();
            set => _privatePriceEnoughProperty.SetValue(value, false);
        }

        public MapPosConfig Config { get; set; }

        private List<Image> Clouds { get; set; }
        
        public void Init(MapPosConfig config, List<Image> clouds, bool showInfo)
        {
            // With no cloud images the method logs an error and returns before any property is
            // set, so a reused item keeps the values from its earlier Init.
            if (clouds == null)
            {
                Debugger.LogError($"{config.PosId} 云不存在");
                return;
            }

            foreach (var cloud in clouds)
            {
                var button = cloud.GetComponent<CustomButton>();
                // Listeners are cleared first because MapCloudMgr runs Init again on the same item
                // at every refresh; without this, each Init would add another ClickCloud handler
                // and one tap would fire it several times. The CustomButton is the one
                // MapCloudMgr.InitClouds adds to each matched image.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(ClickCloud);
            }
            
            PosId = config.PosId;
            Clouds = clouds;
            Config = config;
            ShowCloudInfo = showInfo;
            // Locked while the player's level is below UnlockLevel; e.g. level 9 with UnlockLevel
            // 10 is locked, and level 10 is not.
            IsLock = Dravinix.Singleton<UserProfile>.Inst.Level < Config.UnlockLevel;

            if (IsLock)
            {
                LockTip = LanguageManager.GetValue("UnlockAtPlayerLevel", Config.UnlockLevel);
            }
            else
            {
                LockTip = "";
            }
            
            Price = Config.Price.CostValue;
            // Affordability is computed only here, so it changes only on the next Init, which
            // MapCloudMgr runs on each profile update.
            PriceEnough = ResHelper.IsResEnough(Config.Price);

            // Only the two special building types get an icon name; every other type sets it to an
            // empty string.
            switch (Config.BuildingType)
            {
                case MapBuildingType.MBT_NFTZB:
                    SpecialIcon = "Build_baseTest";
                    break;
                case MapBuildingType.MBT_BOSS:
                    SpecialIcon = "Build_Boss_InfiniteTest";
                    break;
                default:
                    SpecialIcon = "";
                    break;
            }
            
            MonoSingleton<MapBuildingPosMgr>.Inst.TryGetPos(PosId, out var pos);
            Pos = pos;
        }

        /// <summary>
        /// Checks run in order: locked, then not allowed to show info (both lead to the
        /// special-type tip), then a map-level block on building taps; only after all three is the
        /// bubble opened.
        /// </summary>
        public override void Click()
        {
            if (IsLock)
            {
                ShowLockTips();
                return;
            }

            if (!ShowCloudInfo)
            {
                ShowLockTips();
                return;
            }

            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
            {
                return;
            }
            
            UnitsAudioHelper.PlayUIClip("BtnClip01");
            var bubble = MonoSingletonAC<BubbleManager>.Inst.Show("MapCloudBubble", BubbleDirection.Right, PageParam.Hash(
                                                                      "Config", Config,
                                                                      "OnHide", new System.Action(OnBubbleHide)));
            // The tint is applied only when the bubble manager returns a bubble, so the tint and
            // its reset through OnHide stay paired.
            if (bubble != null)
            {
                DoAnim(true);
            }
        }

        private void ClickCloud()
        {
            if (IsLock)
            {
                ShowLockTips();
                return;
            }
            
            // Selects this item's button in the EventSystem before handling the click;
            // PositionIndex is passed to MapCloudMgr, which takes that child of itemParent and the
            // first Button inside it.
            EventSystem.current.SetSelectedGameObject(MapCloudMgr.Inst.GetCloudClickGameObject(PositionIndex));
            Click();
        }

        private void ShowLockTips()
        {
            // Blocked taps return before anything happens, including the selection change.
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
            {
                return;
            }
            
            EventSystem.current.SetSelectedGameObject(MapCloudMgr.Inst.GetCloudSpecialIconGameObject(PositionIndex));

            // Only the two special building types get a tip; for any other type the method changes
            // the selection and shows nothing.
            if (Config.BuildingType == MapBuildingType.MBT_NFTZB)
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Right, PageParam.Hash(
                                                             "title", LanguageManager.GetValue("Tip"),
                                                             "msg", LanguageManager.GetValue("Build_BaseTest_Tip")));
                UnitsAudioHelper.PlayUIClip("BtnClip01");
                return;
            }

            if (Config.BuildingType == MapBuildingType.MBT_BOSS)
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Right, PageParam.Hash(
                                                             "title", LanguageManager.GetValue("Tip"),
                                                             "msg", LanguageManager.GetValue("Build_Boss_InfiniteTest_Tip2")));
                UnitsAudioHelper.PlayUIClip("BtnClip01");
            }
        }

        private void OnBubbleHide()
        {
            DoAnim(false);
        }

        private readonly Property<bool> _privateIsLockProperty = new Property<bool>();

        private readonly Property<bool> _privateShowCloudInfoProperty = new Property<bool>();

        private readonly Property<string> _privateLockTipProperty = new Property<string>();

        private readonly Property<int> _privatePriceProperty = new Property<int>();

        private readonly Property<Vector3> _privatePosProperty = new Property<Vector3>();

        private readonly Property<string> _privateSpecialIconProperty = new Property<string>();

        private readonly Property<bool> _privatePriceEnoughProperty = new Property<bool>();

        private void DoAnim(bool show)
        {
            // Tweens the first cloud's color and writes each step to every cloud, so all images
            // end on the same color even if they started apart. The tween runs over 0.2 s, to
            // light blue (223, 244, 255 out of 255) when shown and to white when hidden. Clouds
            // must hold at least one image.
            DOTween.To(() => Clouds[0].color, color =>
            {
                foreach (var cloud in Clouds)
                {
                    cloud.color = color;
                }
            }, show ? new Color(223 / 255f, 244 / 255f, 1f) : Color.white, 0.2f);
        }
    }
}
