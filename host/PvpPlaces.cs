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
            _ => null,
        };

        // A mission event's page (ColSato, LtGenVictor): the player joins the week's event if not yet joined, chooses a
        // plane of the stage's class on the plane picker the page opens, taps attack; the match's room flies the stage's
        // waves; the result page's return button takes the player back to the map.
        static bool PlayMissionEvent(string pageType)
        {
            var page = ShownPage(pageType);
            switch (_placeStep)
            {
                case 0 when page != null:
                    Console.WriteLine($"host: {page.name} shows Title \"{Value(page, "Title")}\" State {Value(page, "State")} stages {Value(page, "CurWin")}/{Value(page, "MaxWin")} "
                        + $"time left \"{Value(page, "LeftTime")}\" (frame {EngineLoop.FrameCount})");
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
                case 1 when page != null && (int)Value(page, "State") == 2 && string.IsNullOrEmpty((string)Value(page, "PlaneName")) && ShownPage("VelviVo.PopPage_Choose") == null && PendingTaps.Count == 0:
                    Console.WriteLine($"host: {page.name} shows State 2 with no plane chosen; the player taps choose plane (frame {EngineLoop.FrameCount})");
                    Tap(page, "OnTapChoosePlane");
                    return false;
                case 1 when page != null && (int)Value(page, "State") == 2 && !string.IsNullOrEmpty((string)Value(page, "PlaneName")) && ShownPage("VelviVo.PopPage_Choose") == null:
                    Console.WriteLine($"host: {page.name} shows State 2 with plane \"{Value(page, "PlaneName")}\"; the player taps attack (frame {EngineLoop.FrameCount})");
                    Tap(page, "OnTapAttack");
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
