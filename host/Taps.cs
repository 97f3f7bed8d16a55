// The player's taps: what a player does on each page the run reaches.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static void PlayerTaps()
        {
            WatchButtonSpringBack();
            if (PlayPendingTaps()) return;
            TapThroughAccountLogin();
            TapEnterOnSelectServerPage();
            PlayTutorialBattle();
            TapThroughMainPage();
        }

        // A tap as the player makes it, through the event system's handlers: pointer down on the control, and a few
        // frames later (a tenth of a second) pointer up and click; a custom button tweens its press meanwhile.
        // Taps queue, one finger at a time. A control the game keeps hidden can't be tapped: then the handler it is
        // wired to is called, as the host did before buttons were wired, and the log says so.
        const int TapHoldFrames = 3;
        static readonly System.Collections.Generic.Queue<(Selectable control, Component target, string handler)> PendingTaps =
            new System.Collections.Generic.Queue<(Selectable, Component, string)>();
        static int _releaseFrame = -1;
        static void Tap(Component target, string handler) => PendingTaps.Enqueue((WiredControl(target, handler), target, handler));

        // Presses or releases the tap at the head of the queue; true while taps are pending.
        static bool PlayPendingTaps()
        {
            if (PendingTaps.Count == 0) return false;
            var (control, target, handler) = PendingTaps.Peek();
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            if (_releaseFrame < 0 && control != null && control.gameObject.activeInHierarchy)
            {
                ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerDownHandler);
                _releaseFrame = EngineLoop.FrameCount + TapHoldFrames;
                return true;
            }
            if (EngineLoop.FrameCount < _releaseFrame) return true;
            PendingTaps.Dequeue();
            if (_releaseFrame < 0)
            {
                Console.WriteLine(control == null ? $"host: no control on {target.name} runs {handler}; the host calls the handler (frame {EngineLoop.FrameCount})"
                    : $"host: the game hides the control wired to {handler} on {target.name}; the host calls the handler (frame {EngineLoop.FrameCount})");
                Tap((object)target, handler);
                return true;
            }
            _releaseFrame = -1;
            if (control.transform.localScale != Vector3.one)
            {
                Console.WriteLine($"host: {control.GetType().Name} {control.name} pressed in to scale {control.transform.localScale} by its tween (frame {EngineLoop.FrameCount})");
                _springing = (control.transform, control.transform.localScale);
            }
            ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerClickHandler);
            return true;
        }

        // A custom button's release tween (018 CustomButton, DOTween on the player loop): logs the scale it ends at.
        static (Transform button, Vector3 last) _springing;
        static void WatchButtonSpringBack()
        {
            if (_springing.button == null) return;
            var now = _springing.button.localScale;
            if (now != _springing.last) { _springing.last = now; return; }
            Console.WriteLine($"host: {_springing.button.name} springs back to scale {now}, its release tween's end value (frame {EngineLoop.FrameCount})");
            _springing = default;
        }

        // The button (or toggle) of the page's prefab whose persistent call runs this handler of the component.
        static Selectable WiredControl(Component component, string handler)
        {
            foreach (var control in component.GetComponentsInChildren<Selectable>(true))
            {
                UnityEngine.Events.UnityEventBase e = control is Button b ? b.onClick : control is Toggle t ? t.onValueChanged : null;
                for (int i = 0; e != null && i < e.GetPersistentEventCount(); i++)
                    if (e.GetPersistentTarget(i) == component && e.GetPersistentMethodName(i) == handler) return control;
            }
            return null;
        }

        // The player on the main page: opens the settings, the mail (reads the welcome mail and receives its reward)
        // and the store through the main page's handlers, closing each through its own close handler before the next.
        static int _mainPageStep;
        // The map's missions the player flies, by place (the host's command line names them after the frame count).
        public static string[] Missions = { "p1" };
        static int _mission;
        static bool MainPageTapsDone => _mainPageStep == 40;
        static void TapThroughMainPage()
        {
            var main = ShownPage("VelviVo.MainPage");
            switch (_mainPageStep)
            {
                case 0 when main != null && ShownPage("VelviVo.LoadingPage") == null: // once the loading page is gone
                    ReportMainPage(main);
                    ReportScenery();
                    if (Names != null)
                    {
                        // The jobs named on the command line, in place of the default run's taps.
                        _mainPageStep = 50;
                        return;
                    }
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
                case 7 when main != null && ShownPage("VelviVo.PopPage_Store") == null && ShownPage("VelviVo.LoadingPage") == null:
                    Console.WriteLine($"host: back on MainPage (frame {EngineLoop.FrameCount})");
                    if (_languageSwitches == 2)
                    {
                        // Last, a battle of the game's own: the fight button opens the map of missions.
                        Console.WriteLine($"host: the player taps the fight button on MainPage (frame {EngineLoop.FrameCount})");
                        Tap(main, "ShowGameModePage");
                        _mainPageStep = 30;
                        return;
                    }
                    if (_languageSwitches == 0) _startLanguage = LanguageManager.CurrentLanguage;
                    // The player changes the language in the settings (and at the end changes it back): the game
                    // reloads the garage, and its pages show their texts in the new language.
                    Console.WriteLine($"host: the player taps settings on MainPage to change the language (frame {EngineLoop.FrameCount})");
                    Tap(main, "OnTapSetting");
                    _mainPageStep = 20;
                    return;
                case 20 when ShownPage("VelviVo.Setting_Settings") is Component settings:
                    Console.WriteLine($"host: the player taps language on Setting_Settings (frame {EngineLoop.FrameCount})");
                    Tap(settings, "ClickLanguage");
                    break;
                case 21:
                    TapLanguageOnSettingsPage(_languageSwitches == 1 ? _startLanguage
                        : _startLanguage == SystemLanguage.ChineseSimplified ? SystemLanguage.English : SystemLanguage.ChineseSimplified);
                    if (!_languageConfirmed) return;
                    _languageTapped = _languageConfirmed = false;
                    _languageSwitches++;
                    break;
                case 22 when ShownPage("VelviVo.LoadingPage") != null: // the garage reloads
                    _mainPageStep = 7;
                    return;
                case 30 when ShownPage("VelviVo.MapUIPage") != null && ShownPage("VelviVo.MapMaskPage") == null && Building(Missions[_mission]) is Component building
                             && !VelviVo.UGUIMapController.Inst.IsBlockBuildingTap():
                    Console.WriteLine($"host: MapUIPage shows the mission {(building is VelviVo.UGUIMapBuilding_Common ? Value(building, "BuildingData") : building.GetType().Name + " at " + building.name)}; the player taps it (frame {EngineLoop.FrameCount})");
                    Tap(building, "OnTapBuilding");
                    break;
                case 31 when ShownPage("VelviVo.UGUIMapDialog_Common") is Component dialog && Building(Missions[_mission]) is VelviVo.UGUIMapBuilding_Common:
                    var mission = (Dravinix.MapBuilding_Common)Value(Building(Missions[_mission]), "BuildingData");
                    Console.WriteLine($"host: mode chosen: {mission.GameMode} level {mission.MatchLevel} at {mission.PosId} (\"{Value(dialog, "Title")}\"); the player taps attack (frame {EngineLoop.FrameCount})");
                    Tap(dialog, "OnTapAttackBtn");
                    break;
                case 31 when ShownPage("VelviVo.PopPage_DrGhost") is Component drGhost:
                    Console.WriteLine($"host: PopPage_DrGhost shows attacks {Value(drGhost, "LeftTimes")}, best wave {Value(drGhost, "MaxWave")}; the player taps fight (frame {EngineLoop.FrameCount})");
                    Tap(drGhost, "OnTapFight");
                    break;
                case 31 when PlayOtherPlace(Missions[_mission]) is bool placeDone: // the buildings at v4…v9 (host/PvpPlaces.cs)
                    if (placeDone) _mainPageStep = 33;
                    return;
                case 32:
                    if (!PlayMapBattle()) return;
                    break;
                case 33 when ShownPage("VelviVo.MapUIPage") is Component mapPage && ShownPage("VelviVo.LoadingPage") == null:
                    if (++_mission < Missions.Length)
                    {
                        // The next mission the player chose on the command line, from the same map.
                        _battleSeenFrame = -1;
                        _mainPageStep = 30;
                        return;
                    }
                    Console.WriteLine($"host: back in the garage on MapUIPage; the player taps back (frame {EngineLoop.FrameCount})");
                    Tap(mapPage, "ClickBack");
                    break;
                case 34 when main != null && ShownPage("VelviVo.MapUIPage") == null:
                    Console.WriteLine($"host: back on MainPage after the battle (frame {EngineLoop.FrameCount})");
                    _mainPageStep = Names == null ? 40 : 50;
                    return;
                case 50 when PlayNamedJobs(main):
                    Console.WriteLine($"host: the named jobs are done (frame {EngineLoop.FrameCount})");
                    _mainPageStep = 40;
                    return;
                default: return;
            }
            _mainPageStep++;
        }

        // The map's building at a place, once the building manager has put it there.
        static Component Building(string posId)
        {
            if (!VelviVo.UGUIMapBuildingMgr.Exist()) return null;
            foreach (var b in VelviVo.UGUIMapBuildingMgr.Inst.Buildings)
                if ((b is VelviVo.UGUIMapBuilding_Common common ? common.BuildingData?.PosId : b.name) == posId && b.gameObject.activeInHierarchy) return b;
            return null;
        }

        // The player in the map's battle: once the mode's controller runs, fires missile and cannon at the enemies every
        // half second (the HUD's buttons, as in the tutorial) and reports the planes every five seconds, until the
        // controller ends the battle and its result page shows; then taps the page's return button. True when done.
        // Once the AI plane appears the player holds its fire this many frames (10 s), flying on, so the AI gets to fire;
        // the AI's missiles and shells are reported as the game's pools put them out.
        const int HoldFireFrames = 300;
        static int _battleSeenFrame = -1, _aiSeenFrame;
        static bool _aiMissileSeen, _aiCannonSeen;
        static bool PlayMapBattle()
        {
            if (FingerSteps.Count > 0) FingerSteps.Dequeue()();
            var controller = (Component)Object.FindObjectOfType<GameController.BaseMissionController>();
            var hud = ShownPage("HUDPage");
            if (_battleSeenFrame < 0 && controller != null && hud != null)
            {
                _battleSeenFrame = EngineLoop.FrameCount;
                _aiSeenFrame = -1;
                _aiMissileSeen = _aiCannonSeen = false;
                Console.WriteLine($"host: battle scene {Photon.GameRoomMgr.Inst.TerrainName} loaded: {Photon.GameRoomMgr.Inst.GameMode} run by {controller.GetType().Name}, mission {Photon.GameRoomMgr.Inst.MissionID} (frame {EngineLoop.FrameCount})");
            }
            if (ShownPage("VelviVo.PopPage_GameOverMap") is VelviVo.PopPage_GameOverPage over) return TapReturnOnResult(over);
            if (controller != null) ReportAiFire();
            if (controller == null || hud == null || (EngineLoop.FrameCount - _battleSeenFrame) % 15 != 0) return false;
            // The mode's guide (the control-switch hint of the first defence level) goes on with a tap on its dialog.
            if (ShownPage("VelviVo.BattlefieldGuideDialog_UGUI") is Component guide && (EngineLoop.FrameCount - _battleSeenFrame) % 60 == 0)
            {
                Console.WriteLine($"host: the player taps the guide's dialog on {guide.name} (frame {EngineLoop.FrameCount})");
                Tap(guide, "OnTapContinue");
            }
            var planes = "";
            Transform player = null, ai = null;
            foreach (var unit in BattlefieldUnitsMgr.Inst.GetAllUnits())
            {
                if (unit != null) planes += $" {unit.UnitType} at {unit.transform.position}";
                if (unit != null && unit.UnitType == UnitType.PlayerPlane) player = unit.transform;
                if (unit != null && unit.UnitType == UnitType.AIPlane) ai = unit.transform;
            }
            if (ai != null && _aiSeenFrame < 0) _aiSeenFrame = EngineLoop.FrameCount;
            var holding = _aiSeenFrame >= 0 && EngineLoop.FrameCount - _aiSeenFrame < HoldFireFrames;
            if ((EngineLoop.FrameCount - _battleSeenFrame) % 150 == 0)
                Console.WriteLine($"host: in battle, the player {(holding ? "holds its fire" : "fires missile and cannon")}; planes:{planes} (frame {EngineLoop.FrameCount})");
            if (holding) return false;
            // Past the hold, with the AI plane off its nose, the player turns toward it on the joystick; lets go once it is ahead.
            var to = player != null && ai != null ? ai.position - player.position : Vector3.zero;
            SteerMapBattle(Vector3.Angle(player?.forward ?? Vector3.forward, to) < 20f ? null : Vector3.Dot(player.right, to) < 0 ? "left" : "right");
            FireMissileAndCannon(hud);
            return false;
        }

        // Once the battle's result page has played its animation, the player lets go of the stick and taps its return
        // button; true then.
        static bool TapReturnOnResult(VelviVo.PopPage_GameOverPage over)
        {
            if (!over.IsAnimationFinished) return false;
            SteerMapBattle(null);
            Console.WriteLine($"host: battle ended: GameResult={Dravinix.FightStatusDataMgr.GameResult}, {over.name} shows Result \"{over.Result}\" SubTitle \"{over.SubTitle}\" "
                + $"rewards gold={Dravinix.FightStatusDataMgr.RewardGold} exp={Dravinix.FightStatusDataMgr.RewardExp}; the player taps return (frame {EngineLoop.FrameCount})");
            Tap(over, "OnTapMenu");
            return true;
        }

        // A finger held left or right on the HUD's joystick (the control pad the tutorial chose), or lifted (null).
        static void SteerMapBattle(string direction)
        {
            if (direction == _heldDirection) return;
            _heldDirection = direction;
            var stick = ActiveComponent("TouchJoyStick");
            if (direction == null || stick == null) { Input.SetTouches(); return; }
            var center = ((Rect)stick.GetType().GetField("RestrictRect").GetValue(stick)).center;
            Console.WriteLine($"host: the player turns {direction} toward the {(direction == "up" || direction == "down" ? "facility" : "AI plane")} on the joystick (frame {EngineLoop.FrameCount})");
            Input.SetTouches(new Touch { fingerId = 1, position = center, phase = TouchPhase.Began });
            EngineLoop.OnLateUpdate -= _holdStick;
            _holdStick = () => { Input.SetTouches(new Touch { fingerId = 1, position = center + (direction == "left" ? new Vector2(-1000, 0) : direction == "right" ? new Vector2(1000, 0) : direction == "down" ? new Vector2(0, -1000) : new Vector2(0, 1000)), phase = TouchPhase.Moved }); EngineLoop.OnLateUpdate -= _holdStick; };
            EngineLoop.OnLateUpdate += _holdStick;
        }

        // The AI plane's shots as the game makes them: a missile from the missile pool, a shell from the bullet pool, fired by an AI plane.
        static readonly FieldInfo BulletAttacker = typeof(BulletMove).GetField("_attacker", BindingFlags.Instance | BindingFlags.NonPublic);
        static void ReportAiFire()
        {
            foreach (var missile in Object.FindObjectsOfType<MissileTrace>())
                if (!_aiMissileSeen && missile.gameObject.activeInHierarchy && missile.Attacker != null && missile.Attacker.UnitType == UnitType.AIPlane)
                {
                    _aiMissileSeen = true;
                    var at = missile.TargetUnitManager == null ? "no locked target" : missile.TargetUnitManager.UnitType == UnitType.PlayerPlane ? "the player" : missile.TargetUnitManager.UnitType.ToString();
                    Console.WriteLine($"host: the AI plane fires a missile at {at} (frame {EngineLoop.FrameCount})");
                }
            foreach (var bullet in Object.FindObjectsOfType<BulletMove>())
                if (!_aiCannonSeen && bullet.enabled && bullet.gameObject.activeInHierarchy && BulletAttacker.GetValue(bullet) is UnitManager attacker && attacker.UnitType == UnitType.AIPlane)
                {
                    _aiCannonSeen = true;
                    Console.WriteLine($"host: the AI plane fires its cannon at the player (frame {EngineLoop.FrameCount})");
                }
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

        // Calls the handler a button of the page is wired to (the binding calls non-public handlers too); a model's
        // handlers, and a control the game keeps hidden, are tapped this way. As in the engine, an exception in a
        // handler is logged, not fatal.
        static void Tap(object target, string handler)
        {
            try { target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // The player on the server page: with no server chosen yet, taps "change server" and picks the first
        // server in the list; then taps enter. Each tap clicks the page's button wired to the handler.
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
                    Tap(page, "OnTapChangeServer");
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
            Tap(page, "OnTapEnterGame");
        }

        // The player on the account UI's login popup signs in by phone code, as this build offers (no guest login on a
        // China build): taps the code login tab (the popup opens on the password panel), types the phone number, ticks
        // the agreement box, taps "get code", reads the code from the SMS (the sign-in stand-in keeps the last code sent
        // to each number), types it and taps login. Each tap clicks the popup's button or toggle; typing sets the field's
        // text a character at a time.
        const string PlayerPhone = "13800138000";
        static int _loginStep, _loginSeenFrame = -1;
        static string _smsNumber;
        static void TapThroughAccountLogin()
        {
            if (PlayAccountLoginJobs()) return; // the login popup's other tabs, for a named account job (host/AccountLogin.cs)
            if (_loginStep == 0 && ActiveComponent("Dravinix.LanviRo.LanviRoSubLogin") is Dravinix.LanviRo.LanviRoSubLogin popup)
            {
                if (_loginSeenFrame < 0) _loginSeenFrame = EngineLoop.FrameCount;
                if (EngineLoop.FrameCount == _loginSeenFrame) return; // the player looks at the popup once it has been up a frame
                if (!popup.VerifyCodeLogin.gameObject.activeSelf)
                {
                    Console.WriteLine($"host: the login popup shows its password panel; the player taps the code login tab (frame {EngineLoop.FrameCount})");
                    PendingTaps.Enqueue((popup.ButtonCodeLogin, popup, null));
                }
                _loginStep = 1;
                return;
            }
            if (_loginStep == 0 || _loginStep > 2 || !(ActiveComponent("Dravinix.LanviRo.VerifyCodeLogin") is Dravinix.LanviRo.VerifyCodeLogin login)) return;
            if (_loginStep == 1)
            {
                Console.WriteLine($"host: the player types the phone number {PlayerPhone} on {login.name} (frame {EngineLoop.FrameCount})");
                TypeText(login.InputTypeObject.PhoneNum, PlayerPhone);
                _smsNumber = login.InputTypeObject.GetInputValue(out _);
                if (!login.AgreementToggle.isOn)
                {
                    Console.WriteLine($"host: the player ticks the agreement box (frame {EngineLoop.FrameCount})");
                    Tap(login, "OnToggleAgreement");
                }
                Console.WriteLine($"host: the player taps get code (frame {EngineLoop.FrameCount})");
                Tap(login, "OnTapGetCode");
                _loginStep = 2;
                return;
            }
            var code = GameServerStandIn.GameServer.LastVerifyCode(_smsNumber);
            if (code == null) return;
            Console.WriteLine($"host: the SMS to {_smsNumber} brings the code {code}; the player types it and taps login (frame {EngineLoop.FrameCount})");
            TypeText(login.VerifyCode, code);
            Tap(login, "OnTapVerifyCodeLogin");
            _loginStep = 3;
        }

        // Typing into an input field: its text grows a character at a time (each change runs the field's value-changed
        // listeners), and leaving the field ends the edit.
        static void TypeText(InputField field, string text)
        {
            for (int i = 1; i <= text.Length; i++) field.text = text.Substring(0, i);
            field.onEndEdit.Invoke(field.text);
        }

        // The player on the settings page's language tab (behind the main page, which the run does not reach yet, so
        // nothing calls this): taps the language's item, then the confirm dialog's OK (its right button). The game
        // sets the language and reloads through Level3, whose LoadingPage then shows its text in the new language
        // (ReportBoundTexts prints each page's texts each time it is shown, before and after).
        static bool _languageTapped, _languageConfirmed;
        static SystemLanguage _startLanguage;
        static int _languageSwitches;
        static void TapLanguageOnSettingsPage(SystemLanguage language)
        {
            if (!_languageTapped && ShownPage("VelviVo.Setting_Language") is VelviVo.Setting_Language page && LanguageManager.CurrentLanguage != language)
                foreach (var item in page.StandardModel.LanguageItemList.Items)
                    if (item.language == language)
                    {
                        _languageTapped = true;
                        Console.WriteLine($"host: the player taps {item.Language} on {page.name} (frame {EngineLoop.FrameCount})");
                        // The item's row is made by the page's collection binding; its button runs the item's Click.
                        item.Click();
                        return;
                    }
            if (_languageTapped && !_languageConfirmed && ShownPage("VelviVo.DialogPage") is Component dialog)
            {
                _languageConfirmed = true;
                Console.WriteLine($"host: the player confirms the language on {dialog.name} (frame {EngineLoop.FrameCount})");
                Tap(dialog, "OnTapRightBtn");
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

        // Later steps: swipes for the rolls and the flip (a finger drawn across the screen, fed to the gesture
        // library), the HUD's missile and cannon buttons, firing at the enemy until it is down, and the guide's
        // "hangar" button at the end.
        static readonly System.Collections.Generic.Queue<Action> FingerSteps = new System.Collections.Generic.Queue<Action>();
        static readonly System.Collections.Generic.HashSet<string> StepsDone = new System.Collections.Generic.HashSet<string>();
        // A finger pressed on or lifted from the HUD's cannon button (its event trigger fires while held).
        static void HoldCannon(Component hud, bool down)
        {
            var button = hud.transform.Find(CannonButton).gameObject;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            if (!button.activeInHierarchy) Console.WriteLine($"host: the game hides the cannon button on {hud.name} (frame {EngineLoop.FrameCount})");
            else if (down) ExecuteEvents.Execute(button, data, ExecuteEvents.pointerDownHandler);
            else ExecuteEvents.Execute(button, data, ExecuteEvents.pointerUpHandler);
        }
        // The missile button tapped and the cannon button pressed for one frame.
        static void FireMissileAndCannon(Component hud)
        {
            Tap(hud, "ClickMissileFire");
            HoldCannon(hud, true);
            FingerSteps.Enqueue(() => HoldCannon(hud, false));
        }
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
                HoldCannon(hud, true);
                for (int i = 0; i < 30; i++) FingerSteps.Enqueue(() => { });
                FingerSteps.Enqueue(() => HoldCannon(hud, false));
            }
            else if (hud != null && state == "e14_ShowWeapon" && EngineLoop.FrameCount % 15 == 0)
            {
                if (StepsDone.Add(state)) Console.WriteLine($"host: the player fires at the enemy (frame {EngineLoop.FrameCount})");
                FireMissileAndCannon(hud);
            }
            else if (state == "e15_DestroyEnemyComplete" && StepsDone.Add(state))
                Console.WriteLine($"host: the enemy is shot down, and the guide says so (frame {EngineLoop.FrameCount})");
            else if (state == "e16_ComeBackToHangar" && ShownPage("VelviVo.BattlefieldGuideDialog_UGUI") is Component guide && StepsDone.Add(state))
            {
                Console.WriteLine($"host: the player taps the hangar button on {guide.name} (frame {EngineLoop.FrameCount})");
                Tap(guide, "OnTapRightBtn");
            }
        }
    }
}
