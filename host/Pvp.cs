// The PvP and online battles' jobs the host plays by name: the PvP page's modes (pvp = 1v1, pvp2 = 2v2, pvp4 = 4v4),
// each matched through the realtime stand-in and flown in an online Photon room to its result; and the prefabs the
// garage's PvP page and the map's other buildings load.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static Job PvpJobs(string name) => name switch
        {
            "pvp" => PvpJob("OnTap1v1"),
            "pvp2" => PvpJob("OnTap2v2"),
            "pvp4" => PvpJob("OnTap4v4"),
            "champions" => ChampionsJob,
            "flag" => FlagJob,
            _ => null,
        };

        // The PvP page's prefab (the game asks for "PopPage_ChoosePvpPage", whose class is PopPage_ChoosePvp) and the
        // map buildings' prefabs, named apart from their classes; called once by the garage scene's builder.
        static void RegisterPvpPrefabs()
        {
            // Its mode buttons (1v1, 2v2, 4v4), wired to their handlers as the prefab holds them.
            var choosePvp = (GameObject)ResolvePagePrefab("ui_prefab_PopPage_ChoosePvp", typeof(GameObject));
            WireButtons(choosePvp, "VelviVo.PopPage_ChoosePvp", "OnTap1v1", "OnTap2v2", "OnTap4v4");
            YooAsset.AssetProvider.Register("ui_prefab_PopPage_ChoosePvpPage", choosePvp);
            // The plane picker's confirm button.
            WireButtons((GameObject)ResolvePagePrefab("ui_prefab_PopPage_Choose", typeof(GameObject)), "VelviVo.PopPage_Choose", "ConfirmSelect");
            // The plane picker's page with its fixed tabs.
            ((GameObject)ResolvePagePrefab("ui_prefab_Choose_PlanePage", typeof(GameObject))).AddComponent<PrefabRows>();
            // The buildings the game puts on the map at v4…v9 and the enemy airbases at k…, each prefab carrying its building's class.
            foreach (var (prefab, building) in new[] { ("ColSato", "ColSato"), ("LtGenVictor", "LtGenVictor"), ("CPA", "CommonPayActivity"),
                         ("LTA", "LimitedTimeActivity"), ("InfiniteBattle", "InfiniteBattle"), ("Airbase", "Airbase"), ("PVPEnemyAirbase", "AirbaseEnemy") })
                YooAsset.AssetProvider.Register("ui_prefab_UIMapBuilding_" + prefab, YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_UGUIMapBuilding_" + building).AssetObject);
            RegisterFlagPrefabs();
            RegisterAirbasePrefabs();
        }

        // The camp-flag battle's flag and the light at its base: the flag's cloth renders the camp's texture and its trigger
        // box (on the flag layer, scaled with the flag) meets the planes that capture it.
        static void RegisterFlagPrefabs()
        {
            var holder = new GameObject("[flag prefabs]");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            var flag = Child(holder.transform, "Flag");
            flag.layer = LayerMask.NameToLayer("Flag");
            var keeper = flag.AddComponent<Dravinix.FlagHierarchyKeeper>();
            keeper.Renderer = Child(flag.transform, "Cloth").AddComponent<MeshRenderer>();
            keeper.Renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            keeper.FlagTop = Child(flag.transform, "FlagTop").transform;
            var box = flag.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(20, 20, 20);
            YooAsset.AssetProvider.Register("game_etc_prefab_Flag", flag);
            var light = Child(holder.transform, "FlagLightBase");
            light.AddComponent<Dravinix.FlagLightBaseHierarchyKeeper>().Renderers = new Renderer[] { Child(light.transform, "Light").AddComponent<MeshRenderer>() };
            YooAsset.AssetProvider.Register("game_etc_prefab_FlagLightBase", light);
            // The flag's arrow on the radar (the radar's arrow) and its label on the screen (a text).
            YooAsset.AssetProvider.Register("ui_prefab_FlagArrow", ResolveBattlePrefab("ui_prefab_ArrowRadar", typeof(GameObject)));
            var label = Child(holder.transform, "FlagTargetRect").AddComponent<Dravinix.FlagTargetRect>();
            FillBattleFields(label, 1);
            YooAsset.AssetProvider.Register("ui_prefab_FlagTargetRect", label.gameObject);
            // The HUD's "+1" over each camp's score, shown when the camp captures a flag.
            var hud = ((GameObject)ResolveBattlePrefab("ui_prefab_HUDPage", typeof(GameObject))).GetComponent<HUDPage>();
            hud.AddOneCaptureFlagText = new System.Collections.Generic.List<CustomUI.CustomText>();
            for (int camp = 1; camp <= 3; camp++)
            {
                var text = Child(hud.transform, "CaptureFlag" + camp).AddComponent<CustomUI.CustomText>();
                text.gameObject.SetActive(false);
                hud.AddOneCaptureFlagText.Add(text);
            }
        }

        // A page prefab's buttons wired to handlers whose names the asset package does not take for a button's.
        static void WireButtons(GameObject prefab, string pageType, params string[] handlers)
        {
            var page = prefab.GetComponent(GameAssembly.GetType(pageType));
            foreach (var handler in handlers)
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(((UnityEngine.UI.Button)Child(page, handler).AddComponent(FindGameComponentType("CustomButton") ?? typeof(UnityEngine.UI.Button))).onClick,
                    (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), page, handler));
        }

        // The capture-flag battle (part 011's battle flags): the infinite battle's building on the map (v8), whose round
        // today is the camp-flag battle, flown from the map as the places are.
        static bool FlagJob(Component main)
        {
            if (main == null) return false;
            if (JobStep++ > 0) return true;
            Missions = new[] { "v8" };
            _mission = 0;
            _battleSeenFrame = -1;
            Say("the player taps the fight button on MainPage for the infinite battle's camp-flag round");
            Tap(main, "ShowGameModePage");
            _mainPageStep = 30;
            return false;
        }

        // The player on the Champions League page: taps its entry on MainPage, reads the season's stages, opens the stake
        // page and reads its round stakes; stakes gold on the attacker of the first round open to stakes (the gold picker,
        // then the confirmation), sees the stake on the round; closes both.
        static object _stakedRound;
        // The round's row as the stake page lists it now (the page makes its rows anew as the profile changes).
        static object StakeRound(object row)
        {
            var battle = ((Dravinix.Realtime.CLGroup)row.GetType().GetField("Group").GetValue(row)).BattleId;
            var round = ShownPage("VelviVo.PopPage_ChampionsRoundStake");
            return round == null ? row : Items(round, "Eight2FourList").Find(item => ((Dravinix.Realtime.CLGroup)item.GetType().GetField("Group").GetValue(item))?.BattleId == battle) ?? row;
        }
        static bool ChampionsJob(Component main)
        {
            switch (JobStep)
            {
                case 0 when main != null:
                    Say("the player taps the Champions League on MainPage");
                    Tap(main, "OnTapChampions");
                    break;
                case 1 when ShownPage("VelviVo.ChampionsLeaguePage") is Component league:
                    Say($"ChampionsLeaguePage shows Title \"{Value(league, "Title")}\" knockout {Value(league, "FinalizationTime")} (now {Value(league, "IsInFinalization")}), "
                        + $"groups {Value(league, "GroupCompetitionTime")} (now {Value(league, "InGroupCompetition")}), finals {Value(league, "FinalsCompetitionTime")} (now {Value(league, "InFinalsCompetition")}), "
                        + $"tab {Value(league, "Index")}; the player taps stake");
                    Tap(league, "OnTapStake");
                    break;
                case 2 when ShownPage("VelviVo.PopPage_ChampionsStake") is Component stake && ShownPage("VelviVo.PopPage_ChampionsRoundStake") is Component round && Items(round, "Eight2FourList").Count > 0:
                    _stakedRound = Items(round, "Eight2FourList").Find(item => (bool)Value(item, "CanStake"));
                    Say($"PopPage_ChampionsStake shows tab {Value(stake, "ActiveIndex")}: PopPage_ChampionsRoundStake lists {Items(round, "Eight2FourList").Count} 8-to-4 and "
                        + $"{Items(round, "Four2TwoList").Count} 4-to-2 stake(s), \"{Value(round, "StakeStage")}\" {Value(round, "LeftTime")}; "
                        + (_stakedRound == null ? "none is open to stakes" : $"the player stakes on the attacker of battle {((Dravinix.Realtime.CLGroup)_stakedRound.GetType().GetField("Group").GetValue(_stakedRound)).BattleId} "
                            + $"({Value(_stakedRound, "AttackerName")} against {Value(_stakedRound, "DefenderName")})"));
                    if (_stakedRound == null) { JobStep = 5; return false; }
                    Tap(_stakedRound, "OnTapStakeAttacker");
                    break;
                case 3 when ShownPage("VelviVo.PopPage_SelectStakeGlod") is Component gold && Items(gold, "GoldList").Count > 0:
                    var golds = string.Join(", ", Items(gold, "GoldList").ConvertAll(item => Value(item, "CoinNum")));
                    Say($"PopPage_SelectStakeGlod offers {golds} gold, \"{Value(gold, "StakeTips")}\"; the player takes the first and taps sure");
                    Tap(gold, "OnTapSure");
                    break;
                case 4 when ShownPage("VelviVo.DialogPage") is Component dialog:
                    Say($"DialogPage asks \"{Value(dialog, "Message")}\"; the player taps {Value(dialog, "CenterBtnTxt")}");
                    Tap(dialog, "OnTapCenterBtn");
                    break;
                case 5 when ShownPage("VelviVo.DialogPage") == null && (_stakedRound == null || (int)Value(_stakedRound = StakeRound(_stakedRound), "AttackerStakeCoin") > 0) && ShownPage("VelviVo.PopPage_ChampionsStake") is Component stake:
                    if (_stakedRound != null)
                        Say($"PopPage_ChampionsRoundStake shows the stake: {Value(_stakedRound, "AttackerStakeCoin")} gold on the attacker ({Value(_stakedRound, "AttackerStakeCnt")} stake(s)), "
                            + $"open to stakes {Value(_stakedRound, "CanStake")}; the player closes it");
                    Tap(stake, "OnTapClose");
                    break;
                case 6 when ShownPage("VelviVo.PopPage_ChampionsStake") == null && ShownPage("VelviVo.ChampionsLeaguePage") is Component league:
                    Say("the player closes ChampionsLeaguePage");
                    Tap(league, "OnTapClose");
                    break;
                case 7 when main != null:
                    Say("back on MainPage after the Champions League");
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // The player on the PvP page: taps the PvP button on MainPage, reads the page, taps the mode; the versus page
        // waits for the match; then the online battle is flown to its result page, whose return button goes back.
        static Job PvpJob(string mode) => main =>
        {
            switch (JobStep)
            {
                case 0 when main != null:
                    Console.WriteLine($"host: the player taps PvP on MainPage (frame {EngineLoop.FrameCount})");
                    Tap(main, "ShowChoosePvpPage");
                    break;
                case 1 when ShownPage("VelviVo.PopPage_ChoosePvp") is Component page:
                    Console.WriteLine($"host: PopPage_ChoosePvp shows Title \"{Value(page, "Title")}\" 2v2 \"{Value(page, "BtnSprite_2v2")}\" 4v4 \"{Value(page, "BtnSprite_4v4")}\" "
                        + $"rank \"{Value(page, "MilitaryStr")}\" medal {Value(page, "Medal")}; the player taps {mode} (frame {EngineLoop.FrameCount})");
                    Tap(page, mode);
                    break;
                case 2 when ShownPage("VelviVo.PopPage_Versus") is Component versus:
                    Console.WriteLine($"host: PopPage_Versus shows the match {Value(versus, "MatchTimeLeft")} cancel \"{Value(versus, "CancelBtnTxt")}\"; the player waits (frame {EngineLoop.FrameCount})");
                    _battleSeenFrame = -1;
                    break;
                case 3:
                    if (!PlayOnlineBattle()) return false;
                    break;
                case 4 when ShownPage("VelviVo.MapUIPage") is Component map && ShownPage("VelviVo.LoadingPage") == null && ShownPage("VelviVo.MapMaskPage") == null:
                    // The garage comes back with the map open; its back button returns to the main page.
                    Console.WriteLine($"host: back in the garage on MapUIPage; the player taps back (frame {EngineLoop.FrameCount})");
                    Tap(map, "ClickBack");
                    return false;
                case 4 when main != null && ShownPage("VelviVo.LoadingPage") == null:
                    ReportMainPage(main);
                    Console.WriteLine($"host: back on MainPage after the PvP battle (frame {EngineLoop.FrameCount})");
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        };

        // The battle's result page shown (the versus, mission or other mode's result page).
        static VelviVo.PopPage_GameOverPage ShownResultPage()
        {
            foreach (var page in Object.FindObjectsOfType<VelviVo.PopPage_GameOverPage>())
                if (page.Shown) return page;
            return null;
        }

        // The player in an online battle: once the mode's controller runs, flies toward the nearest enemy plane and fires
        // missile and cannon every half second, reporting the planes every five seconds, until the result page shows;
        // then taps its return button. True when done.
        const int FlagHoldFrames = 2700;
        static bool _flagCaptured;
        static bool PlayOnlineBattle()
        {
            if (FingerSteps.Count > 0) FingerSteps.Dequeue()();
            var controller = Object.FindObjectOfType<GameController.BaseOnlineMissileController>();
            var hud = ShownPage("HUDPage");
            if (_battleSeenFrame < 0 && controller != null && hud != null)
            {
                _battleSeenFrame = EngineLoop.FrameCount;
                _flagCaptured = false;
                Console.WriteLine($"host: online battle over {Photon.GameRoomMgr.Inst.TerrainName} in room {Photon.GameRoomMgr.Inst.RoomName}: {Photon.GameRoomMgr.Inst.GameMode} run by {controller.GetType().Name}, "
                    + $"my camp {Photon.GameRoomMgr.Inst.MyCamp} (frame {EngineLoop.FrameCount})");
            }
            if (ShownResultPage() is VelviVo.PopPage_GameOverPage over) return TapReturnOnResult(over);
            if (controller == null || hud == null || (EngineLoop.FrameCount - _battleSeenFrame) % 15 != 0) return false;
            var planes = "";
            var campFlag = controller as GameController.InfiniteBattleCampFlagController;
            Transform player = null, enemy = null;
            foreach (var unit in BattlefieldUnitsMgr.Inst.GetAllUnits())
            {
                if (unit == null) continue;
                planes += $" {unit.UnitType}#{unit.HashCode} at {unit.transform.position}";
                if (unit.IsMyself) player = unit.transform;
                else if ((campFlag != null ? unit.InfiniteBattleCamp != Photon.GameRoomMgr.Inst.MyInfiniteBattleCamp : unit.Camp != Photon.GameRoomMgr.Inst.MyCamp) && unit.gameObject.activeInHierarchy) enemy = unit.transform;
            }
            // In the camp-flag battle the player holds its fire at first, while the planes go for the flags: until a camp
            // has captured one, or for a while at most.
            var flags = campFlag?.FlagKeepers;
            if (flags != null && flags.Exists(flag => flag.BattleFlag.flagStatus != Dravinix.BattleFlagStatus.AtTheBase)) _flagCaptured = true;
            var holding = flags != null && EngineLoop.FrameCount - _battleSeenFrame < FlagHoldFrames && !_flagCaptured;
            if ((EngineLoop.FrameCount - _battleSeenFrame) % 150 == 0)
            {
                Console.WriteLine($"host: in battle, the player {(holding ? "holds its fire" : "fires missile and cannon")}; planes:{planes} (frame {EngineLoop.FrameCount})");
                if (flags != null)
                {
                    var shown = "";
                    foreach (var flag in flags) shown += $" flag {flag.FlagIndex} {flag.BattleFlag.flagStatus} at {flag.transform.position}{(flag.Renderer.gameObject.activeSelf ? "" : " (hidden)")};";
                    Console.WriteLine($"host: the camp-flag battle shows camp scores {campFlag.GetCampScore(1)}/{campFlag.GetCampScore(2)}/{campFlag.GetCampScore(3)},{shown} (frame {EngineLoop.FrameCount})");
                }
            }
            if (holding) return false;
            var to = player != null && enemy != null ? enemy.position - player.position : Vector3.zero;
            // An airbase's facilities stand on the ground: the player dives at one that is more below than beside it.
            var dive = controller is GameController.GameCtl_Airbase && player != null && Mathf.Abs(Vector3.Dot(player.up, to)) > Mathf.Abs(Vector3.Dot(player.right, to));
            SteerMapBattle(player == null || Vector3.Angle(player.forward, to) < 20f ? null : dive ? (Vector3.Dot(player.up, to) < 0 ? "down" : "up") : Vector3.Dot(player.right, to) < 0 ? "left" : "right");
            FireMissileAndCannon(hud);
            return false;
        }
    }
}
