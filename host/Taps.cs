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
            PlayTutorialBattle();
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

        // The player in the tutorial battle: on the control page taps the control pad, then confirm; on the fly steps
        // holds the joystick fully left, right, then up, as a finger on the screen (the game reads Input's touches).
        static bool _padTapped, _confirmTapped;
        static string _heldDirection;
        static void PlayTutorialBattle()
        {
            var controller = GameAssembly.GetType("Dravinix.TutorialController");
            if (controller == null || Object.FindObjectOfType(controller) == null) return;
            var state = controller.GetProperty("CurFTState").GetValue(null).ToString();
            if (ShownPage("VelviVo.PopPage_ControlPage") is Component controlPage)
            {
                if (!_padTapped)
                {
                    _padTapped = true;
                    Console.WriteLine($"host: the player taps the control pad on {controlPage.name} (frame {EngineLoop.FrameCount})");
                    Tap(controlPage, "ClickControlPad");
                }
                else if (!_confirmTapped)
                {
                    _confirmTapped = true;
                    Console.WriteLine($"host: the player taps confirm on {controlPage.name} (frame {EngineLoop.FrameCount})");
                    Tap(controlPage, "ClickConfirm");
                }
            }
            PlayTutorialManoeuvres(state);
            var direction = state == "d02_FlyToLeft" ? "left" : state == "d03_FlyToRight" ? "right" : state == "d04_FlyUpOrDown" ? "up" : null;
            if (direction == _heldDirection) return;
            _heldDirection = direction;
            var stick = ActiveComponent("TouchJoyStick");
            if (direction == null || stick == null) { Input.SetTouches(); return; }
            var center = ((Rect)stick.GetType().GetField("RestrictRect").GetValue(stick)).center;
            var move = direction == "left" ? new Vector2(-1000, 0) : direction == "right" ? new Vector2(1000, 0) : new Vector2(0, 1000);
            Console.WriteLine($"host: the player holds the joystick {direction} (frame {EngineLoop.FrameCount})");
            Input.SetTouches(new Touch { fingerId = 1, position = center, phase = TouchPhase.Began });
            EngineLoop.OnLateUpdate -= _holdStick;
            _holdStick = () => { Input.SetTouches(new Touch { fingerId = 1, position = center + move, phase = TouchPhase.Moved }); EngineLoop.OnLateUpdate -= _holdStick; };
            EngineLoop.OnLateUpdate += _holdStick;
        }
        static Action _holdStick;

        // A tap runs the handler its button is wired to; as in the engine, an exception in it is logged, not fatal.
        static void Tap(Component target, string handler)
        {
            try { target.GetType().GetMethod(handler).Invoke(target, null); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // Later steps: swipes for the rolls and the flip (a finger drawn across the screen, fed to the gesture
        // library), the HUD's missile and cannon buttons, firing at the enemy until it is down, and the guide's
        // "hangar" button at the end.
        static readonly System.Collections.Generic.Queue<Action> FingerSteps = new System.Collections.Generic.Queue<Action>();
        static readonly System.Collections.Generic.HashSet<string> StepsDone = new System.Collections.Generic.HashSet<string>();
        static void PlayTutorialManoeuvres(string state)
        {
            if (FingerSteps.Count > 0) { FingerSteps.Dequeue()(); return; }
            var hud = ShownPage("HUDPage");
            Vector2 swipe = state == "e02_LeftRoll" ? new Vector2(-700, 0) : state == "e03_RightRoll" ? new Vector2(700, 0) : state == "e05_FlipFlop" ? new Vector2(0, -700) : Vector2.zero;
            // The player swipes, and swipes again every two seconds while the step still asks for it.
            if (swipe != Vector2.zero && (StepsDone.Add(state) || EngineLoop.FrameCount % 60 == 0))
            {
                var start = new Vector2(1300, 600);
                Console.WriteLine($"host: the player swipes {(swipe.x < 0 ? "left" : swipe.x > 0 ? "right" : "down")} (frame {EngineLoop.FrameCount})");
                FingerGestures.Touch(2, start, true);
                FingerSteps.Enqueue(() => FingerGestures.Touch(2, start + swipe * 0.5f, true));
                FingerSteps.Enqueue(() => FingerGestures.Touch(2, start + swipe, true));
                FingerSteps.Enqueue(() => FingerGestures.Touch(2, start + swipe, false));
            }
            else if (hud != null && state == "e07_FireMissile" && (StepsDone.Add(state) || EngineLoop.FrameCount % 60 == 0))
            {
                Console.WriteLine($"host: the player taps the missile button (frame {EngineLoop.FrameCount})");
                Tap(hud, "ClickMissileFire");
            }
            else if (hud != null && state == "e08_FireCannon" && (StepsDone.Add(state) || EngineLoop.FrameCount % 90 == 0))
            {
                Console.WriteLine($"host: the player holds the cannon button (frame {EngineLoop.FrameCount})");
                Tap(hud, "CannonPress");
                for (int i = 0; i < 30; i++) FingerSteps.Enqueue(() => { });
                FingerSteps.Enqueue(() => Tap(hud, "CannonRelease"));
            }
            else if (hud != null && state == "e14_ShowWeapon" && EngineLoop.FrameCount % 15 == 0)
            {
                if (StepsDone.Add(state)) Console.WriteLine($"host: the player fires at the enemy (frame {EngineLoop.FrameCount})");
                Tap(hud, "ClickMissileFire");
                Tap(hud, "CannonPress");
                FingerSteps.Enqueue(() => Tap(hud, "CannonRelease"));
            }
            else if (state == "e16_ComeBackToHangar" && ShownPage("VelviVo.BattlefieldGuideDialog_UGUI") is Component guide && StepsDone.Add(state))
            {
                Console.WriteLine($"host: the player taps the hangar button on {guide.name} (frame {EngineLoop.FrameCount})");
                Tap(guide, "OnTapRightBtn");
            }
        }
    }
}
