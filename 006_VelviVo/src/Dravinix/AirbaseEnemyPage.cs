/*
 * Shows an enemy airbase picked on the map and lets the player attack it, take revenge, or swap it
 * for another enemy. The enemy comes from the static Level2_Airbase.EnemyBuilding, which
 * RefreshMyProfile reads again on each profile update. That method fills the revenge and
 * change-button flags along with the economy and gain lists. Selection and messenger handlers are
 * added on bring-in and removed on dismiss. After bring-in finishes, a coroutine decides after one
 * second whether to start the gold tutorial and where to place its button. Attacks go through
 * ProfileMgr.AirbaseProfile.Attack, and a successful enemy change returns to the map.
 */
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class AirbaseEnemyPage : AbstractPage
    {
        private readonly Property<string> _privateSeasonRankProperty = new();
        private readonly Property<string> _privateUserAliasProperty = new();
        private readonly BoolProperty _privateIsRevengeProperty = new();
        private readonly BoolProperty _privateAttackFromLeftProperty = new();
        private readonly BoolProperty _privateShowChangeBtnProperty = new();
        private readonly Property<bool> _privateShowTutorialBtnProperty = new();
        private readonly Property<Vector2> _privateTutorialPosProperty = new();
        /// <summary>
        /// Each collection is rebuilt by its refresh method, which reuses items by index and then
        /// trims the extras.
        /// </summary>
        private readonly Collection<AirbaseFightConfigItem> _privatePlaneList = new();
        private readonly Collection<AirbaseFightConfigItem> _privateWeaponList = new();
        private readonly Collection<EconomyModel> _privateEconomyList = new();
        private readonly Collection<AirbaseBattleGainItem> _privateGainList = new();

        public string SeasonRank
        {
            get => _privateSeasonRankProperty.GetValue();
            set => _privateSeasonRankProperty.SetValue(value, false);
        }

        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value, false);
        }

        public bool IsRevenge
        {
            get => _privateIsRevengeProperty.GetValue();
            set => _privateIsRevengeProperty.SetValue(value, false);
        }

        public bool AttackFromLeft
        {
            get => _privateAttackFromLeftProperty.GetValue();
            set => _privateAttackFromLeftProperty.SetValue(value, false);
        }

        public bool ShowChangeBtn
        {
            get => _privateShowChangeBtnProperty.GetValue();
            set => _privateShowChangeBtnProperty.SetValue(value, false);
        }

        public bool ShowTutorialBtn
        {
            get => _privateShowTutorialBtnProperty.GetValue();
            set => _privateShowTutorialBtnProperty.SetValue(value, false);
        }

        public Vector2 TutorialPos
        {
            get => _privateTutorialPosProperty.GetValue();
            set => _privateTutorialPosProperty.SetValue(value, false);
        }

        public Collection<AirbaseFightConfigItem> PlaneList => _privatePlaneList;

        public Collection<AirbaseFightConfigItem> WeaponList => _privateWeaponList;

        public Collection<EconomyModel> EconomyList => _privateEconomyList;

        public Collection<AirbaseBattleGainItem> GainList => _privateGainList;

        /// <summary>
        /// Cached copy of Level2_Airbase.EnemyBuilding. The refresh methods skip their work while
        /// it is null.
        /// </summary>
        private MapBuilding_AirbaseEnemy _building;
        private PlaneCategory _requirMaxPlaneCategory;
        /// <summary>
        /// Allocated once in OnCreate with AttackWeaponCount entries and refilled by
        /// FillAttackWeapon on every plane refresh.
        /// </summary>
        private string[] _weaponArray;

        public override void OnCreate()
        {
            _weaponArray = new string[AirbaseUtils.AttackWeaponCount];
        }

        public override void OnBringIn()
        {
            // The side resets to right before anything else, whether or not an enemy is present.
            AttackFromLeft = false;
            _building = Level2_Airbase.EnemyBuilding;

            // With no enemy building none of the lists are filled, but the handlers are still
            // added so later events can fill them.
            if (_building != null)
            {
                RefreshMyProfile();
                RefreshBaseInfo();
                RefreshFightPlanes();
            }
            // Every subscription here is undone in OnDismiss. Skipping that would leave handlers
            // on a dismissed page.
            PlaneList.OnItemSelect += OnClickAttackPlane;
            WeaponList.OnItemSelect += OnClickAttackWeapon;
            Messenger.AddListener("UserProfileUpdate", RefreshMyProfile);
            Messenger.AddListener("AirbaseProfileUpdate", RefreshBaseInfo);
        }

        public override void OnDismiss(bool destroyed)
        {
            PlaneList.OnItemSelect -= OnClickAttackPlane;
            WeaponList.OnItemSelect -= OnClickAttackWeapon;
            Messenger.RemoveListener("UserProfileUpdate", RefreshMyProfile);
            Messenger.RemoveListener("AirbaseProfileUpdate", RefreshBaseInfo);
        }

        public override void OnDestroy()
        {
            // Clears the shared static so a later page does not pick up this enemy.
            Level2_Airbase.EnemyBuilding = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Re-reads the static enemy building on every call, so a building set after bring-in is
        /// picked up on the next "UserProfileUpdate".
        /// </summary>
        private void RefreshMyProfile()
        {
            _building = Level2_Airbase.EnemyBuilding;
            if (_building == null)
            {
                return;
            }
            IsRevenge = _building.IsRevenge;
            // The change button is hidden during revenge and when the building does not allow
            // changing the enemy.
            ShowChangeBtn = !IsRevenge && _building.CanChangeEnemy;
            RefreshEconomy();
            RefreshAttackRes();
        }

        /// <summary>
        /// Relies on _building already being set by bring-in or RefreshMyProfile. It never reads
        /// the static itself.
        /// </summary>
        private void RefreshBaseInfo()
        {
            if (_building == null)
            {
                return;
            }
            UserAlias = _building.UserAlias;
            int score = _building.SeasonScore;
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(score, out var rewardLevel);
            SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(rewardLevel);
            RefreshEconomy();
        }

        /// <summary>
        /// Same row layout as the challenge page, but rewards come from the building. The season
        /// score defaults to 2 and is forced to 1 for revenge, and an exp row is added whenever a
        /// building exists.
        /// </summary>
        private void RefreshAttackRes()
        {
            int count = 0;
            var res = _building?.Rewards;
            AirbaseBattleGainItem item = null;
            if (res != null && res.Count > 0)
            {
                // The extra amount is rounded up. Amount 100 with ratio 0.15 appends "+15" in
                // green after the base amount.
                float ratio = ProfileMgr.AirbaseProfile.GetBuff(AirbaseFacilityAttrType.CanGain);
                foreach (var reward in res)
                {
                    item = UIBindingHelper.GetItem(count++, GainList);
                    item.ResIcon = UIDataUtils.GetCostSprite(reward.resId);
                    item.ResAmt = ResHelper.GetAmountDesc(reward.resId, reward.amount);
                    if (ratio > 0)
                    {
                        string extraAmt = ResHelper.GetAmountDesc(reward.resId, Mathf.CeilToInt(reward.amount * ratio));
                        item.ResAmt = item.ResAmt + " " + LocalizeUtils.FormatStringHighlight("+" + extraAmt, "#00FF00");
                    }
                }
            }

            item = UIBindingHelper.GetItem(count++, GainList);
            item.ResIcon = UIDataUtils.GetCostSprite("AirbaseSeasonScore");
            var facilityId = AirbaseFacilityTypeUtils.GetFacilityId(AirbaseFacilityType.CommTower);
            // The order of precedence is: the revenge value 1 wins, then the comm tower's
            // BattleScore, then this default of 2.
            int seasonScore = 2;
            var facilities = _building.GetFacilities();
            AirbaseFacilityData commData = null;
            facilities?.TryGetValue(facilityId, out commData);
            if (commData != null)
            {
                seasonScore = commData.Config.BattleScore;
            }
            if (IsRevenge)
            {
                seasonScore = 1;
            }
            item.ResAmt = ResHelper.GetAmountDesc("AirbaseSeasonScore", seasonScore);

            // The exp amount is written only when comm tower data exists.
            if (_building != null)
            {
                item = UIBindingHelper.GetItem(count++, GainList);
                item.ResIcon = UIDataUtils.GetCostSprite("exp");
                if (commData != null)
                {
                    item.ResAmt = commData.Config.WinExp.ToString();
                }
            }
            // Drops rows left over from an earlier refresh that produced more rows.
            PageHepler.RemoveMoreoutItem(count, GainList);
        }

        private void RefreshEconomy()
        {
            // Each facility unlock inserts at the front, so with both unlocked the order is SY,
            // GC, JS, diamond.
            List<string> ids = new List<string> { "JS", "diamond" };
            if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.OilDepot))
            {
                ids.Insert(0, "GC");
            }
            if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.Ammunition))
            {
                ids.Insert(0, "SY");
            }
            PageHepler.Init(EconomyList, ids.ToArray());
            EconomyList.GetItem(EconomyList.Count - 1).MoreAlign = true;
            PageHepler.RemoveMoreoutItem(ids.Count, EconomyList);
            // Each entry reloads its displayed value after the rebuild.
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        /// <summary>
        /// Slots at index MaxAttackPlaneCount and above are locked. Slots without a plane show
        /// "Choose_Plane". A null plane list counts as all empty.
        /// </summary>
        private void RefreshFightPlanes()
        {
            _requirMaxPlaneCategory = ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory;
            List<string> attackPlanes = ProfileMgr.AirbaseProfile.GetAttackPlanes(_requirMaxPlaneCategory);
            int totalAttackPlaneCount = AirbaseUtils.AttackPlaneCount;
            int unlockCount = ProfileMgr.AirbaseProfile.MaxAttackPlaneCount;
            for (int i = 0; i < totalAttackPlaneCount; ++i)
            {
                AirbaseFightConfigItem uiItem = UIBindingHelper.GetItem(i, PlaneList);
                uiItem.IsLock = i >= unlockCount;
                string planeId = attackPlanes != null && i < attackPlanes.Count ? attackPlanes[i] : null;
                if (string.IsNullOrEmpty(planeId))
                {
                    uiItem.Icon = string.Empty;
                    uiItem.EmptyIcon = "Choose_Plane";
                }
                else
                {
                    uiItem.Icon = UIDataUtils.GetPlaneTexturePath(planeId);
                    uiItem.EmptyIcon = string.Empty;
                }
            }
            // Weapon slots are filled from the reused array. Empty ones get the placeholder for
            // the weapon type required at that index.
            ProfileMgr.AirbaseProfile.FillAttackWeapon(_weaponArray);
            for (int i = 0; i < _weaponArray.Length; ++i)
            {
                var uiItem = UIBindingHelper.GetItem(i, WeaponList);
                string weapon = _weaponArray[i];
                if (string.IsNullOrEmpty(weapon))
                {
                    uiItem.Icon = string.Empty;
                    uiItem.EmptyIcon = UIDataUtils.GetWeaponEmptyIcon(AirbaseUtils.GetRequiredWeaponType(i));
                }
                else
                {
                    uiItem.Icon = UIDataUtils.GetWeaponSprite(weapon);
                    uiItem.EmptyIcon = string.Empty;
                }
            }
        }

        /// <summary>
        /// Both lists open the same chooser with RefreshFightPlanes as the close action, then clear
        /// the selection.
        /// </summary>
        private void OnClickAttackPlane(ItemContext context)
        {
            PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane", PageParam.Hash("closeAction", (System.Action)RefreshFightPlanes));
            PlaneList.SelectedItem = null;
        }

        private void OnClickAttackWeapon(ItemContext context)
        {
            PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane", PageParam.Hash("closeAction", (System.Action)RefreshFightPlanes));
            WeaponList.SelectedItem = null;
        }

        /// <summary>
        /// Always returns to the map, storing "DirectEnterMapUI" at game scope before loading both
        /// levels.
        /// </summary>
        public void OnTapBack()
        {
            MnpltHelper.ExitCurrentState();
            MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
            SGData.Put("DirectEnterMapUI", 1, SGData.DataScope.Game);
            Utils.LoadLevel("Level2_Airbase", "Level2_3D");
        }

        /// <summary>
        /// Unlike the challenge page, this path does not check season level. It checks attack
        /// permission first, then whether any attack plane is configured.
        /// </summary>
        private void OnTapAttack()
        {
            int count = ProfileMgr.AirbaseProfile.GetAttackPlanes(ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory).Count;
            if (!ProfileMgr.AirbaseSeasonProfile.CanAttackOther())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("CannotAttackTip"));
                return;
            }
            if (count == 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ConfigureAttackAircraft");
                // With no planes, the chooser opens so the player can set planes, and the slots
                // redraw on close.
                PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane", PageParam.Hash("closeAction", (System.Action)RefreshFightPlanes));
                return;
            }
            AirbaseUtils.AttackFromLeft = AttackFromLeft;
            // The side is published to the static AirbaseUtils.AttackFromLeft before the attack
            // starts with the revenge flag.
            ProfileMgr.AirbaseProfile.Attack(_building, IsRevenge);
        }

        /// <summary>
        /// Awaits the server's answer for this building's position and leaves for the map only when
        /// it reports Success. On failure the page stays as it is.
        /// </summary>
        private async void OnTapChange()
        {
            if ((await ProfileMgr.AirbaseProfile.ChangeEnemy(_building.PosId)).Success)
            {
                OnTapBack();
            }
        }

        /// <summary>
        /// Started by name, so renaming CheckTutorial breaks this call.
        /// </summary>
        public override void OnFinishBringIn()
        {
            StartCoroutine("CheckTutorial");
        }

        /// <summary>
        /// Waits one second, then shows the tutorial button and starts the gold tutorial stage only
        /// if that stage is incomplete. Otherwise it hides the button.
        /// </summary>
        private IEnumerator CheckTutorial()
        {
            yield return new WaitForSeconds(1);
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.AirbaseEnemy_Gold))
            {
                ShowTutorialBtn = true;
                // The site's world position becomes a viewport point in the 0 to 1 range. The cast
                // drops z, and the result is scaled by the parent rect size. Viewport (0.5, 0.25)
                // with size (1080, 1920) gives (540, 480).
                TutorialPos = (Vector2)Camera.main.WorldToViewportPoint(MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindSite(10101).transform.position) * transform.parent.GetComponent<RectTransform>().rect.size;
                if (CanvasPaddingHelper.IsFringeScreen)
                {
                    // Screens with a display cutout move the button by a fixed offset.
                    TutorialPos += new Vector2(-90, 20);
                }
                MonoSingletonAC<TutorialMgr>.Inst.StartWork(TutorialStage.AirbaseEnemy_Gold);
            }
            else
            {
                ShowTutorialBtn = false;
            }
        }

        public void OnTapShowTutorialBtn()
        {
        }

        /// <summary>
        /// AttackFromLeft and the tip change only when the camera flip succeeds, keeping the flag
        /// and the view in step.
        /// </summary>
        private void UseAttackLeft()
        {
            if (!MonoSingleton<AirbaseEnv>.Inst.CameraController.FlipViewDirection(true))
            {
                return;
            }
            AttackFromLeft = true;
            MonoSingletonAC<TipsMgr>.Inst.Create("AttackSwitchLeft");
        }

        /// <summary>
        /// Right-side counterpart of UseAttackLeft. It changes nothing if the flip fails.
        /// </summary>
        private void UseAttackRight()
        {
            if (!MonoSingleton<AirbaseEnv>.Inst.CameraController.FlipViewDirection(false))
            {
                return;
            }
            AttackFromLeft = false;
            MonoSingletonAC<TipsMgr>.Inst.Create("AttackSwitchRight");
        }
    }
}
