// The player's taps: what a player does on each page the run reaches.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static void PlayerTaps()
        {
            TapThroughAccountLogin();
            TapEnterOnSelectServerPage();
            TapThroughMainPage();
        }

        // The player on the main page: opens the settings, the mail (reads the welcome mail and receives its reward)
        // and the store through the main page's handlers, closing each through its own close handler before the next.
        static int _mainPageStep;
        static bool MainPageTapsDone => _mainPageStep == 8;
        static void TapThroughMainPage()
        {
            var main = ShownPage("VelviVo.MainPage");
            switch (_mainPageStep)
            {
                case 0 when main != null && ShownPage("VelviVo.LoadingPage") == null: // once the loading page is gone
                    ReportMainPage(main);
                    ReportScenery();
                    Console.WriteLine($"host: the player taps settings on MainPage (frame {EngineLoop.FrameCount})");
                    Tap(main, "OnTapSetting");
                    break;
                case 1 when ShownPage("VelviVo.Setting_Settings") is Component settings:
                    Console.WriteLine($"host: Setting_Settings shows MusicOn={Value(settings, "MusicOn")} SoundOn={Value(settings, "SoundOn")} Language={Value(settings, "Language")}");
                    Console.WriteLine($"host: the player taps close on PopPage_SettingPage (frame {EngineLoop.FrameCount})");
                    Tap(ShownPage("VelviVo.PopPage_SettingPage"), "OnTapClose");
                    break;
                case 2 when main != null && ShownPage("VelviVo.PopPage_SettingPage") == null:
                    Console.WriteLine($"host: the player taps mail on MainPage (frame {EngineLoop.FrameCount})");
                    Tap(main, "OnTapMail");
                    break;
                case 3 when ShownPage("VelviVo.MailPage") is Component mail && Value(mail, "HasMail") is true:
                    var first = Items(mail, "MailItemList")[0];
                    Console.WriteLine($"host: MailPage lists {Items(mail, "MailItemList").Count} mail(s); the first: \"{Value(first, "MailTitle")}\" IsRead={Value(first, "IsRead")} HasAttachment={Value(first, "HasAttachment")}");
                    Console.WriteLine($"host: the player taps the first mail, then receive (frame {EngineLoop.FrameCount})");
                    first.GetType().GetMethod("Click").Invoke(first, null);
                    Tap(mail, "OnTapReceive");
                    break;
                case 4 when ShownPage("VelviVo.MailPage") is Component mail && Value(Items(mail, "MailItemList")[0], "HasAttachment") is false:
                    var read = Items(mail, "MailItemList")[0];
                    Console.WriteLine($"host: MailPage now shows the first mail IsRead={Value(read, "IsRead")} HasAttachment={Value(read, "HasAttachment")} IsReceive={Value(mail, "IsReceive")}");
                    Console.WriteLine($"host: the player taps close on MailPage (frame {EngineLoop.FrameCount})");
                    Tap(mail, "OnTapClose");
                    break;
                case 5 when main != null && ShownPage("VelviVo.MailPage") == null:
                    ReportMainPage(main);
                    Console.WriteLine($"host: the player taps the store on MainPage (frame {EngineLoop.FrameCount})");
                    Tap(main, "ShowStorePage");
                    break;
                case 6 when ShownPage("VelviVo.PopPage_Store") is Component store && ShownPage("VelviVo.Store_Discount") is Component discount:
                    var model = discount.GetType().GetField("StandardModel").GetValue(discount);
                    var diamonds = Items(model, "DiamondItemList");
                    Console.WriteLine($"host: PopPage_Store shows Store_Discount with {diamonds.Count} diamond pack(s) (first: {Value(diamonds[0], "Amount")} for {Value(diamonds[0], "Price")}) and {Economy(store.GetType().GetField("StandardModel").GetValue(store))}");
                    Console.WriteLine($"host: the player taps close on PopPage_Store (frame {EngineLoop.FrameCount})");
                    Tap(store.GetType().GetField("StandardModel").GetValue(store), "OnTapClose");
                    break;
                case 7 when main != null && ShownPage("VelviVo.PopPage_Store") == null:
                    Console.WriteLine($"host: back on MainPage (frame {EngineLoop.FrameCount})");
                    break;
                default: return;
            }
            _mainPageStep++;
        }

        static void ReportMainPage(Component main) =>
            Console.WriteLine($"host: MainPage shows UserAlias={Value(main, "UserAlias")} Level={Value(main, "Level")} VSPoint={Value(main, "VSPoint")} {Economy(main)}");

        static string Economy(object page)
        {
            var text = "";
            foreach (var item in Items(page, "EconomyList")) text += $"{Value(item, "BindResId")}={Value(item, "ResVal")} ";
            return text.TrimEnd();
        }

        static System.Collections.Generic.List<object> Items(object owner, string collection)
        {
            var items = owner.GetType().GetProperty(collection).GetValue(owner);
            var list = new System.Collections.Generic.List<object>();
            for (int i = 0, n = (int)items.GetType().GetProperty("Count").GetValue(items); i < n; i++)
                list.Add(items.GetType().GetMethod("GetBaseItem").Invoke(items, new object[] { i }));
            return list;
        }

        static object Value(object owner, string property) => owner.GetType().GetProperty(property).GetValue(owner);

        // Calls the handler a button of the page is wired to (the binding calls non-public handlers too).
        static void Tap(object target, string handler) =>
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(target, null);

        // The player on the server page: with no server chosen yet, taps "change server" and picks the first
        // server in the list; then taps enter. Each tap calls the page's own handler, as its button would.
        static bool _changeTapped, _serverPicked, _enterTapped;
        static void TapEnterOnSelectServerPage()
        {
            if (_enterTapped) return;
            var page = ShownPage("VelviVo.SelectServerPage");
            if (page == null) return;
            var serverId = (string)GameAssembly.GetType("Dravinix.GameFramework.GameConfig").GetProperty("ServerId").GetValue(null);
            if (string.IsNullOrEmpty(serverId))
            {
                if (!_changeTapped)
                {
                    _changeTapped = true;
                    Console.WriteLine($"host: the player taps change server on {page.name} (frame {EngineLoop.FrameCount})");
                    page.GetType().GetMethod("OnTapChangeServer").Invoke(page, null);
                    return;
                }
                var list = ShownPage("VelviVo.PopPage_SelectServer");
                if (list == null || _serverPicked) return;
                var items = list.GetType().GetProperty("ItemList").GetValue(list);
                var first = items.GetType().GetMethod("GetItem").Invoke(items, new object[] { 0 });
                if (first == null) return;
                _serverPicked = true;
                Console.WriteLine($"host: the player picks the first server (frame {EngineLoop.FrameCount})");
                first.GetType().GetMethod("Click").Invoke(first, null);
                return;
            }
            _enterTapped = true;
            Console.WriteLine($"host: the player taps enter on {page.name} for server {serverId} (frame {EngineLoop.FrameCount})");
            page.GetType().GetMethod("OnTapEnterGame").Invoke(page, null);
        }

        // The player on the account UI's login popup: ticks the agreement box, taps guest login, then on the guest
        // notice taps "associate later" (the message box's cancel). Each tap calls the handler its button is wired to.
        static bool _guestTapped, _guestNoticeClosed;
        static void TapThroughAccountLogin()
        {
            if (!_guestTapped && ActiveComponent("Dravinix.LanviRo.PasswordLogin") is Component login)
            {
                _guestTapped = true;
                var toggle = (UnityEngine.UI.Toggle)login.GetType().GetField("AgreementToggle").GetValue(login);
                if (toggle != null) toggle.isOn = true;
                login.GetType().GetMethod("OnToggleAgreement").Invoke(login, null);
                Console.WriteLine($"host: the player agrees to the terms and taps guest login (frame {EngineLoop.FrameCount})");
                login.GetType().GetMethod("OnTapGuestLogin").Invoke(login, null);
                return;
            }
            if (_guestTapped && !_guestNoticeClosed && ActiveComponent("Dravinix.LanviRo.LanviRoMessageBox") is Component box
                && box.GetType().GetField("OnActionCancel").GetValue(box) != null)
            {
                _guestNoticeClosed = true;
                Console.WriteLine($"host: the player taps the guest notice's second button (frame {EngineLoop.FrameCount})");
                box.GetType().GetMethod("OnTapCancel").Invoke(box, null);
            }
        }

        static Component ActiveComponent(string typeName)
        {
            var type = GameAssembly.GetType(typeName);
            if (type == null) return null;
            foreach (var c in Object.FindObjectsOfType(type))
                if (((Component)c).gameObject.activeInHierarchy) return (Component)c;
            return null;
        }

        static Component ShownPage(string typeName)
        {
            var type = GameAssembly.GetType(typeName);
            if (type == null) return null;
            foreach (var page in Object.FindObjectsOfType(type))
                if ((bool)type.GetField("Shown").GetValue(page)) return (Component)page;
            return null;
        }
    }
}
