/*
 * Controller for the air base mode. It finds the defender (a Camp.Two player) and the center
 * command facility, then refreshes the defender's name and the center's HP ratio on the HUD every
 * LateUpdate and after each damage event. Messenger shield notifications recompute whether a live
 * shield unit is active; each change is announced and the facility shields are toggled. At mission
 * start it reads actor properties and spawns non-Photon copies of rooms being upgraded. Listeners
 * are added in OnEnable and removed in OnDisable, so the base Update disabling the component when
 * the battle ends also unsubscribes them.
 */
using System;
using System.Collections.Generic;
using static Game;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;

namespace GameController
{
    public class GameCtl_Airbase : BaseOnlineMissileController
    {
        public AirBaseFacilityAgent CenterFacilityAgent { get; set; }
        public bool ShieldState { get; private set; }
        private ObscuredInt _currentWave;

        private PlayerAgent defenderAgent;
        /// <summary>
        /// The first live shield action found shielding, or null while no shield is up.
        /// ActiveFacilityShield asks it which facilities are impact targets.
        /// </summary>
        public AirBaseShieldAction CurShieldAction;

        public override void OnEventCall(byte eventCode, object content, int senderId)
        {
            // The base class handles the join and leave announcements for events 0 and 1 before
            // the mode-specific events below.
            base.OnEventCall(eventCode, content, senderId);
            switch (eventCode)
            {
                case 30:
                    // Event 30 shows the localized "PVPOverTime" title and its info text.
                    BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(LanguageManager.GetValue("PVPOverTime"), LanguageManager.GetValue("PVPOverTimeInfo"), 0);
                    break;
                case 12:
                {
                    var data = (BroadcastDamageData)content;
                    // The hit animation on the center's target rect plays only for Self-sourced
                    // damage, but the HP display refreshes for any damage event.
                    if (data.DamageSource == (int)DamageSource.Self && CenterFacilityAgent != null)
                    {
                        TargetRectMgr.Inst.GetTargetRect(CenterFacilityAgent.HashCode)?.PlayHPSubAni();
                    }

                    UpdateAgentInfo();
                    break;
                }
            }
        }

        protected override void MissionStart()
        {
            // Order matters: base start first, then the HUD intro, then the upgrading facilities
            // are spawned from room data.
            base.MissionStart();
            UIMsgAtStart();   
            CreateUpgradingFacility();
        }

        private void OnEnable()
        {
            Messenger.AddListener("OnOneShieldFacilityStateChange", OnShieldFacilityStateChanged);
            Messenger.AddListener("ShieldWillClose", OnShieldWillClose);
            Messenger<byte, byte>.AddListener("UnitDie", UnitDie);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("OnOneShieldFacilityStateChange", OnShieldFacilityStateChanged);
            Messenger.RemoveListener("ShieldWillClose", OnShieldWillClose);
            Messenger<byte, byte>.RemoveListener("UnitDie", UnitDie);
        }

        #region 显示

        private void UIMsgAtStart()
        {
            var modeName = LanguageManager.GetValue(GameMode.ToString());
            var gameModeInfo = LocalizeUtils.GetGameModeInfo(GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, gameModeInfo);
            // Places the bomb position marker at the fixed point (5000, 5000, 5000).
            BattlefieldMsgNotifier.Inst.UpdateBombPos(new Vector3(5000, 5000, 5000));
            UpdateAgentInfo();
        }

        private void OnShieldFacilityStateChanged()
        {
            // A shield message can arrive when no battlefield manager exists; in that case nothing
            // is recomputed.
            if (!BattlefieldMgr.Exist())
            {
                return;
            }

            var units = BattlefieldUnitsMgr.Inst.GetAllUnits();
            var tempShieldState = false;
            // The scan stops at the first live unit whose shield action is shielding.
            // tempShieldState ends true exactly when such a unit exists, and CurShieldAction
            // becomes that action.
            foreach (var unitMgr in units)
            {
                if (unitMgr.Action.IsAlive && unitMgr.Action is AirBaseShieldAction shieldAction)
                {
                    tempShieldState |= shieldAction.ShieldIng;
                    if (shieldAction.ShieldIng)
                    {
                        CurShieldAction = shieldAction;
                        break;
                    }
                }
            }

            // Announce, toggle and store happen only when the state flips. If a different action
            // takes over while a shield stays up, CurShieldAction changes but facility shields are
            // not re-toggled.
            if (tempShieldState != ShieldState)
            {
                BattlefieldMsgNotifier.Inst.ShowAirBaseShieldState(tempShieldState ? LanguageManager.GetValue("EnemyShieldFormed") : LanguageManager.GetValue("EnemyShieldDisappeared"), tempShieldState);
                // This must run after CurShieldAction was set in the loop, because
                // ActiveFacilityShield reads it to pick targets.
                ActiveFacilityShield(tempShieldState);
                ShieldState = tempShieldState;
            }

            if (!tempShieldState)
            {
                CurShieldAction = null;
            }
        }

        private void ActiveFacilityShield(bool open)
        {
            var units = BattlefieldUnitsMgr.Inst.GetAllUnits();
            foreach (var unitMgr in units)
            {
                if (unitMgr.Keeper is AirBaseFacilityHierarchyKeeper facilityKeeper)
                {
                    // On open, a facility shows a shield only if the current action lists it as an
                    // impact target. On close, every facility gets false.
                    var isImpactTarget = open && CurShieldAction?.IsImpactTarget(unitMgr.HashCode) == true;
                    facilityKeeper.OpenShield(isImpactTarget);
                }
            }
        }

        private void OnShieldWillClose()
        {
            // The warning sound plays at the center's position, and only when its keeper is a
            // center hierarchy keeper.
            if (CenterFacilityAgent?.Keeper is AirbaseCenterHierarchyKeeper centerKeeper)
            {
                UnitsAudioHelper.PlayClip("ShieldWillEnd", centerKeeper.transform.position);
            }
        }

        #endregion

        public override void UpdateBattlefieldInfo(Dictionary<byte, object> info)
        {
            UpdateAgentInfo();
        }

        /// <summary>
        /// Refreshes the HUD every frame, in addition to the damage and battlefield-info triggers.
        /// </summary>
        private void LateUpdate()
        {
            UpdateAgentInfo();
        }

        private void UpdateAgentInfo()
        {
            // Lookup is lazy and repeats on each call until both are found. If several Camp.Two
            // players exist, the last one in the list becomes the defender.
            if (defenderAgent == null || CenterFacilityAgent == null)
            {
                // 防守方、中心防空基地初始化
                var units = BattlefieldMgr.Inst.AllUnits;

                foreach (var unit in units)
                {
                    if (unit is PlayerAgent temp)
                    {
                        if (temp.Camp == Camp.Two)
                        {
                            defenderAgent = temp;
                        }
                    }
                    else if (unit is AirBaseFacilityAgent tempFacilityAgent && tempFacilityAgent.FacilityType == AirbaseFacilityType.CenterCommand)
                    {
                        CenterFacilityAgent = tempFacilityAgent;
                    }
                }
            }

            if (CenterFacilityAgent != null)
            {
                if (CenterFacilityAgent.Keeper != null)
                {
                    // HP ratio of the center. For example, 3 of 1000 gives 0.003, which is raised
                    // to 0.01, so any positive ratio below 1% shows as 1%, while exactly 0 stays
                    // 0.
                    var hp = (float)CenterFacilityAgent.HP / CenterFacilityAgent.Keeper.UnitManager.Action.UnitProperty.TotalHP;
                    if (hp <= 0.01f && hp > 0)
                    {
                        hp = 0.01f;
                    }

                    BattlefieldMsgNotifier.Inst.UpdateAirBaseDefenderInfo(defenderAgent?.NickName, hp);
                }
                else
                {
                    // A center with no keeper is shown as destroyed (0); with no center found at
                    // all, the bar shows full (1).
                    BattlefieldMsgNotifier.Inst.UpdateAirBaseDefenderInfo(defenderAgent?.NickName, 0);
                }
            }
            else
            {
                BattlefieldMsgNotifier.Inst.UpdateAirBaseDefenderInfo(defenderAgent?.NickName, 1);
            }
        }

        private void UnitDie(byte hashCode, byte lifeCount)
        {
            var deadUnit = BattlefieldMgr.Inst.GetUnit(hashCode);
            // Shows the headquarters-destroyed message when the dead unit is an air base facility
            // with the center's hash.
            if (deadUnit.UnitType == PhotonUnitType.AirBaseFacility && deadUnit.HashCode == CenterFacilityAgent.HashCode)
            {
                TextManager.Inst.ShowGameInfo(LanguageManager.GetValue("DestoryedHeadquarter"));
            }
        }

        private void CreateUpgradingFacility()
        {
            // Only the first actor whose properties contain key 176 is used; the loop breaks after
            // it. A null dictionary or a missing "Facility" map ends the whole method.
            foreach (var kp in GameRoomMgr.Inst.ActorsProperties)
            {
                if (kp.ContainsKey((byte)176))
                {
                    var dict = kp.Get((byte)176, (Dictionary<string, object>)null);
                    if (dict == null)
                    {
                        return;
                    }

                    if (!dict.TryGetValue("Facility", out var obj) || obj is not Dictionary<string, object> facility)
                    {
                        return;
                    }
                    //　遍历房间设施数据
                    foreach (var kv in facility)
                    {
                        // TryParse leaves roomId at 0 when parsing fails, so a non-numeric key is
                        // treated as room 0.
                        int.TryParse(kv.Key, out var roomId);
                        if (roomId >= 0)
                        {
                            var commonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(roomId);
                            switch (commonType)
                            {
                                // None, FunctionRoom1 and WallRoom1 rooms are skipped here, and
                                // CenterCommandRoom is skipped below.
                                case AirbaseFacilityCommonType.None:
                                case AirbaseFacilityCommonType.FunctionRoom1:
                                case AirbaseFacilityCommonType.WallRoom1:
                                    continue;
                            }

                            if (commonType != AirbaseFacilityCommonType.CenterCommandRoom)
                            {
                                if (kv.Value is Dictionary<string, object> dic)
                                {
                                    // 只创建uft大于0，正在升级的设施
                                    var isUpgrading = Convert.ToInt32(dic.GetValueOrDefault("uft"));
                                    // Convert.ToInt32 turns a missing "uft" (null) into 0, so
                                    // facilities without that field are not spawned.
                                    if (isUpgrading > 0)
                                    {
                                        var facilityData = new AirbaseFacilityData(roomId, dic);
                                        AirbaseFacilityUtils.CreateNonPhotonFacilityInBattle(facilityData);
                                    }
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }
    }
}
