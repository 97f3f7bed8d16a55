/*
 * Turns "UnitDecreaseHP" damage broadcasts into localized kill announcements shown on two KillInfo
 * panels. Construct hides both panels, subscribes UnitDecreaseHP to the messenger and caches
 * whether the current game mode is a fleet strike mode; Release removes the subscription. Each
 * broadcast goes to one of three handlers: the fleet strike handler, the pilotless collision
 * handler, or the general path. The general path builds a message from the attacker and the
 * victim, then uses the left panel when a teammate scored and the right panel when a teammate was
 * lost. ShowKillInfo lets other code, such as TextManager, put any text on either panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.Base.EF5;
using GameController;
using Photon;
using Dravinix.ObscuredTypes;

namespace Dravinix
{
    public class KillInfoMgr : MonoSingleton<KillInfoMgr>
    {
        /// <summary>
        /// Panel for announcements that favour the local team: a teammate attacker, or a
        /// non-teammate victim when no attacker resolves. In fleet strike mode it is used whenever
        /// the victim is not a teammate.
        /// </summary>
        public KillInfo LeftKillInfo;
        /// <summary>
        /// Panel for losses on the local team; in the infinite battle camp flag mode its background
        /// is tinted with a camp color before the text is shown.
        /// </summary>
        public KillInfo RightKillInfo;
        /// <summary>
        /// Set once in Construct from BattleContext.GameMode; a later mode change is not seen by
        /// this instance.
        /// </summary>
        private bool _isFleetStrikeMode;

        /// <summary>
        /// `left` picks the panel directly; TextManager passes its isMate flag here, so teammate
        /// status messages land on the left panel.
        /// </summary>
        [InspectorButton]
        public void ShowKillInfo(bool left, string text)
        {
            if (left)
            {
                LeftKillInfo.Show(text, -1);
            }
            else
            {
                RightKillInfo.Show(text, -1);
            }
        }

        /// <summary>
        /// Same panel choice as the two-argument overload, then sets the background tint of that
        /// panel's BgImg.
        /// </summary>
        public void ShowKillInfo(bool left, string text, Color32 color32)
        {
            if (left)
            {
                LeftKillInfo.Show(text, -1);
                LeftKillInfo.BgImg.color = color32;
            }
            else
            {
                RightKillInfo.Show(text, -1);
                RightKillInfo.BgImg.color = color32;
            }
        }

        /// <summary>
        /// Called from Construct so neither panel shows stale content when the manager starts.
        /// </summary>
        public void HideAll()
        {
            RightKillInfo.Hide();
            LeftKillInfo.Hide();
        }

        /// <summary>
        /// Handler for the "UnitDecreaseHP" message, which is raised for every damage event and not
        /// only for kills; non-deadly hits produce nothing except in the collision handler.
        /// </summary>
        private void UnitDecreaseHP(BroadcastDamageData content)
        {
            // Once the battle is over, any incoming damage clears both panels instead of
            // announcing, so kills at the end of the game are not shown.
            if (BattleManager.IsGameOver)
            {
                RightKillInfo.Hide();
                LeftKillInfo.Hide();
                return;
            }

            // Announcements are only made in online games; offline damage is ignored after the
            // game-over check.
            if (!BattleContext.IsOnlineGame())
                return;
            // A victim that is no longer registered with BattlefieldMgr cannot be named, so the
            // event is dropped.
            var unit = BattlefieldMgr.Inst.GetUnit(content.HashCode);
            if (unit == null)
                return;


            // Fleet strike mode is checked first, so in that mode pilotless collisions and all
            // kills go through ProcessInFleetStrikeMode.
            if (_isFleetStrikeMode)
            {
                ProcessInFleetStrikeMode(unit, content);
                return;
            }

            // DamageSource arrives as a raw value in the broadcast and is cast to the enum for the
            // comparisons below.
            DamageSource source = (DamageSource)content.DamageSource;
            if (source == DamageSource.PilotlessCollision)
            {
                HandleCollisionDamage(content);
                return;
            }

            // Only deadly hits build a message; unitIsPlayer and attackerIsAAMissile record facts
            // that later pick which camp's color tints the right panel.
            if (content.Deadly.IsTrue())
            {
                string msg = null;
                bool unitIsPlayer = false;
                bool attackerIsAAMissile = false;

                //玩家自杀，播报“xxx 坠地”
                if (source == DamageSource.Ground || source == DamageSource.Terrain || source == DamageSource.OtherAirHit)
                {
                    // Self-inflicted sources need no attacker. Only player victims are announced,
                    // as "Crashed" with the nickname; any other victim leaves msg null.
                    if (unit is PlayerAgent)
                    {
                        unitIsPlayer = true;
                        msg = LanguageManager.GetValue("Crashed", (unit as PlayerAgent).NickName);
                    }
                }
                else
                {
                    // Every other source needs a registered attacker; if it has already been
                    // removed, the kill is not announced.
                    var attacker = BattlefieldMgr.Inst.GetUnit(content.AttackHashCode);
                    if (attacker == null)
                        return;

                    string attakerName = string.Empty;
                    string unitName = string.Empty;
                    // The attacker is named first: a player by nickname, and an AA missile or
                    // drone by a localized unit label. A player killing an NPC plane completes the
                    // message here, with the NPC called "Wingman" in FreeCoop and "EnemyPlane"
                    // otherwise.
                    PlayerAgent player_attacker = attacker as PlayerAgent;
                    if (player_attacker != null)
                    {
                        attakerName = player_attacker.NickName;
                        if (unit is NPCPlaneAgent)
                        {
                            unitName = LanguageManager.GetValue(GameRoomMgr.Inst.GameMode == GameMode.FreeCoop ? "Wingman" : "EnemyPlane");
                            msg = LanguageManager.GetValue("Killed", attakerName, unitName);
                        }
                    }
                    else if (attacker is AAMissileAgent)
                    {
                        attakerName = LanguageManager.GetValue("EtcUnit_AAMissile");
                        attackerIsAAMissile = true;
                    }
                    else if (attacker.UnitType == PhotonUnitType.AirbaseDrone || attacker.UnitType == PhotonUnitType.Pilotless)
                    {
                        attakerName = LanguageManager.GetValue("EtcUnit_AirbaseDrone");
                    }

                    // Then the victim is named. A player downed by a drone or pilotless unit gets
                    // "DestroyedByDroneTip", and a player downed by an NPC plane gets "Killed"
                    // with the NPC labelled as above.
                    PlayerAgent player_unit = unit as PlayerAgent;
                    if (player_unit != null)
                    {
                        unitName = player_unit.NickName;
                        if (attacker.UnitType == PhotonUnitType.AirbaseDrone || attacker.UnitType == PhotonUnitType.Pilotless)
                        {
                            msg = LanguageManager.GetValue("DestroyedByDroneTip", unitName);
                        }
                        else if (attacker is NPCPlaneAgent)
                        {
                            attakerName = LanguageManager.GetValue(GameRoomMgr.Inst.GameMode == GameMode.FreeCoop ? "Wingman" : "EnemyPlane");
                            msg = LanguageManager.GetValue("Killed", attakerName, unitName);
                        }
                    }
                    else if (unit is AAMissileAgent)
                    {
                        unitName = LanguageManager.GetValue("EtcUnit_AAMissile");
                    }
                    else if (unit is AirBaseFacilityAgent facilityAgent)
                    {
                        // A destroyed airbase facility is announced by its facility name alone,
                        // without naming the attacker.
                        msg = LanguageManager.GetValue("DestroyedAirbaseFacility", LocalizeUtils.GetAirbaseFacilityName(facilityAgent.FacilityType));
                    }

                    // Fallback when no specific message was built: two players use their
                    // nicknames; otherwise both names must be non-empty. Example: an AA missile
                    // kills a player, so attakerName is the AA missile label and unitName the
                    // nickname, giving "Killed". A player killing a drone leaves unitName empty,
                    // so nothing is shown.
                    if (string.IsNullOrEmpty(msg))
                    {
                        if ((player_attacker != null) && (player_unit != null))
                        {
                            msg = LanguageManager.GetValue("Killed", player_attacker.NickName, player_unit.NickName);
                        }
                        else if (!string.IsNullOrEmpty(attakerName) && !string.IsNullOrEmpty(unitName))
                        {
                            msg = LanguageManager.GetValue("Killed", attakerName, unitName);
                        }
                    }

                }

                if (msg != null)
                {
                    // The attacker is looked up again here because the crash branch never resolved
                    // one.
                    global::Photon.Unit attacker = BattlefieldMgr.Inst.GetUnit(content.AttackHashCode);
                    if (attacker != null)
                    {
                        // Kills by a teammate go to the left panel without any tint.
                        if (GameRoomMgr.Inst.IsTeammate(attacker))
                        {
                            LeftKillInfo.Show(msg, -1);
                        }
                        else
                        {
                            // In camp flag mode the right panel is tinted with the enemy color of
                            // the attacker's camp. For crashes and AA missile kills, the victim's
                            // camp is used instead.
                            if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
                            {
                                InfiniteBattleCampFlagController camp = MonoSingleton<BattlefieldMgr>.Inst.GameController as InfiniteBattleCampFlagController;
                                if (camp != null)
                                {

                                    var clientCamp = camp.GetClientCamp(attacker.InfiniteBattleCamp);
                                    if (unitIsPlayer || attackerIsAAMissile)
                                    {
                                        clientCamp = camp.GetClientCamp(unit.InfiniteBattleCamp);

                                    }
                                    var color = camp.GetEnemyCampScorePageAndKillInfoColor(clientCamp);
                                    RightKillInfo.BgImg.color = color;
                                }
                            }

                            RightKillInfo.Show(msg, -1);
                        }
                    }
                    else
                    {

                        // With no resolved attacker, the victim decides the side: a teammate
                        // victim appears on the right, any other victim on the left.
                        if (GameRoomMgr.Inst.IsTeammate(unit))
                        {
                            if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
                            {

                                // Only a player crash or an AA missile kill gets a tint here,
                                // taken from the victim's camp.
                                if (unitIsPlayer || attackerIsAAMissile)
                                {
                                    InfiniteBattleCampFlagController camp = MonoSingleton<BattlefieldMgr>.Inst.GameController as InfiniteBattleCampFlagController;
                                    if (camp != null)
                                    {
                                        var clientCamp = camp.GetClientCamp(unit.InfiniteBattleCamp);
                                        var color = camp.GetEnemyCampScorePageAndKillInfoColor(clientCamp);
                                        RightKillInfo.BgImg.color = color;
                                    }
                                }
                            }

                            RightKillInfo.Show(msg, -1);
                        }
                        else
                        {
                            LeftKillInfo.Show(msg, -1);
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Only a drone colliding with a player plane is announced here; the victim is
        /// dereferenced without a null check, and an attacker no longer registered is ignored.
        /// </summary>
        private void HandleCollisionDamage(BroadcastDamageData content)
        {
            bool deadly = content.Deadly.IsTrue();
            var attacker = BattlefieldMgr.Inst.GetUnit(content.AttackHashCode);
            if (attacker == null)
                return;
            var unit = BattlefieldMgr.Inst.GetUnit(content.HashCode);
            // Only airbase drones are announced; a Pilotless attacker type produces nothing here
            // even though the source is PilotlessCollision.
            if (attacker.UnitType == PhotonUnitType.AirbaseDrone)
            {
                if (unit.UnitType == PhotonUnitType.PlayerPlane)
                {
                    var player = (PlayerAgent)unit;
                    // A deadly hit names the player with "PilotlessHitItemTip"; a non-deadly hit
                    // shows the generic "PilotlessHitTip". This is the only path here that also
                    // announces damage the player survives, and both messages use the right panel.
                    if (deadly)
                    {
                        RightKillInfo.Show(LanguageManager.GetValue("PilotlessHitItemTip", player.NickName));
                    }
                    else
                    {
                        RightKillInfo.Show(LanguageManager.GetValue("PilotlessHitTip"), 1);
                    }
                    
                }
            }

          
        }

        /// <summary>
        /// Fleet strike version of the general path. Only deadly hits count, and the "Our" and
        /// "Enemy" labels are judged against the local player's camp.
        /// </summary>
        private void ProcessInFleetStrikeMode(global::Photon.Unit unit, BroadcastDamageData content)
        {
            if (!content.Deadly.IsTrue())
                return;

            // Without a current player there is no reference camp for the "Our" and "Enemy"
            // labels, so nothing is announced.
            if (BattleContext.CurrentPlayer == null)
                return;

            string msg = null;
            var mainShipCamp = BattleContext.CurrentPlayer.InfiniteBattleCamp;
            var damageSource = (DamageSource)content.DamageSource;

            //玩家自杀，播报“xxx 坠地”, 撞到自己的小青岛
            if (damageSource == DamageSource.Ground ||
                damageSource == DamageSource.IslandHit ||
                damageSource == DamageSource.Terrain ||
                damageSource == DamageSource.OtherAirHit)
            {
                // IslandHit joins the self-inflicted sources in this mode, so a player flying into
                // an island is announced as "Crashed".
                if (unit is PlayerAgent)
                {
                    msg = LanguageManager.GetValue("Crashed", (unit as PlayerAgent).NickName);
                }
            }
            else
            {
                var attacker = BattlefieldMgr.Inst.GetUnit(content.AttackHashCode);
                if (attacker == null)
                    return;

                // True when the attacker is on the local player's side; this picks between the
                // "Our…" and "Enemy…" ship labels below.
                var isOurCamp = attacker.InfiniteBattleCamp == mainShipCamp;
                //击杀者的阵营名和UnitType

                string attakerName = string.Empty;
                string unitName = string.Empty;

                //击杀者为玩家
                if (attacker is PlayerAgent player_attacker)  
                {
                    attakerName = player_attacker.NickName;
                    //被击杀者为NPC并且且不属于导弹攻击（不包括机炮，因为当前播报流程会先根据机炮父物体类型进行播报）
                    if (unit is NPCPlaneAgent)
                    {
                        unitName = LanguageManager.GetValue("EnemyPlane");
                        msg = LanguageManager.GetValue("Killed", attakerName, unitName);
                    }
                }
                else if (attacker is AAMissileAgent || attacker is AAGunAgent)
                {
                    // A ship weapon is named after the ship carrying it. The key "EtcUnit_" plus
                    // the unit type name is localized and inserted into an "Our…" or "Enemy…"
                    // carrier or destroyer label. Parents of any other type leave attakerName
                    // empty.
                    var unitType = $"EtcUnit_{attacker.UnitType.ToString()}";
                    global::Photon.Unit parentUnit = BattlefieldMgr.Inst.GetUnit(attacker.ParentHashCode);
                    if (parentUnit.UnitType == PhotonUnitType.AircraftCarrier)
                    {
                        attakerName = LanguageManager.GetValue(isOurCamp ? "OurAircraftCarrier" : "EnemyAircraftCarrier", LanguageManager.GetValue(unitType));
                    }
                    else if (parentUnit.UnitType == PhotonUnitType.Destroyer)
                    {
                        attakerName = LanguageManager.GetValue(isOurCamp ? "OurDestroyer" : "EnemyDestroyer", LanguageManager.GetValue(unitType));
                    }
                }
                else if (attacker.UnitType == PhotonUnitType.AirbaseDrone || attacker.UnitType == PhotonUnitType.Pilotless)
                {
                    attakerName = LanguageManager.GetValue("EtcUnit_AirbaseDrone");
                }

                // Victim naming follows the general path, except that NPC planes are always
                // "EnemyPlane", with no FreeCoop case.
                PlayerAgent player_unit = unit as PlayerAgent;
                if (player_unit != null)
                {
                    unitName = player_unit.NickName;
                    if (attacker.UnitType == PhotonUnitType.AirbaseDrone || attacker.UnitType == PhotonUnitType.Pilotless)
                    {
                        msg = LanguageManager.GetValue("DestroyedByDroneTip", unitName);
                    }
                    else if (attacker is NPCPlaneAgent)
                    {
                        attakerName = LanguageManager.GetValue("EnemyPlane");
                        msg = LanguageManager.GetValue("Killed", attakerName, unitName);
                    }
                }
                //玩家采用导弹袭击小青岛
                else if (unit is ShipIslandAgent)
                {
                    // 调整：目前认为只能用导弹攻击小青岛，统一用“指挥塔”代替小青岛
                    var targetName = "CommandTower";
                    // The island is named as the "CommandTower" of its parent ship, with the camp
                    // label inverted: if the attacker is ours, the island is labelled as the
                    // enemy's ship, and the other way round.
                    global::Photon.Unit parentUnit = BattlefieldMgr.Inst.GetUnit(unit.ParentHashCode);
                    if (parentUnit.UnitType == PhotonUnitType.AircraftCarrier)
                    {
                        unitName = LanguageManager.GetValue(isOurCamp ? "EnemyAircraftCarrier" : "OurAircraftCarrier", LanguageManager.GetValue(targetName));
                    }
                    else if (parentUnit.UnitType == PhotonUnitType.Destroyer)
                    {
                        unitName = LanguageManager.GetValue(isOurCamp ? "EnemyDestroyer" : "OurDestroyer", LanguageManager.GetValue(targetName));
                    }
                }

                // Fallback: a player victim gives "ShootDown" with the attacker's name, which may
                // be empty. Other victims need both names for "Destroyed". Example: an enemy
                // destroyer's AA gun downs an NPC plane; unitName stays empty, so nothing is
                // shown.
                if (msg == null)
                {
                    if (player_unit != null)
                    {
                        msg = LanguageManager.GetValue("ShootDown", attakerName, player_unit.NickName);
                    }
                    else if (!string.IsNullOrEmpty(attakerName) && !string.IsNullOrEmpty(unitName))
                    {
                        msg = LanguageManager.GetValue("Destroyed", attakerName, unitName);
                    }
                }

            }

            //最后播报
            if (msg != null)
            {
                //被击杀者属于玩家
                if (GameRoomMgr.Inst.IsTeammate(unit))
                {
                    // The victim alone decides the side: teammate losses go on the right,
                    // everything else on the left, using Show's default second argument.
                    RightKillInfo.Show(msg);
                }
                else
                {
                    LeftKillInfo.Show(msg);
                }
            }
        }

        #region UnityMethod

        protected override void Construct()
        {
            // The panels are emptied before subscribing; the fleet strike flag is captured from
            // the game mode at this point.
            HideAll();
            Messenger<BroadcastDamageData>.AddListener("UnitDecreaseHP", UnitDecreaseHP);
            _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);

        }


        protected override void Release()
        {
            // Removes the subscription added in Construct so the messenger stops calling a
            // released instance.
            Messenger<BroadcastDamageData>.RemoveListener("UnitDecreaseHP", UnitDecreaseHP);
        }

        #endregion
    }
}
