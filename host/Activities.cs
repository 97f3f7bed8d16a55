// The main page's tasks, chests, sign-in reward and activities: the jobs the host plays by name.
using System;
using System.Linq;
using Dravinix;
using UnityEngine;
using VelviVo;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static Job ActivityJobs(string name) => name switch
        {
            "task" => TaskJob,
            "chest" => ChestJob,
            "signin" => SignInJob,
            "signed" => SignedJob,
            "newbie" => NewbieJob,
            "oa" => OaJob,
            "return" => ReturnJob,
            "recruits" => RecruitsJob,
            "sznman" => SznManJob,
            "christmas" => EventLoginJob(ActivityType.ChristmasAct, "ChristmasActPage", "ChristmasAct_Login"),
            "spring" => EventLoginJob(ActivityType.SpringFestAct, "SpringFestActPage", "SpringFestAct_Login"),
            "themed" => EventLoginJob(ActivityType.ThemedEvent, "ThemedEventPage", "ThemedEvent_Login"),
            "anniv" => AnnivJob,
            "rankcomp" => RankCompetitionJob,
            _ => null,
        };

        // What the garage scene holds for these pages: the StatusManager (cross-page flags the daily task page and the
        // main page read), the UI camera beside the hangar's 3D camera (the close-up page tells the two apart by their
        // culling masks, its prefab's laymask2d and laymask3d, to take the picture the player shares), the main page's
        // event tips, the recruits page's task rows, the share page's picture (its prefab's RawImage), and the daily task
        // page's three task panels (its prefab's commonTasks, slots s1…s3).
        static void BuildActivityScene()
        {
            AddGameComponent(new GameObject("StatusManager"), "StatusManager");
            var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            uiCamera.cullingMask = LayerMask.GetMask("UI", "Capture");
            var closeUp = ((GameObject)ResolvePagePrefab("ui_prefab_CloseUpPage", typeof(GameObject))).GetComponent<CloseUpPage>();
            closeUp.laymask2d = uiCamera.cullingMask;
            closeUp.laymask3d = Camera.main.cullingMask;
            // The main page's tips of the open events (MainPage_ScrollTip_<event>): each prefab carries the tip's model.
            var tip = YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_MainPage_ScrollTip_Model").AssetObject;
            foreach (var name in new[] { "SM", "AN", "RC", "TE", "CA", "SA" }) YooAsset.AssetProvider.Register("ui_prefab_MainPage_ScrollTip_" + name, tip);
            // The recruits page's task list: its scroll's content makes a row for each task from the row template beside it
            // (the page scrolls to the first row to receive).
            var recruits = ((GameObject)ResolvePagePrefab("ui_prefab_PopPage_RecruitsAct", typeof(GameObject))).GetComponent<PopPage_RecruitsAct>();
            if (recruits.TaskRect.content.GetComponent<UGUIItemCollectionBinding>() == null)
            {
                var row = Child(recruits.TaskRect, "TaskItem");
                row.SetActive(false);
                var rows = recruits.TaskRect.content.gameObject.AddComponent<UGUIItemCollectionBinding>();
                rows.Path = "ItemList";
                rows.ItemTemplate = row;
            }
            // The share page's picture.
            var share = ((GameObject)YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_SharePage").AssetObject).GetComponent<SharePage>();
            if (share.RawImage == null) share.RawImage = Child(share, "RawImage").AddComponent<UnityEngine.UI.RawImage>();
            var tasks = ((GameObject)ResolvePagePrefab("ui_prefab_DailyTask_TaskCollection", typeof(GameObject))).GetComponent<DailyTask_TaskCollection>();
            if (tasks.commonTasks != null) return;
            tasks.commonTasks = new UGUITask_Common[3];
            for (int i = 0; i < 3; i++)
            {
                tasks.commonTasks[i] = Child(tasks.scroll ?? (Component)tasks, "Task" + (i + 1)).AddComponent<UGUITask_Common>();
                FillSerializedFields(tasks.commonTasks[i], 0);
            }
        }

        // A job's steps in order: each step runs once its condition holds (a page shown, an answer come back) and no tap
        // is pending; true once the last is done.
        static bool Steps(Component main, params Func<Component, bool>[] steps)
        {
            if (JobStep < steps.Length && PendingTaps.Count == 0 && steps[JobStep](main)) JobStep++;
            return JobStep >= steps.Length;
        }

        static string Money => $"gold {Value(Player, "Gold")}, diamond {Value(Player, "Diamond")}";
        // The player's profile (the game's UserProfile, internal to it).
        static object Player => GameAssembly.GetType("Dravinix.Singleton`1").MakeGenericType(GameAssembly.GetType("Dravinix.UserProfile")).GetProperty("Inst").GetValue(null);

        // Taps a main page button once the main page shows.
        static Func<Component, bool> FromMain(string handler, string what) => main =>
        {
            if (main == null) return false;
            Say($"the player taps {what} on MainPage ({handler}); {Money}");
            Tap(main, handler);
            return true;
        };

        // Closes a shown page through its close button.
        static Func<Component, bool> Close(string page) => _ =>
        {
            if (!(ShownPage("VelviVo." + page) is Component shown)) return false;
            Say($"the player taps close on {page}");
            Tap(shown, "OnTapClose");
            return true;
        };

        // Back on the main page once the page is gone.
        static Func<Component, bool> BackOnMain(string page) => main =>
        {
            if (main == null || ShownPage("VelviVo." + page) != null) return false;
            Say($"back on MainPage; {Money}");
            return true;
        };

        // Waits a number of frames (the player looks at the page, or waits for a tween).
        static int _waitUntil = -1;
        static Func<Component, bool> Wait(int frames) => _ =>
        {
            if (_waitUntil < 0) _waitUntil = EngineLoop.FrameCount + frames;
            if (EngineLoop.FrameCount < _waitUntil) return false;
            _waitUntil = -1;
            return true;
        };

        // ---------- daily tasks ----------
        // The daily task page: its tasks with their progress; the player receives the first done one (TaskLogic).
        static UGUITask_Common _claimedTask;
        static bool TaskJob(Component main) => Steps(main,
            FromMain("OnTapTask", "daily tasks"),
            _ =>
            {
                if (!(ShownPage("VelviVo.DailyTask_TaskCollection") is DailyTask_TaskCollection page)) return false;
                foreach (var task in page.commonTasks)
                    Say($"DailyTask_TaskCollection shows task {task.SlotKey} \"{task.TaskName}\": {(task.IsCountDown ? "next in " + task.TimingStr : $"\"{task.Desc}\" {task.Status}, reward {task.RewardAmount} {task.RewardIcon}, score {task.Score}")}, state {task.taskState}");
                _claimedTask = page.commonTasks.FirstOrDefault(t => t.taskState == CommonTaskState.WaitReceive);
                if (_claimedTask == null) { Say("no task is done yet"); JobStep = 3; return false; }
                Say($"the player taps receive on task {_claimedTask.SlotKey}");
                Tap(_claimedTask, "OnTapReceive");
                return true;
            },
            _ =>
            {
                if (ProfileMgr.CommonTaskProfile.GetCommonTaskRecordDetail(_claimedTask.SlotKey).GetCommonTaskState() != CommonTaskState.Timing) return false;
                Say($"task {_claimedTask.SlotKey} received: CanReceive {_claimedTask.CanReceive}, the task now {ProfileMgr.CommonTaskProfile.GetCommonTaskRecordDetail(_claimedTask.SlotKey).GetCommonTaskState()}; {Money}");
                return true;
            },
            Close("PopPage_DailyTask"),
            BackOnMain("PopPage_DailyTask"));

        // ---------- chests ----------
        // The chest page: the player taps the got chest, unlocks it, taps it again and opens it at once for diamonds
        // (BattleChestLogic); the chest shows its reward.
        static bool ChestJob(Component main) => Steps(main,
            FromMain("ClickChest", "chests"),
            _ => ChestPageTapsSlot(c => c.RealtimeState == BattleChestState.Got),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_UnlockChest") is Component unlock)) return false;
                Say($"PopPage_UnlockChest shows unlock time {Value(unlock, "LeftTime")}; the player taps unlock");
                Tap(unlock, "OnTapUnlock");
                return true;
            },
            _ => ChestPageTapsSlot(c => c.RealtimeState == BattleChestState.Timing),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_UnlockChest") is Component unlock)) return false;
                Say($"PopPage_UnlockChest shows {Value(unlock, "LeftTime")} left, open now for {Value(unlock, "AdvancePrice")} diamond(s); the player taps open");
                Tap(unlock, "OnTapOpen");
                return true;
            },
            _ =>
            {
                if (ShownPage("VelviVo.DialogPage") is Component dialog)
                {
                    Say("the player confirms paying on DialogPage");
                    Tap(dialog, "OnTapRightBtn");
                    return false;
                }
                if (!(ShownPage("VelviVo.PopPage_ChestOpen") is Component open) || RewardResponseHandler.GetTempChestContent().Count == 0) return false;
                Say($"PopPage_ChestOpen shows the chest; its content: {string.Join(", ", RewardResponseHandler.GetTempChestContent().Select(r => r.k2 + " " + r.amount))}; the player taps the chest");
                Tap(open, "OnTapChest");
                return true;
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_ChestInclude") is Component include)) return false;
                Say($"PopPage_ChestInclude shows the reward; {Money}; slot s1 now {ProfileMgr.BattleChestProfile.GetBattleChest("s1").RealtimeState}");
                return true;
            },
            Wait(60),
            _ =>
            {
                foreach (var name in new[] { "PopPage_ChestInclude", "PopPage_ChestBalance" })
                    if (ShownPage("VelviVo." + name) is Component page) { Say($"the player taps close on {name}"); Tap(page, "OnTapClose"); return false; }
                return true;
            },
            Close("PopPage_Chest"),
            BackOnMain("PopPage_Chest"));

        // On the chest page, the player taps the chest in the first slot that is in the state.
        static bool ChestPageTapsSlot(Func<BattleChest, bool> state)
        {
            if (!(ShownPage("VelviVo.PopPage_Chest") is PopPage_Chest page) || ShownPage("VelviVo.PopPage_UnlockChest") != null) return false;
            foreach (var slot in page.ChestList.Items)
                if (slot.chest != null && state(slot.chest))
                {
                    Say($"PopPage_Chest shows {page.ChestList.Count} slot(s); slot {slot.slotId} holds chest {slot.chest.chestId} ({slot.chest.RealtimeState}, {slot.LeftTime}); the player taps it");
                    Tap((object)slot, "Click");
                    return true;
                }
            return false;
        }

        // ---------- sign-in ----------
        // The sign-in reward: the main page's game center sign-in (OALogic:SelvabexSign signs the day), then the
        // activities page's daily sign-in, where the player receives today's reward (OALogic:ReceiveSignInRwd).
        static bool SignInJob(Component main) => Steps(main,
            FromMain("OnTapSelvabexRewards", "the sign-in reward"),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_SelvabexSignIn") is PopPage_SelvabexSignIn page) || ProfileMgr.SelvabexSignInRewardProfile._day == 0) return false;
                Say($"PopPage_SelvabexSignIn shows day {ProfileMgr.SelvabexSignInRewardProfile._day} signed; days: {string.Join(", ", page.ItemList.Items.Select(i => $"{i.DayNum} {i.RewardNum} {i.RewardName} state {i.ItemState}"))}");
                return true;
            },
            Close("PopPage_SelvabexSignIn"),
            BackOnMain("PopPage_SelvabexSignIn"),
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.SignReward),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_SignReward") is Component sign)) return false;
                Say($"PopPage_OA shows Activity_SignReward ({Value(sign, "Time")}); the player taps go");
                Tap(sign, "OnTapGo");
                return true;
            },
            SignInTapsSign,
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_SignIn") is PopPage_SignIn page) || !page.Signed) return false;
                Say($"PopPage_SignIn shows today's reward received: Signed {page.Signed}; {Money}");
                return true;
            },
            Close("PopPage_SignIn"),
            BackOnMain("PopPage_SignIn"));

        // The player taps sign on the daily sign-in page.
        static bool SignInTapsSign(Component _)
        {
            if (!(ShownPage("VelviVo.PopPage_SignIn") is PopPage_SignIn page)) return false;
            Say($"PopPage_SignIn shows {string.Join(", ", page.ItemList.Items.Select(i => $"day {i.Day}{(i.CanReceive ? " (today)" : "")}{(i.CheckMark ? " received" : "")}"))}; Signed {page.Signed}; the player taps sign");
            Tap(page, "OnTapSign");
            return true;
        }

        // A mistake the page checks for: the player taps sign again once today's reward is received; the page says so.
        static bool SignedJob(Component main) => Steps(main,
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.SignReward),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_SignReward") is Component sign)) return false;
                Say("PopPage_OA shows Activity_SignReward; the player taps go");
                Tap(sign, "OnTapGo");
                return true;
            },
            SignInTapsSign,
            Wait(30),
            Close("PopPage_SignIn"),
            BackOnMain("PopPage_SignIn"));

        // ---------- newbie tasks ----------
        // The main page's current newbie task: its page shows the task, its progress and reward; Go takes the player
        // where it is done (switching the missile counts it: NewbieTaskLogic:HandleNewbieTaskCount); then the main
        // page's Go receives it (NewbieTaskLogic:ReceiveTaskRwd) where the main page offers it.
        static bool NewbieJob(Component main) => Steps(main,
            FromMain("OnTapCurTask", "the current task"),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_NewbieTask") is PopPage_NewbieTask page)) return false;
                Say($"PopPage_NewbieTask shows \"{page.TaskContent}\", rewards: {string.Join(", ", page.ItemList.Items.Select(i => i.Rwd + " " + i.Amount))}; the player taps go");
                Tap(page, "OnTapGo");
                return true;
            },
            Wait(30),
            _ =>
            {
                foreach (var page in Object.FindObjectsOfType<AbstractPage>())
                    if (page.Shown && page.name != "MainPage") Say($"page {page.name} is shown after go");
                return true;
            },
            _ => ShownPage("VelviVo.PopPage_NewbieTask") == null || Close("PopPage_NewbieTask")(null),
            BackOnMain("PopPage_NewbieTask"),
            main =>
            {
                if (!(main is MainPage page)) return false;
                Say($"MainPage shows the task \"{page.CurTask}\": HasTask {page.HasTask}, CanReceive {page.CanReceive}");
                if (!page.CanReceive) { Say("the main page offers no receive (it offers the newbie tasks once the Shop1 tutorial is complete)"); JobStep++; return true; }
                _newbieTask = ProfileMgr.NewbieTaskProfile.GetCurTaskId();
                Say("the player taps go on MainPage");
                Tap(page, "OnTapGo");
                return true;
            },
            _ =>
            {
                if (ProfileMgr.NewbieTaskProfile.GetCurTaskId() == _newbieTask) return false;
                Say($"task {_newbieTask} received; the next task {ProfileMgr.NewbieTaskProfile.GetCurTaskId()}; {Money}");
                return true;
            });

        static int _newbieTask;
    
        // ---------- the activities page ----------
        // The activities page: each of its tabs (the newcomer activities, the daily activities, the bulletins) and, on an
        // activities tab, each activity it lists opens its page. Then one reward of each kind it shows: the daily window's
        // (OALogic:ReceiveDailyPeriodRwd), today's sign-in (OALogic:ReceiveSignInRwd, on the sign-in page its go opens) and
        // the daily share's: go takes the player to the plane's close-up, where the player takes a picture and shares it
        // (SharedPlaneSuccess), then back on the page the player receives it (OALogic:ReceiveDailyShareRwd).
        static int _oaTab, _oaAct;
        static bool OaJob(Component main) => Steps(main,
            FromMain("OnTapOA", "activities"),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_OA") is PopPage_OA oa)) return false;
                if (_oaTab == 3) { _oaTab = 0; return true; }
                var tab = ShownPage("VelviVo.OA_Activity") as OA_Activity;
                if (tab != null && _oaAct < tab.BtnList.Count)
                {
                    var act = tab.BtnList.GetItem(_oaAct++);
                    Say($"OA_Activity lists {tab.BtnList.Count} activit(ies); the player taps {act.actType} \"{act.Title}\"");
                    Tap((object)act, "ClickItem");
                    return false;
                }
                if (tab != null && _oaAct > 0 && ShownPage("VelviVo.Activity_" + tab.BtnList.GetItem(_oaAct - 1).actType) is Component shown)
                    Say($"PopPage_OA shows {shown.name}");
                _oaAct = 0;
                Say($"the player taps tab {_oaTab} on PopPage_OA");
                oa.ClickTabBtn(new object[] { _oaTab++ });
                return false;
            },
            Wait(15),
            _ =>
            {
                foreach (var page in Object.FindObjectsOfType<AbstractPage>())
                    if (page.Shown && page.name.StartsWith("OA_")) Say($"PopPage_OA shows {page.name}");
                Say("the player taps tab 1 on PopPage_OA");
                ((PopPage_OA)ShownPage("VelviVo.PopPage_OA")).ClickTabBtn(new object[] { 1 });
                return true;
            },
            OaTapsActivity(ActivityType.DailyPeriod),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_DailyPeriod") is Activity_DailyPeriod page)) return false;
                Say($"Activity_DailyPeriod shows {string.Join(", ", page.TargetList.Items.Select(w => $"{w.Tip} {string.Join(" ", w.RewardList.Items.Select(r => r.Amount + " " + r.Icon))} state {(DailyPeriodRwdState)w.State}"))}");
                _oaWindow = page.TargetList.Items.FirstOrDefault(w => w.State == (int)DailyPeriodRwdState.CanReceive);
                if (_oaWindow == null) { Say("no window's reward can be received now"); return true; }
                Say($"the player taps receive on the window {_oaWindow.Tip}");
                Tap((object)_oaWindow, "OnTapBtn");
                return true;
            },
            _ =>
            {
                if (_oaWindow != null && _oaWindow.State != (int)DailyPeriodRwdState.Received) return false;
                if (_oaWindow != null) Say($"Activity_DailyPeriod shows the window {_oaWindow.Tip} state {(DailyPeriodRwdState)_oaWindow.State}; {Money}");
                return true;
            },
            Wait(15),
            OaTapsActivity(ActivityType.SignReward),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_SignReward") is Component sign)) return false;
                Say($"Activity_SignReward shows {Value(sign, "Time")}; the player taps go");
                Tap(sign, "OnTapGo");
                return true;
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_SignIn") is PopPage_SignIn page)) return false;
                if (page.Signed) { Say("PopPage_SignIn shows today's reward received already"); return true; }
                return SignInTapsSign(null);
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_SignIn") is PopPage_SignIn page) || !page.Signed) return false;
                Say($"PopPage_SignIn shows today's reward received: Signed {page.Signed}; {Money}");
                return true;
            },
            Close("PopPage_SignIn"),
            BackOnMain("PopPage_SignIn"),
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.DailyShare),
            OaShareTapsGo("shares today 0"),
            _ =>
            {
                if (!(ShownPage("VelviVo.CloseUpPage") is Component closeUp)) return false;
                Say($"CloseUpPage shows the plane {Value(closeUp, "CurrentPlaneName")} of {Value(closeUp, "UserAlias")}; the player taps capture");
                Tap(closeUp, "ClickCapture");
                return true;
            },
            _ =>
            {
                if (!(ShownPage("SharePage") is Component share)) return false;
                Say($"SharePage shows the picture; the player taps share");
                Tap(share, "ClickShare");
                return true;
            },
            _ =>
            {
                if (ProfileMgr.DailyShareRwdProfile.GetTodaySharedCount() == 0) return false;
                Say($"the share is counted: {ProfileMgr.DailyShareRwdProfile.GetTodaySharedCount()} today, the reward {TaskState((int)ProfileMgr.DailyShareRwdProfile.GetActivePeriodTaskState())}; the player taps close on SharePage");
                Tap(ShownPage("SharePage"), "OnTapClose");
                return true;
            },
            _ =>
            {
                if (ShownPage("SharePage") != null || !(ShownPage("VelviVo.CloseUpPage") is Component closeUp)) return false;
                Say("the player taps back on CloseUpPage");
                Tap(closeUp, "ClickBack");
                return true;
            },
            BackOnMain("CloseUpPage"),
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.DailyShare),
            OaShareTapsGo("the share done"),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_DailyShare") is Activity_DailyShare page) || page.State != (int)RewardTaskState.Received) return false;
                Say($"Activity_DailyShare shows {page.ProgressStr}, state {TaskState(page.State)}; {Money}");
                return true;
            },
            Close("PopPage_OA"),
            BackOnMain("PopPage_OA"));

        static DailyPeriodModel _oaWindow;

        // A reward task's state (RewardTaskState) as the page shows it.
        static string TaskState(int state) => state switch { 0 => "not done", 1 => "can receive", 2 => "received", 3 => "expired", _ => state.ToString() };

        // On the activities page's activities tab, the player taps the activity.
        static Func<Component, bool> OaTapsActivity(ActivityType type) => _ =>
        {
            if (ShownPage("VelviVo.Activity_" + type) != null) return true;
            if (!(ShownPage("VelviVo.OA_Activity") is OA_Activity tab)) return false;
            var act = tab.BtnList.Items.FirstOrDefault(a => a.actType == type);
            if (act == null) return false;
            Say($"OA_Activity lists {string.Join(", ", tab.BtnList.Items.Select(a => a.actType + (a.MarkCnt == "" ? "" : $" ({a.MarkCnt})")))}; the player taps {type}");
            Tap((object)act, "ClickItem");
            return false;
        };

        // The daily share page: its progress and state; the player taps go.
        static Func<Component, bool> OaShareTapsGo(string when) => _ =>
        {
            if (!(ShownPage("VelviVo.Activity_DailyShare") is Activity_DailyShare page)) return false;
            Say($"Activity_DailyShare ({when}) shows {page.ProgressStr}, reward {string.Join(" ", page.RewardList.Items.Select(r => r.Amount + " " + r.Icon))}, state {TaskState(page.State)}; the player taps go");
            Tap(page, "OnTapGo");
            return true;
        };

        // ---------- the season manual ----------
        // The season manual from the activities page: its activity shows the season and its planes; go opens the manual
        // (SznManLogic:TryRefreshSeason starts the open season for the player), which shows each level's rewards; the
        // player receives the first open level's common reward (SznManLogic:ReceiveSznManLevReward).
        static SeasonManualRewardContext _sznLevel;
        static bool SznManJob(Component main) => Steps(main,
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.SeasonManual),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_SeasonManual") is Activity_SeasonManual act)) return false;
                Say($"Activity_SeasonManual shows season {act.SeasonId} ({act.Time}), its planes {act.LeftName} and {act.RightName}; the player taps go");
                Tap(act, "OnTapGo");
                return true;
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.SeasonManualPage") is SeasonManualPage page) || ProfileMgr.SeasonManualProfile.GetSeasonId() == 0 || page.RewardList.Count == 0) return false;
                Say($"SeasonManualPage shows season {ProfileMgr.SeasonManualProfile.GetSeasonId()}, score {page.Score}, level {page.CurLevel}; levels: {string.Join(", ", page.RewardList.Items.Select(l => $"{l.Level} common {l.CommonAmt} {l.CommonIcon} state {l.CommonState}, rare {l.RareAmt} {l.RareIcon} state {l.RareState}{(l.IsOpen ? "" : " (locked)")}"))}");
                _sznLevel = page.RewardList.Items.FirstOrDefault(l => l.CommonState == 1);
                if (_sznLevel == null) { Say("no level's reward can be received"); return true; }
                Say($"the player taps level {_sznLevel.Level}'s common reward");
                Tap(_sznLevel, "OnTapCommon");
                return true;
            },
            Wait(30),
            _ =>
            {
                if (_sznLevel != null) Say($"SeasonManualPage shows level {_sznLevel.Level}'s common reward state {_sznLevel.CommonState}; {Money}");
                return Close("SeasonManualPage")(null);
            },
            Close("PopPage_OA"),
            BackOnMain("PopPage_OA"));

        // ---------- the events the activities page lists ----------
        // An event with login rewards (Christmas, the spring festival, the themed event), from the activities page: its
        // activity shows the event's dates; go opens the event's page on its login tab, which shows each day's reward; the
        // player receives the first day reached (<Event>Logic:ReceiveLoginReward) and the tab shows it received.
        static ActivityRewardModel _eventDay;
        static Job EventLoginJob(ActivityType type, string eventPage, string loginPage) => main => Steps(main,
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(type),
            EventTapsGo(type),
            _ =>
            {
                if (ShownPage("VelviVo." + eventPage) == null || !(ShownPage("VelviVo." + loginPage) is Component login) || Items(login, "RewardList").Count == 0) return false;
                var days = Items(login, "RewardList").Cast<ActivityRewardModel>().ToList();
                Say($"{eventPage} shows {loginPage}: {string.Join(", ", days.Select(d => $"{Value(d, "Title")} {d.Amount} {d.Icon} state {TaskState(d.State)}"))}");
                _eventDay = days.FirstOrDefault(d => d.State == (int)RewardTaskState.CanReceive);
                if (_eventDay == null) { Say("no day's reward can be received"); return true; }
                Say($"the player taps {Value(_eventDay, "Title")}'s reward");
                Tap(_eventDay, "Click");
                return true;
            },
            _ =>
            {
                if (_eventDay != null && _eventDay.State != (int)RewardTaskState.Received) return false;
                if (_eventDay != null) Say($"{loginPage} shows {Value(_eventDay, "Title")}'s reward {TaskState(_eventDay.State)}; {Money}");
                return true;
            },
            Close(eventPage),
            Close("PopPage_OA"),
            BackOnMain("PopPage_OA"));

        // The event's activity on the activities page: its dates; the player taps go.
        static Func<Component, bool> EventTapsGo(ActivityType type) => _ =>
        {
            if (!(ShownPage("VelviVo.Activity_" + type) is Component act)) return false;
            Say($"Activity_{type} shows {Value(act, "Time")}; the player taps go");
            Tap(act, "OnTapGo");
            return true;
        };

        // The anniversary from the activities page: go opens its page on the manual, which shows the manual's level and its
        // tiers' rewards; the player receives the first tier reached (AnniversaryEventLogic:ReceiveManualReward).
        static AnniversaryManualRewardItem _annivTier;
        static bool AnnivJob(Component main) => Steps(main,
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.Anniversary8),
            EventTapsGo(ActivityType.Anniversary8),
            _ =>
            {
                if (!(ShownPage("VelviVo.Anniversary_Manual") is Anniversary_Manual manual) || manual.RewardList.Count == 0) return false;
                Say($"AnniversaryPage shows Anniversary_Manual: level {manual.Level}, {manual.Status}; tiers {string.Join(", ", manual.RewardList.Items.Take(5).Select(t => $"{t.Level} {t.RwdAmount} {t.IconRwd} state {t.State}"))}, …");
                _annivTier = manual.RewardList.Items.FirstOrDefault(t => t.State == 1);
                if (_annivTier == null) { Say("no tier's reward can be received"); return true; }
                Say($"the player taps tier {_annivTier.Level}'s reward");
                Tap(_annivTier, "OnClickRwd");
                return true;
            },
            _ =>
            {
                if (_annivTier != null && _annivTier.State != 3) return false;
                if (_annivTier != null) Say($"Anniversary_Manual shows tier {_annivTier.Level} state {_annivTier.State} (received); {Money}");
                return true;
            },
            Close("AnniversaryPage"),
            Close("PopPage_OA"),
            BackOnMain("PopPage_OA"));

        // The rank competition from the activities page: go opens the competition on the open class; its gift opens the
        // class's packs, where the player takes the free one (RankCompetitionLogic:PurchaseFreeGift).
        static IAPGiftsItemContext _rankGift;
        static bool RankCompetitionJob(Component main) => Steps(main,
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.RankCompetition),
            EventTapsGo(ActivityType.RankCompetition),
            _ => ShownPage("VelviVo.PopPage_RankCompetition") != null,
            Wait(15),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_RankCompetition") is PopPage_RankCompetition page)) return false;
                Say($"PopPage_RankCompetition shows the class {Value(page, "ActiveIndex")} ({Value(page, "ActivityTime")}), my rank \"{Value(page, "Rank")}\", fame {Value(page, "Fame")}, the gift {(page.CanBuyGift ? "open" : "closed")}; the player taps the gift");
                Tap(page, "OnTapSumChest");
                return true;
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.IAPGiftsPage") is IAPGiftsPage gifts) || gifts.GoodsList.Count == 0) return false;
                Say($"IAPGiftsPage shows {string.Join(", ", gifts.GoodsList.Items.Select(g => $"{g.Price}{(g.CanBuy ? "" : " (" + g.SoldStr + ")")}"))}");
                _rankGift = gifts.GoodsList.Items.FirstOrDefault(g => g.CanBuy);
                if (_rankGift == null) { Say("no gift can be taken"); return true; }
                Say($"the player taps the {_rankGift.Price} gift");
                Tap(_rankGift, "Click");
                return true;
            },
            _ =>
            {
                if (_rankGift != null && _rankGift.CanBuy) return false;
                if (_rankGift != null) Say($"IAPGiftsPage shows the gift {_rankGift.SoldStr}; {Money}");
                return true;
            },
            Close("IAPGiftsPage"),
            Close("PopPage_RankCompetition"),
            Close("PopPage_OA"),
            BackOnMain("PopPage_OA"));

        // ---------- the return activity ----------
        // The return activity's page: its tabs; on the login tab the days and their rewards (a new player has not come
        // back, so no day is reached: the player's tap on day 1 shows its reward); then each tab in turn, and what the task
        // tab (the day's tasks, their progress and state) and the offer tab (the return gifts, their price and buys left)
        // show.
        static int _returnTab = -1, _returnTapFrame;
        static bool ReturnJob(Component main) => Steps(main,
            FromMain("OnTapReturnTask", "the return activity"),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_ReturnActivity") is PopPage_ReturnActivity page) || !(ShownPage("VelviVo.ReturnActivity_Login") is ReturnActivity_Login login)) return false;
                Say($"PopPage_ReturnActivity shows tabs {string.Join(", ", page.BtnList.Items.Select(b => b.rtType + " \"" + b.Title + "\""))}");
                Say($"ReturnActivity_Login shows {string.Join(", ", login.ItemList.Items.Select(i => $"day {i.DayNum} {i.RewardNum} {i.RewardName} state {i.ItemState}"))}; the player taps day 1");
                Tap((object)login.ItemList.GetItem(0), "Click");
                return true;
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_ReturnActivity") is PopPage_ReturnActivity page) || EngineLoop.FrameCount < _returnTapFrame + 5) return false;
                if (_returnTab >= 0)
                {
                    foreach (var shown in Object.FindObjectsOfType<AbstractPage>().Where(p => p.Shown && p.name.StartsWith("ReturnActivity_")))
                        Say($"PopPage_ReturnActivity shows {shown.name}{shown switch
                        {
                            ReturnActivity_Task task => ": " + string.Join(", ", task.ItemList.Items.Select(t => $"\"{t.Tip}\" {t.ProgressStr} state {TaskState(t.State)}")),
                            ReturnActivity_Offer offer => ": " + string.Join(", ", offer.ItemList.Items.Select(o => $"\"{o.Name}\" {o.Price}, {o.BuyCnt} of {o.LimitCnt} left")),
                            _ => "",
                        }}");
                }
                if (++_returnTab >= page.BtnList.Count) { _returnTab = -1; return true; }
                var tab = page.BtnList.GetItem(_returnTab);
                Say($"the player taps the {tab.rtType} tab");
                Tap((object)tab, "ClickItem");
                _returnTapFrame = EngineLoop.FrameCount;
                return false;
            },
            Close("PopPage_ReturnActivity"),
            BackOnMain("PopPage_ReturnActivity"));

        // ---------- recruits ----------
        // The recruits' rivalry page: the period, the player's rank (OALogic:GetMyRank) and the rank rewards; its task tab
        // shows the period's tasks and their progress; the player taps a task not yet done, and the page says so. Then the
        // invite page the activities page lists (the ace academy): its invite code, its task tabs, and its players tab,
        // which asks who the player invited (InviteLogic:RefreshPlayers).
        static bool RecruitsJob(Component main) => Steps(main,
            FromMain("OnTapRecruitsAct", "recruits"),
            Wait(30),
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_RecruitsAct") is PopPage_RecruitsAct page)) return false;
                Say($"PopPage_RecruitsAct shows my rank \"{Value(page, "MyRank")}\", time \"{Value(page, "LeftTime")}\"; rank rewards: {string.Join(", ", page.RankInfoList.Items.Select(r => $"{r.RankStr} {string.Join(" ", r.RwdList.Items.Select(w => Value(w, "Amount") + " " + Value(w, "Icon")))}"))}; the player taps the task tab");
                page.OnTapTopBtn(new object[] { 1 });
                return true;
            },
            _ =>
            {
                if (!(ShownPage("VelviVo.PopPage_RecruitsAct") is PopPage_RecruitsAct page) || page.ItemList.Count == 0) return false;
                Say($"PopPage_RecruitsAct shows tasks: {string.Join(", ", page.ItemList.Items.Select(i => $"\"{i.Des}\" {i.ProgressStr} {i.BtnText}"))}");
                var item = page.ItemList.GetItem(0);
                Say($"the player taps the task \"{item.Des}\" ({item.BtnText})");
                Tap((object)item, "ClickItem");
                return true;
            },
            Wait(30),
            Close("PopPage_RecruitsAct"),
            BackOnMain("PopPage_RecruitsAct"),
            FromMain("OnTapOA", "activities"),
            OaTapsActivity(ActivityType.PilotLeague),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_PilotLeague") is Activity_PilotLeague page) || page.TabList.Count == 0) return false;
                Say($"Activity_PilotLeague shows my invite code {ProfileMgr.InviteProfile.GetInviteCode()}, {Value(page, "InviteInfo")}, can bind {page.CanBind}; invite tasks: {string.Join(", ", page.TaskList.Items.Select(t => $"\"{t.Des}\" {t.ProgressStr} {t.BtnText}"))}; the player taps the players tab");
                Tap((object)page.TabList.GetItem(2), "ClickItem");
                return true;
            },
            Wait(30),
            _ =>
            {
                if (!(ShownPage("VelviVo.Activity_PilotLeague") is Activity_PilotLeague page)) return false;
                Say($"Activity_PilotLeague shows {page.PlayerList.Count} invited player(s){string.Concat(page.PlayerList.Items.Select(p => $", {p.UserAlias} level {p.Level}"))}");
                return true;
            },
            Close("PopPage_OA"),
            BackOnMain("PopPage_OA"));
    }
}
