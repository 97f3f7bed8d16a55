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
        }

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
