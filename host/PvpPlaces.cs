// The map's buildings the game puts at v4…v9, flown by the map runner (host/Taps.cs) once the player has tapped one:
// the building's page, its battle in an online room, and back on the map.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static int _placeStep;

        // The player on the page the building at this place opened: null for another place's, else true once the player
        // is back on the map after the building's battle.
        static bool? PlayOtherPlace(string posId) => posId switch
        {
            "v4" => PlayMissionEvent("VelviVo.PopPage_ColSato"),
            "v5" => PlayMissionEvent("VelviVo.PopPage_LtGenVictor"),
            "v6" => PlayMissionEvent("VelviVo.PopPage_CPA", "OnTapFight"),
            "v7" => PlayMissionEvent("VelviVo.PopPage_CLGSC", "OnTapFight"),
            "v8" => PlayInfiniteBattle(),
            "v9" => PlayAirbase(),
            _ => null,
        };

        // A mission event's page (ColSato, LtGenVictor) or a paid activity's (the common pay activity's class challenge,
        // the limited-time activity's score challenge): the player joins the week's event or the activity if not yet
        // joined, chooses a plane of the stage's class on the plane picker the page opens (where the page takes one),
        // taps attack (or fight); the match's room flies the stage's waves or the challenge; the result page's return
        // button takes the player back to the map.
        static bool PlayMissionEvent(string pageType, string attack = "OnTapAttack")
        {
            var page = ShownPage(pageType);
            var choosesPlane = page != null && page.GetType().GetProperty("PlaneName") != null;
            switch (_placeStep)
            {
                case 0 when page != null:
                    Console.WriteLine($"host: {page.name} shows Title \"{Value(page, "Title")}\" State {Value(page, "State")} stages {Value(page, "CurWin")}/{Value(page, "MaxWin")} "
                        + $"time left \"{Value(page, "LeftTime")}\"{((int)Value(page, "State") == 1 && page.GetType().GetProperty("JoinVal") != null ? $" join price {Value(page, "JoinVal")}" : "")} (frame {EngineLoop.FrameCount})");
                    if ((int)Value(page, "State") == 1)
                    {
                        Console.WriteLine($"host: the player taps join on {page.name} (frame {EngineLoop.FrameCount})");
                        Tap(page, "OnTapJoin");
                    }
                    break;
                case 1 when ShownPage("VelviVo.Choose_PlanePage") is Component planes && Items(planes, "PlaneList").Count > 0 && ShownPage("VelviVo.PopPage_Choose") is Component choose:
                    var first = Items(planes, "PlaneList")[0];
                    Console.WriteLine($"host: Choose_PlanePage lists {Items(planes, "PlaneList").Count} plane(s); the player picks {Value(first, "PlaneName")} and confirms (frame {EngineLoop.FrameCount})");
                    first.GetType().GetMethod("Click").Invoke(first, null);
                    Tap(choose, "ConfirmSelect");
                    return false;
                case 1 when choosesPlane && (int)Value(page, "State") == 2 && string.IsNullOrEmpty((string)Value(page, "PlaneName")) && ShownPage("VelviVo.PopPage_Choose") == null && PendingTaps.Count == 0:
                    Console.WriteLine($"host: {page.name} shows State 2 with no plane chosen; the player taps choose plane (frame {EngineLoop.FrameCount})");
                    Tap(page, "OnTapChoosePlane");
                    return false;
                case 1 when page != null && (int)Value(page, "State") == 2 && (!choosesPlane || !string.IsNullOrEmpty((string)Value(page, "PlaneName"))) && ShownPage("VelviVo.PopPage_Choose") == null:
                    Console.WriteLine($"host: {page.name} shows State 2{(choosesPlane ? $" with plane \"{Value(page, "PlaneName")}\"" : "")}; the player taps {attack} (frame {EngineLoop.FrameCount})");
                    Tap(page, attack);
                    _battleSeenFrame = -1;
                    break;
                case 2:
                    if (!PlayOnlineBattle()) return false;
                    break;
                case 3 when ShownPage("VelviVo.MapUIPage") != null && ShownPage("VelviVo.LoadingPage") == null && ShownPage("VelviVo.MapMaskPage") == null:
                    // The event's page may open again over the map; the player closes it.
                    if (page != null)
                    {
                        Console.WriteLine($"host: {page.name} shows stages {Value(page, "CurWin")}/{Value(page, "MaxWin")}; the player closes it (frame {EngineLoop.FrameCount})");
                        Tap(page, "OnTapClose");
                        return false;
                    }
                    _placeStep = 0;
                    return true;
                default: return false;
            }
            _placeStep++;
            return false;
        }
    }

    public static partial class Program
    {
        // The infinite battle's page (v8): the player taps its first plane slot, picks an owned plane of the round's class
        // on the plane picker and confirms, taps match; the versus page waits for the match; the round's battle (the
        // camp-flag battle: flags and camps) is flown in its online room to its result page, whose return button takes
        // the player back to the map.
        static bool PlayInfiniteBattle()
        {
            var page = ShownPage("VelviVo.PopPage_InfiniteBattle");
            switch (_placeStep)
            {
                case 0 when page != null && Items(page, "PlaneList").Count > 0:
                    Say($"PopPage_InfiniteBattle shows Title \"{Value(page, "Title")}\" \"{Value(page, "LeftTime")}\" season score {Value(page, "SeasonScore")} rank {Value(page, "SeasonRank")}, "
                        + $"{Items(page, "PlaneList").Count} plane slot(s), \"{Value(page, "WarnTips")}\"; the player taps the first slot");
                    Items(page, "PlaneList")[0].GetType().GetMethod("Click").Invoke(Items(page, "PlaneList")[0], null);
                    break;
                case 1 when ShownPage("VelviVo.PopPage_SelectInfiniteBattlePlane") is Component picker && Items(picker, "OwnPlaneList").Count > 0:
                    object owned = null;
                    var listed = "";
                    foreach (var item in Items(picker, "OwnPlaneList"))
                    {
                        listed += $" {item.GetType().GetField("PlaneCode").GetValue(item)}{((bool)Value(item, "Owned") ? " (owned)" : "")}";
                        if (owned == null && (bool)Value(item, "Owned")) owned = item;
                    }
                    if (owned == null)
                    {
                        Say($"PopPage_SelectInfiniteBattlePlane lists{listed}, none owned");
                        return false;
                    }
                    Say($"PopPage_SelectInfiniteBattlePlane lists{listed} of the round's class and {Items(picker, "NtOwnPlaneList").Count} to rent "
                        + $"(\"{Value(picker, "PlaneRentTips")}\"); the player picks {owned.GetType().GetField("PlaneCode").GetValue(owned)}{((bool)Value(owned, "Selected") ? " (chosen before)" : "")} and taps OK");
                    if (!(bool)Value(owned, "Selected")) owned.GetType().GetMethod("Click").Invoke(owned, null);
                    Tap(picker, "OnTapOK");
                    break;
                case 2 when page != null && ShownPage("VelviVo.PopPage_SelectInfiniteBattlePlane") == null && (bool)Value(page, "CanTapBtn"):
                    Say($"PopPage_InfiniteBattle shows the chosen plane {Value(Items(page, "PlaneList")[0], "PlaneName")}, \"{Value(page, "WarnTips")}\"; the player taps match");
                    Tap(page, "OnTapMatch");
                    break;
                case 3 when ShownPage("VelviVo.PopPage_InfiniteBattleVersus") is Component versus && Items(versus, "Players").Count > 0:
                    Say($"PopPage_InfiniteBattleVersus lists {Items(versus, "Players").Count} player(s), \"{Value(versus, "MatchTips")}\"; the player waits");
                    _battleSeenFrame = -1;
                    break;
                case 4:
                    if (!PlayOnlineBattle()) return false;
                    break;
                case 5 when ShownPage("VelviVo.MapUIPage") != null && ShownPage("VelviVo.LoadingPage") == null && ShownPage("VelviVo.MapMaskPage") == null:
                    _placeStep = 0;
                    return true;
                default: return false;
            }
            _placeStep++;
            return false;
        }
    }

    public static partial class Program
    {
        static bool StayedOnBattlefield;

        // The airbase (v9): the building's bubble offers to enter the player's airbase; the player enters it, reads its
        // page and goes back to the map, where the airbase season has put an enemy airbase on the map's airbase cloud
        // (k1); the player views it and enters the enemy's airbase.
        static bool PlayAirbase()
        {
            switch (_placeStep)
            {
                case 0 when ShownPage("VelviVo.UGUIMapDialog_Common") is Component dialog:
                    Say($"the airbase's bubble shows \"{Value(dialog, "Title")}\"; the player taps enter");
                    Tap(dialog, "OnTapAttackBtn");
                    break;
                case 1 when ShownPage("VelviVo.AirbasePage") is Component airbase && ShownPage("VelviVo.LoadingPage") == null:
                    Say($"AirbasePage shows {Value(airbase, "UserAlias")}'s airbase, level {Value(airbase, "Level")}, season score {Value(airbase, "SeasonScore")}; the player taps back");
                    Tap(airbase, "OnTapBack");
                    break;
                case 2 when ShownPage("VelviVo.MapUIPage") != null && ShownPage("VelviVo.LoadingPage") == null && ShownPage("VelviVo.MapMaskPage") == null
                            && Building("k1") is VelviVo.UGUIMapBuilding_AirbaseEnemy enemy && !VelviVo.UGUIMapController.Inst.IsBlockBuildingTap():
                    Say($"MapUIPage shows the enemy airbase {enemy.UserAlias} (level {enemy.AirbaseLevel}) at k1; the player taps it");
                    Tap(enemy, "OnTapBuilding");
                    break;
                case 3 when ShownPage("VelviVo.AirbaseEnemyBubble") is Component bubble:
                    Say($"AirbaseEnemyBubble shows viewed {Value(bubble, "HasView")}; the player taps view");
                    Tap(bubble, "OnTapView");
                    break;
                case 4 when ShownPage("Dravinix.AirbaseEnemyPage") is Component enemyPage && ShownPage("VelviVo.LoadingPage") == null:
                    Say($"AirbaseEnemyPage shows {Value(enemyPage, "UserAlias")}'s airbase; the player taps attack");
                    Tap(enemyPage, "OnTapAttack");
                    break;
                case 5 when ShownPage("Dravinix.PopPage_ChooseAirbaseAttackPlane") is Dravinix.PopPage_ChooseAirbaseAttackPlane deploy:
                    int usable = 0;
                    foreach (var slot in Items(deploy, "PlaneList")) if (((Dravinix.SelectPlaneContext)slot).CanUse) usable++;
                    Say($"no attack plane is configured, so PopPage_ChooseAirbaseAttackPlane opens with {Items(deploy, "PlaneList").Count} plane slot(s), {usable} usable at the airbase's "
                        + $"attack limit (category {Dravinix.ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory}, {Dravinix.ProfileMgr.AirbaseProfile.MaxAttackPlaneCount} plane(s)); the player taps the first slot");
                    Items(deploy, "PlaneList")[0].GetType().GetMethod("Click").Invoke(Items(deploy, "PlaneList")[0], null);
                    break;
                case 6 when ShownPage("Dravinix.PopPage_ConfigAttack") is Component config && Items(config, "PlaneList").Count > 0:
                    var card = Items(config, "PlaneList").Find(item => !(bool)Value(item, "CantSelect"));
                    Say($"PopPage_ConfigAttack lists {Items(config, "PlaneList").Count} plane(s); the player picks {Value(card, "PlaneName")} and confirms");
                    card.GetType().GetMethod("Click").Invoke(card, null);
                    Tap(config, "OnTapConfirm");
                    break;
                case 7 when ShownPage("Dravinix.PopPage_ChooseAirbaseAttackPlane") is Component deploy && ShownPage("Dravinix.PopPage_ConfigAttack") == null:
                    Say($"the attack planes are {string.Join(", ", Dravinix.ProfileMgr.AirbaseProfile.AttackPlanes)}; the player closes PopPage_ChooseAirbaseAttackPlane");
                    Tap(deploy, "OnTapClose");
                    break;
                case 8 when ShownPage("Dravinix.AirbaseEnemyPage") is Component enemyPage && ShownPage("Dravinix.PopPage_ChooseAirbaseAttackPlane") == null:
                    Say("the player taps attack on AirbaseEnemyPage again");
                    Tap(enemyPage, "OnTapAttack");
                    break;
                // The game's finish flow has no result page for the airbase mode: once it is done the player stays on the
                // battlefield, where the run ends.
                case 9 when Dravinix.MonoSingleton<Dravinix.BattleManager>.Exist() && Dravinix.BattleManager.Inst.OverPageReady:
                    Say($"the airbase battle is over: GameResult={Dravinix.FightStatusDataMgr.GameResult}, plunder JS={Dravinix.FightStatusDataMgr.RewardAirBaseJS}; the game opens no result page "
                        + "for the airbase mode, so the player stays on the battlefield and the run ends");
                    StayedOnBattlefield = true;
                    return false;
                case 9:
                    PlayOnlineBattle();
                    return false;
                default: return false;
            }
            _placeStep++;
            return false;
        }
    }

    // A page prefab's rows: the plane picker's class and type tabs, one per entry of the page's own lists (catList,
    // natureList), and its plane list's rows, one for each plane the game can list (each plane of its table and each
    // egg plane), as its prefab lays them out; their models exist once the page is made, before its code reads them.
    sealed class PrefabRows : MonoBehaviour
    {
        static int Count(Component page, string list) =>
            ((System.Collections.ICollection)page.GetType().GetField(list, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page)).Count;

        void Awake()
        {
            var page = GetComponent<VelviVo.Choose_PlanePage>();
            if (page == null) return;
            var rows = new (string Collection, int Count)[]
            {
                ("CategoryList", Count(page, "catList")), ("TypeList", Count(page, "natureList")),
                ("PlaneList", Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList().Count + Dravinix.CfgDataCollection.GetEggPlaneAttrAddCfgData().GetAllEggPlaneCode().Count),
            };
            foreach (var (collection, count) in rows)
            {
                var items = page.GetType().GetProperty(collection).GetValue(page);
                var add = items.GetType().GetMethod("Add");
                for (int i = (int)items.GetType().GetProperty("Count").GetValue(items); i < count; i++)
                    add.Invoke(items, new[] { Activator.CreateInstance(items.GetType().GetGenericArguments()[0]) });
            }
        }
    }
}
