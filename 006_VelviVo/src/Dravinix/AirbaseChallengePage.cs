/*
 * Shows another player's airbase before a challenge and lets the player check their own loadout
 * and start the attack. OnBringIn reads the return scene and a reward string from SGData and takes
 * the opponent from ViewOtherAirbaseUtils. It then fills four bindable collections: economy,
 * expected gains, plane slots and weapon slots. The handlers it adds for list selection and
 * messenger events, and the per-second refresh of the challenge count, are removed again in
 * OnDismiss. OnTapAttack has to pass CheckCanAttack before it calls
 * ProfileMgr.AirbaseProfile.Challenge. OnDestroy clears the shared enemy building and leaves the
 * viewed airbase.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class AirbaseChallengePage : AbstractPage
    {
        private readonly Property<string> _privateSeasonRankProperty = new();
        private readonly Property<string> _privateUserAliasProperty = new();
        private readonly BoolProperty _privateAttackFromLeftProperty = new();
        private readonly Property<string> _privateLeftChallengeTimesStrProperty = new();
        private readonly BoolProperty _privateCanAttackProperty = new();
        /// <summary>
        /// PlaneList and WeaponList hold one item per loadout slot and are rebuilt by
        /// RefreshFightPlanes. EconomyList and GainList are rebuilt by RefreshEconomy and
        /// RefreshAttackRes. Every rebuild reuses existing items by index rather than clearing the
        /// list.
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

        public bool AttackFromLeft
        {
            get => _privateAttackFromLeftProperty.GetValue();
            set => _privateAttackFromLeftProperty.SetValue(value, false);
        }

        public string LeftChallengeTimesStr
        {
            get => _privateLeftChallengeTimesStrProperty.GetValue();
            set => _privateLeftChallengeTimesStrProperty.SetValue(value, false);
        }

        public bool CanAttack
        {
            get => _privateCanAttackProperty.GetValue();
            set => _privateCanAttackProperty.SetValue(value, false);
        }

        public Collection<AirbaseFightConfigItem> PlaneList => _privatePlaneList;

        public Collection<AirbaseFightConfigItem> WeaponList => _privateWeaponList;

        public Collection<EconomyModel> EconomyList => _privateEconomyList;

        public Collection<AirbaseBattleGainItem> GainList => _privateGainList;

        /// <summary>
        /// Re-read from the profile on each RefreshFightPlanes call, which uses it to choose which
        /// configured attack planes to list.
        /// </summary>
        private PlaneCategory _requirMaxPlaneCategory;
        /// <summary>
        /// Sized once in OnCreate and refilled in place by FillAttackWeapon, so the number of
        /// weapon slots stays fixed for the life of the page.
        /// </summary>
        private string[] _weaponArray;
        /// <summary>
        /// Opponent snapshot taken at bring-in. Null means no opponent was loaded, and
        /// RefreshBaseInfo, RefreshAttackRes and OnTapAttack all allow for that.
        /// </summary>
        private CachedAirbase _cachedAirbase;
        /// <summary>
        /// Holds the scene the page was entered from, which OnTapBack uses to pick where to return.
        /// </summary>
        private string _lastSceneLevel;
        /// <summary>
        /// Reward list in the config string format that CfgDataUtils.ParseRewardList reads. Null or
        /// empty means no resource rows, only the score and exp rows.
        /// </summary>
        private string _attackRes;

        public override void OnCreate()
        {
            _weaponArray = new string[AirbaseUtils.AttackWeaponCount];
        }

        public override void OnBringIn()
        {
            // Both values are taken from SGData on every bring-in, so a later bring-in sees
            // whatever the caller stored for that entry.
            _lastSceneLevel = SGData.PopString("EnterAirbaseFromWhere");
            _attackRes = SGData.PopString("ChallengeAttackRes");
            _cachedAirbase = ViewOtherAirbaseUtils.OtherAirbaseData;

            // Every refresh below reads _cachedAirbase, so they run only when opponent data
            // exists. Later profile events skip the airbase reads while it is null.
            if (_cachedAirbase != null)
            {
                RefreshMyProfile();
                RefreshBaseInfo();
                RefreshFightPlanes();
            }

            // The attack side is reset to right on each bring-in. The first CheckCanAttack call
            // passes false, so it shows no tips. It can still open the plane chooser when no
            // attack plane is configured.
            AttackFromLeft = false;
            CanAttack = CheckCanAttack(false);
            // Each handler added here has a matching removal in OnDismiss. A bring-in without a
            // dismissal would make every event run its handler twice.
            PlaneList.OnItemSelect += OnClickAttackPlane;
            WeaponList.OnItemSelect += OnClickAttackWeapon;
            Messenger.AddListener("UserProfileUpdate", RefreshMyProfile);
            Messenger.AddListener("AirbaseProfileUpdate", RefreshBaseInfo);

            // Runs RefreshChallengeTimes now and then once a second until CancelInvoke in
            // OnDismiss. It is called by name, so renaming the method stops the refresh.
            InvokeRepeating("RefreshChallengeTimes", 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            PlaneList.OnItemSelect -= OnClickAttackPlane;
            WeaponList.OnItemSelect -= OnClickAttackWeapon;
            Messenger.RemoveListener("UserProfileUpdate", RefreshMyProfile);
            Messenger.RemoveListener("AirbaseProfileUpdate", RefreshBaseInfo);
        }

        public override void OnDestroy()
        {
            // Level2_Airbase.EnemyBuilding is static state shared with AirbaseEnemyPage, so it is
            // cleared here as well as there.
            Level2_Airbase.EnemyBuilding = null;
            ViewOtherAirbaseUtils.ExitAirbase();
            base.OnDestroy();
        }

        /// <summary>
        /// Handler for "UserProfileUpdate", also called once at bring-in. Only RefreshAttackRes
        /// reads the opponent, and it does so through null-conditional access.
        /// </summary>
        private void RefreshMyProfile()
        {
            RefreshEconomy();
            RefreshAttackRes();
            RefreshChallengeTimes();
        }

        private void RefreshChallengeTimes()
        {
            // The count comes straight from the profile. Because this runs every second, the text
            // follows profile changes without needing an event.
            LeftChallengeTimesStr = LanguageManager.GetValue("ChallengeTimes", ProfileMgr.AirbaseProfile.LeftChallengedCount);
        }

        private void RefreshBaseInfo()
        {
            // RefreshBaseInfo is subscribed even when no opponent was loaded, so this guard keeps
            // the event from reading null data.
            if (_cachedAirbase == null)
            {
                return;
            }
            UserAlias = _cachedAirbase.UserAlias;
            int score = _cachedAirbase.SeasonScore;
            // GetProgress maps the opponent's season score to a reward stage through its out
            // parameter, and that stage selects the rank icon.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(score, out var rewardLevel);
            SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(rewardLevel);
            // Rebuilt here as well because an airbase profile update can unlock facilities that
            // add economy entries.
            RefreshEconomy();
        }

        /// <summary>
        /// Builds the gain rows in this order: one row per parsed reward, then a season score row,
        /// then an exp row only when the opponent's comm tower data is found. count tracks rows
        /// used so far, so leftover rows from an earlier, longer list are removed at the end.
        /// </summary>
        private void RefreshAttackRes()
        {
            int count = 0;
            AirbaseBattleGainItem item = null;
            if (!string.IsNullOrEmpty(_attackRes))
            {
                List<RewardContentItem> rewards = CfgDataUtils.ParseRewardList(_attackRes);
                // The buff is applied as a fraction and rounded up. For example, amount 5 with
                // ratio 0.1 gives CeilToInt(0.5) = 1, which is appended in green as the extra
                // gain.
                float ratio = ProfileMgr.AirbaseProfile.GetBuff(AirbaseFacilityAttrType.CanGain);
                foreach (var reward in rewards)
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
            // The score stays 0 when there is no opponent, no facility map, or no comm tower
            // entry.
            int seasonScore = 0;
            AirbaseFacilityData commData = null;
            // If _cachedAirbase or Facility is null, TryGetValue never runs and commData stays
            // null, which selects the defaults below.
            _cachedAirbase?.Facility?.TryGetValue(facilityId, out commData);
            if (commData != null)
            {
                seasonScore = commData.Config.BattleScore;
            }
            item.ResAmt = ResHelper.GetAmountDesc("AirbaseSeasonScore", seasonScore);

            // Without comm tower data there is no exp row, so the list ends with either one or two
            // fixed rows after the rewards.
            if (commData != null)
            {
                item = UIBindingHelper.GetItem(count++, GainList);
                item.ResIcon = UIDataUtils.GetCostSprite("exp");
                item.ResAmt = commData.Config.WinExp.ToString();
            }

            // Removes rows at index count and above, such as rows left over when the previous
            // reward string had more entries.
            PageHepler.RemoveMoreoutItem(count, GainList);
        }

        private void RefreshEconomy()
        {
            // Each unlocked facility inserts its entry at the front. With both unlocked the order
            // is SY, GC, JS, diamond, and with neither it is JS, diamond.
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
            // Each entry re-reads its own value after the list is rebuilt.
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        /// <summary>
        /// Every plane slot up to AttackPlaneCount gets a UI item. Slots at or past
        /// MaxAttackPlaneCount are locked: with 5 slots and 3 unlocked, slots 3 and 4 are locked. A
        /// slot without a plane id, including when the list is null or shorter than the slot count,
        /// shows the "Choose_Plane" placeholder.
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
            // Empty weapon slots show a placeholder chosen by the weapon type that slot index
            // requires.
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
        /// Plane and weapon taps open the same chooser, passing RefreshFightPlanes as its close
        /// action so the slots redraw after changes. The selection is then cleared so no slot stays
        /// highlighted.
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
        /// Passes the entry scene on under "ExitAirbaseToWhere". Coming from Level2_Airbase reloads
        /// just that level. Any other origin sets "DirectEnterMapUI" and loads Level2_Airbase
        /// together with Level2_3D.
        /// </summary>
        public void OnTapBack()
        {
            MnpltHelper.ExitCurrentState();
            MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
            SGData.Put("ExitAirbaseToWhere", _lastSceneLevel);
            if (_lastSceneLevel == "Level2_Airbase")
            {
                Utils.LoadLevel("Level2_Airbase");
            }
            else
            {
                SGData.Put("DirectEnterMapUI", 1);
                Utils.LoadLevel("Level2_Airbase", "Level2_3D");
            }
        }

        /// <summary>
        /// Checks run in order: season level, season permission to attack, then configured attack
        /// planes. It returns true only if all three pass, and tips appear only when showTip is
        /// set.
        /// </summary>
        private bool CheckCanAttack(bool showTip)
        {
            if (!AirbaseUtils.IsSeasonLevelCanChallenge())
            {
                if (showTip)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LowRankTip", LocalizeUtils.GetAirBaseLevelTitle(16)));
                }
                return false;
            }
            // The count is taken before the permission check but is only looked at once that check
            // has passed.
            int count = ProfileMgr.AirbaseProfile.GetAttackPlanes(ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory).Count;
            if (!ProfileMgr.AirbaseSeasonProfile.CanAttackOther())
            {
                if (showTip)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("CannotAttackTip"));
                }
                return false;
            }
            else if (count == 0)
            {
                if (showTip)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("ConfigureAttackAircraft");
                }
                // The chooser opens whether or not tips are shown. RefreshFightPlanes runs when it
                // closes.
                PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane", PageParam.Hash("closeAction", (System.Action)RefreshFightPlanes));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs opponent data and a passing CheckCanAttack with tips. The chosen side is copied to
        /// the static AirbaseUtils.AttackFromLeft before the challenge starts against the
        /// opponent's PlayerId.
        /// </summary>
        private void OnTapAttack()
        {
            if (_cachedAirbase == null || !CheckCanAttack(true))
            {
                return;
            }
            AirbaseUtils.AttackFromLeft = AttackFromLeft;
            ProfileMgr.AirbaseProfile.Challenge(_cachedAirbase.PlayerId);
        }

        /// <summary>
        /// The flag and tip change only when the camera flip reports success, so AttackFromLeft
        /// stays in step with the view.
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
        /// Mirror of UseAttackLeft. It sets the right side only when the flip succeeds.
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
