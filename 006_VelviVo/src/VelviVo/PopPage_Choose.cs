/*
 * Hosts a tabbed popup for choosing a plane, missile, cannon and equipment before a mode or
 * activity. SelectInfo records picks in a dictionary keyed by tab index, with 0 for the plane, 1
 * for the missile and 2 for the cannon. ConfirmSelect reads those picks, falling back to the
 * player's current plane, and runs the territory and egg-plane checks. It then saves the plane
 * choice under the activity name and switches weapons in the weapon profile. Finally it invokes
 * the caller's callback, broadcasts "ConfirmChoosePlane" and hides the page.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    public class PopPage_Choose : AbstractPage
    {
        #region UIBinding

        private readonly UIBinding.Property<int> _privateIndexProperty = new UIBinding.Property<int>();

        public int Index
        {
            get => _privateIndexProperty.GetValue();
            set => _privateIndexProperty.SetValue(value);
        }

        #endregion

        private GameMode _gameMode = GameMode.invalid;
        private PlaneCategory _targetCat = PlaneCategory.invalid;
        /// <summary>
        /// Only keys 0, 1 and 2 are read back. The dictionary is cleared only on a fresh bring-in,
        /// so picks survive returning from another page.
        /// </summary>
        private readonly Dictionary<int, string> _recordInfo = new Dictionary<int, string>();
        private ActMode _actMode;
        private string _activityName;
        private Action<string, string> _callBack;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // When returning, the parameters are not reread, and the last tab is reopened from the
            // bound Index.
            if (!IsReturning)
            {
                _recordInfo.Clear();

                int idx = Param.TryPopGet("index", 0);
                _targetCat = Param.TryGet("cat", PlaneCategory.airplane);
                _callBack = Param.TryGet<Action<string, string>>("callback", null);
                _gameMode = Param.TryGet("mode", GameMode.invalid);
                _actMode = Param.TryGet("actMode", ActMode.normal);
                // A non-normal activity mode takes precedence as the key for the saved plane
                // choice; with actMode normal, the game mode's name is used instead.
                _activityName = _actMode != ActMode.normal ? _actMode.ToString() : _gameMode.ToString();


                ClickButton(new object[] { idx });
            }
            else
            {
                ClickButton(new object[] { Index });
            }
        }

        public void ClickButton(object[] param)
        {
            if (param.Length > 0)
            {
                Index = (int)param[0];
                // selectCode stays null when the tab has no pick yet, and that null is passed on
                // to the tab page.
                _recordInfo.TryGetValue(Index, out string selectCode);

                switch (Index)
                {
                    case 0: //选择战机
                        Param.Add("code", selectCode);
                        ShowTabPage("Choose_PlanePage", Param);
                        break;
                    case 1: //选择导弹
                    case 2: //选择机炮
                        ShowTabPage("Choose_WeaponPage", PageParam.Hash("pageIdx", Index, "code", selectCode));
                        break;
                    case 3: //选择装备
                        ShowTabPage("Choose_EquipmentPage",
                            PageParam.Hash("pageIdx", Index, "planeCode", Param.TryGet("plane", GetPlaneCode())));
                        break;
                }
            }
        }

        public void SelectInfo(int type, string id)
        {
            _recordInfo[type] = id;
        }

        private string GetPlaneCode()
        {
            // This falls back to the current plane only when the target category is invalid.
            // OnBringIn defaults the category to airplane, so with no explicit cat and no plane
            // pick this returns an empty string.
            return _recordInfo.TryGetValue(0, out var code) ? code : (_targetCat == PlaneCategory.invalid ? MonoSingleton<Han>.Inst.CurrentPlaneCode : string.Empty);
        }

        public void ConfirmSelect()
        {
            var planeCode = GetPlaneCode();
            // Splits the chosen code into the real plane code and a possibly empty egg-plane code,
            // whose availability is checked below.
            var realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(planeCode, out var eggPlaneCode);
            if (!CheckTerritoryRule())
                return;
            if (!string.IsNullOrEmpty(eggPlaneCode) && !ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneCode))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RentEggPlaneEndTip"));
                return;
            }

            if (!string.IsNullOrEmpty(_activityName) && !string.IsNullOrEmpty(realPlaneCode))
            {
                // When an egg-plane code is present it is saved in preference to the real code;
                // the callback still receives both.
                ProfileMgr.LocalUserProfile.SetChoosePlane(_activityName, _targetCat, string.IsNullOrEmpty(eggPlaneCode) ? realPlaneCode : eggPlaneCode);
            }

            var missileCode = _recordInfo.TryGetValue(1, out var mc) ? mc : string.Empty;
            var cannonCode = _recordInfo.TryGetValue(2, out var cc) ? cc : string.Empty;

            // An empty weapon code leaves the currently equipped weapon of that type unchanged.
            if (!string.IsNullOrEmpty(missileCode))
                ProfileMgr.WeaponProfile.SwitchWeapon(WeaponType.missile, missileCode);
            if (!string.IsNullOrEmpty(cannonCode))
                ProfileMgr.WeaponProfile.SwitchWeapon(WeaponType.cannon, cannonCode);
            
            
            _callBack?.Invoke(realPlaneCode, eggPlaneCode);
            Messenger.Broadcast("ConfirmChoosePlane", MessengerMode.DONT_REQUIRE_LISTENER);

            PageMgr.Hide("PopPage_Choose", true, true);
        }

        private bool CheckTerritoryRule()
        {
            // Unlike GetPlaneCode, this falls back to the current plane and then the current egg
            // plane regardless of category, so the check can pass while GetPlaneCode returns
            // empty.
            var planeCode = _recordInfo.TryGetValue(0, out var code)
                ? code
                : ((!string.IsNullOrEmpty(MonoSingleton<Han>.Inst.CurrentPlaneCode))
                    ? MonoSingleton<Han>.Inst.CurrentPlaneCode
                    : MonoSingleton<Han>.Inst.CurrentEggPlaneCode);
            if (string.IsNullOrEmpty(planeCode))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("SelectAPlaneToJoin"));
                return false;
            }

            // Only the Territory activity adds the rule that a plane already used in this week's
            // bid sequence cannot join again.
            if (!_activityName.Equals("Territory"))
                return true;

            var bidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            if (ProfileMgr.GameEtcProfile.IsUsePlaneInTerritoryBattle(bidSeq, planeCode))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("JoinEmpireWarFailedTip4"));
                return false;
            }

            return true;
        }
    }
}
