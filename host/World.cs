// The leaderboards, profile, pilot academy and world war: the jobs the host plays by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelviVo;
using Dravinix;
using Dravinix.WPMFPP;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static Job WorldJobs(string name) => name switch
        {
            "rank" => RankJob,
            "profile" => ProfileJob,
            "academy" => AcademyJob,
            "world" => WorldJob,
            "territory" => TerritoryJob,
            _ => null,
        };

        // What the garage scene holds for these jobs: the cameras OutsideCameraManager switches between (the hangar's, the
        // world map's and the UI's) and the world map Level2 puts in the scene (map_prefab_WorldMap / WorldMapOld, a
        // MapMgr with its interaction, the territories' regions and mount points of the territory table, their badge
        // prefab and the outline manager); the map page's marquee text and the list
        // rows the pilot academy's page scrolls to.
        static readonly (int Id, Vector2 At, int[] Links)[] WorldRegions =
        {
            (1101, new Vector2(-20, 10), new[] { 1102 }), (1102, new Vector2(-10, 12), new[] { 1101 }), (2101, new Vector2(10, 0), new int[0]), (3101, new Vector2(20, -10), new int[0]),
        };
        static void BuildWorld(Scene scene)
        {
            var cameras = new GameObject("OutsideCameraManager");
            cameras.SetActive(false);
            var manager = cameras.AddComponent<OutsideCameraManager>();
            manager.MainCamera = Camera.main;
            manager.MapCamera = new GameObject("MapCamera").AddComponent<Camera>();
            manager.MapCamera.enabled = false;
            manager.UICamera = new GameObject("UICamera").AddComponent<Camera>();
            cameras.SetActive(true);
            if (PagePrefabs.ContainsKey("map_prefab_WorldMap")) return;
            var holder = new GameObject("WorldMap (prefab)");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            var map = Child(holder.transform, "WorldMap");
            map.AddComponent<MeshRenderer>();
            map.AddComponent<MapMgrInteraction>().limitBorder = new RectOffset();
            var countries = Child(map.transform, "Countries").transform;
            var cities = ScriptableObject.CreateInstance<MountPointDataAssets>();
            var attacks = ScriptableObject.CreateInstance<MountPointDataAssets>();
            foreach (var (id, at, links) in WorldRegions)
            {
                Child(countries, "Territory_" + id).AddComponent<CountryObj>();
                cities.mpDatas.Add(new MPData { regionId = id, mpTyp = MountPointType.City, unity2DLocation = at });
                attacks.mpDatas.Add(new MPData { regionId = id, mpTyp = MountPointType.Airborne, unity2DLocation = at + Vector2.up });
                foreach (var link in links)
                    attacks.mpDatas.Add(new MPData { regionId = id, mpTyp = MountPointType.AttackSign, neighborRegion = link, unity2DLocation = at + Vector2.right });
            }
            attacks.warAreaMp = new[] { new Vector2(-15, 15), new Vector2(10, 5), new Vector2(20, -5) };
            Child(map.transform, "Outline").AddComponent<OutlineMgr>();
            var mapMgr = map.AddComponent<MapMgr>();
            mapMgr.countryMountPoint = cities;
            mapMgr.atkMountPoint = attacks;
            mapMgr.capitalSprite = new Sprite[5];
            mapMgr.airBornSprite = new Sprite[2];
            mapMgr.atkArrowSprite = new Sprite[2];
            // The territory badge: its tile, flags, guide arrow and name (a text mesh, drawn by its renderer), and the loaders
            // of its battle effects (art the asset package does not hand out: they load nothing).
            var badge = (MapMountPointUI)Prefab("MPUIItem", "Dravinix.MapMountPointUI");
            FillSerializedFields(badge, 0);
            badge.ctryName.gameObject.AddComponent<MeshRenderer>();
            foreach (var loader in new[] { "fightingLoader", "atkWinLoader", "atkLoseLoader", "defLoseLoader", "defWinLoader" })
                SetField(badge, loader, Child(badge, loader).AddComponent<UIParticleLoader>());
            mapMgr.MPUIItem = badge.gameObject;
            YooAsset.AssetProvider.Register("map_prefab_WorldMap", map);
            YooAsset.AssetProvider.Register("map_prefab_WorldMapOld", map);
            PagePrefabs["map_prefab_WorldMap"] = map;
            // The map page's marquee of the team's battles shows its text in an image text.
            var mapPage = (GameObject)ResolvePagePrefab("ui_prefab_TerritoryMapPage", typeof(GameObject));
            FillSerializedFields(mapPage.GetComponent<TerritoryMapPage>().marqueeTools, 1);
            // The pilot academy's task list: one row a task, under its scroll view's content, bound through the page's view
            // (the RootModelView its object carries, as the page's _view names it).
            var academy = (GameObject)ResolvePagePrefab("ui_prefab_PopPage_PilotAcademy", typeof(GameObject));
            var row = Child(academy.transform, "PilotAcademyItem");
            row.SetActive(false);
            var rows = academy.GetComponent<PopPage_PilotAcademy>().scrollRect.content.gameObject.AddComponent<UGUIItemCollectionBinding>();
            rows.Path = "ItemList";
            rows.ItemTemplate = row;
        }

        // A job as its steps in order: each is tried every frame (once the taps queued before it are played) until it
        // returns true, then the next; the job is done after the last.
        static int _worldStepFrame;
        static Job _worldStepsOf;
        static bool WorldSteps(Component main, params Func<Component, bool>[] steps)
        {
            if (_worldStepsOf != _job) { _worldStepsOf = _job; _worldStepFrame = EngineLoop.FrameCount; }
            if (PendingTaps.Count > 0 || JobStep >= steps.Length) return JobStep >= steps.Length;
            if (!steps[JobStep](main)) return false;
            JobStep++;
            _worldStepFrame = EngineLoop.FrameCount;
            return JobStep >= steps.Length;
        }
        static bool Waited(int frames) => EngineLoop.FrameCount - _worldStepFrame >= frames;
        static void Tell(string text) => Console.WriteLine($"host: {text} (frame {EngineLoop.FrameCount})");
        static T Shown<T>() where T : AbstractPage => ShownPage(typeof(T).FullName) as T;

        // A handler that takes its button's argument (a tab's index): the host calls it with that argument and says so.
        static void TapWithArgument(object target, string handler, params object[] args)
        {
            Tell($"the player taps {handler}({string.Join(", ", args)}) on {(target as Component)?.name ?? target.GetType().Name}; the host calls the handler with the button's argument");
            try
            {
                var method = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var ps = method.GetParameters();
                method.Invoke(target, ps.Length == 1 && ps[0].ParameterType == typeof(object[]) ? new object[] { args } : args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // The leaderboards: the main page's rank button opens my rank (the league ladder of the rank table, the player's
        // tier focused), then the top players and top teams tabs, each filled from LeaderboardLogic, then closes.
        static bool RankJob(Component main) => WorldSteps(main,
            m => { Tell("the player taps the leaderboards on MainPage"); Tap(m, "OnTapRank"); return true; },
            m => Shown<Leaderboard_MyRank>() is Leaderboard_MyRank page && Waited(30) && Do(() =>
            {
                var items = page.StandardModel.MyRankItemList;
                var mine = Enumerable.Range(0, items.Count).Select(items.GetItem).FirstOrDefault(i => i.Myself);
                Tell($"Leaderboard_MyRank shows {items.Count} league tiers ({string.Join(", ", Enumerable.Range(0, items.Count).Select(i => $"{items.GetItem(i).Rank}: {items.GetItem(i).MedalValue} medals"))}), "
                    + $"the player's medals {page.StandardModel.CurMedal}, its tier {(mine == null ? "none this season" : mine.Rank.ToString())}");
                TapWithArgument(Shown<PopPage_LeaderboardPage>(), "OnTapBtn", 1);
            }),
            m => Shown<Leaderboard_TopPlayers>() is Leaderboard_TopPlayers page && page.StandardModel.IsFullFilled && Waited(15) && Do(() =>
            {
                var items = page.StandardModel.LeaderboardItemList;
                Tell($"Leaderboard_TopPlayers shows {items.Count} player(s): {string.Join("; ", Enumerable.Range(0, items.Count).Select(items.GetItem).Where(i => i.Active).Select(i => $"{i.Rank}. {i.UserAlias} medals {i.VSPoint} level {i.Level}"))}; "
                    + $"last season empty {page.StandardModel.IsLastSeasonEmpty}, season ends in {page.StandardModel.SeasonLeftTime}");
                TapWithArgument(Shown<PopPage_LeaderboardPage>(), "OnTapBtn", 2);
            }),
            m => Shown<Leaderboard_TopTeams>() is Leaderboard_TopTeams page && page.NoItemTip != null && Do(() =>
            {
                var items = page.TeamLeaderboardItemList;
                Tell($"Leaderboard_TopTeams ({(page.BtnIndex == 0 ? "elite" : "newcomer")} board) shows {Enumerable.Range(0, items.Count).Count(i => items.GetItem(i).Active)} team(s)"
                    + $"{string.Concat(Enumerable.Range(0, items.Count).Select(items.GetItem).Where(i => i.Active).Select(i => $"; {i.Rank}. {i.TeamName} points {i.TeamPoint}"))}, NoData {page.NoData} (\"{page.NoItemTip}\")");
                Tell("the player closes PopPage_LeaderboardPage");
                Tap(Shown<PopPage_LeaderboardPage>(), "OnTapClose");
            }),
            m => m != null && Do(() => Tell("back on MainPage")));

        static bool Do(Action report) { report(); return true; }

        // A value of the player's profile (the game's UserProfile singleton, internal to the game).
        static object PlayerValue(string property)
        {
            var type = GameAssembly.GetType("Dravinix.UserProfile");
            var inst = type.BaseType.GetProperty("Inst", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null);
            return type.GetProperty(property).GetValue(inst);
        }

        // The profile: the main page's profile page shows the player's alias and avatar; the player picks another of its
        // own avatars (ProfileLogic:ChangeAvatar) and closes it; then changes the alias to what it typed (`alias=…`) in the
        // settings' change-name page: an empty alias is refused by the page, a banned word by the word filter, another
        // goes to ProfileLogic:ChangeAlias (confirmed in a dialog once the free first change is used); last the profile
        // page shows the alias the server answered.
        static string _typedAlias;
        static bool ProfileJob(Component main) => WorldSteps(main,
            m => { _typedAlias = TypedOr("alias", "Ace"); Tell("the player taps its profile on MainPage"); Tap(m, "ShowProfilePage"); return true; },
            m => Shown<Profile_Person>() is Profile_Person person && Waited(15) && Do(() =>
            {
                Tell($"Profile_Person shows UserAlias \"{person.UserAlias}\" avatar {person.UserAvatar} level {person.Level} rank \"{person.RankName}\"; the player taps its avatar");
                Tap(person, "ChangeAvatar");
            }),
            m => Shown<Person_Avatar>() is Person_Avatar page && page.FreeList.Count > 0 && Waited(15) && Do(() =>
            {
                var list = Enumerable.Range(0, page.FreeList.Count).Select(page.FreeList.GetItem).ToList();
                Tell($"Person_Avatar lists {list.Count} free avatar(s): {string.Join(", ", list.Select(a => $"{a.avatarId} own {a.Own} selected {a.Selected}"))}");
                var pick = list.FirstOrDefault(a => a.Own && !a.Selected);
                if (pick == null) { Tell("the player owns no other avatar"); return; }
                Tell($"the player taps avatar {pick.avatarId}");
                pick.Click();
            }),
            m => Shown<Person_Avatar>() is Person_Avatar page && Waited(30) && Do(() =>
            {
                var list = Enumerable.Range(0, page.FreeList.Count).Select(page.FreeList.GetItem).ToList();
                Tell($"Person_Avatar now shows selected {string.Join(", ", list.Where(a => a.Selected).Select(a => a.avatarId))}; the player's avatar is {PlayerValue("UserAvatar")}; the player closes PopPage_Profile");
                Tap(Shown<PopPage_Profile>(), "OnTapClose");
            }),
            m => m != null && Do(() => { Tell("the player taps settings on MainPage to change its alias"); Tap(m, "OnTapSetting"); }),
            m => Shown<Setting_Settings>() is Setting_Settings settings && Do(() => { Tell("the player taps change name on Setting_Settings"); Tap(settings, "ClickChangeName"); }),
            m => Shown<Setting_ChangeNamePage>() is Setting_ChangeNamePage page && Waited(10) && Do(() =>
            {
                Tell($"Setting_ChangeNamePage shows \"{page.StandardModel.Title}\": \"{page.StandardModel.Message}\"; the player types \"{_typedAlias}\" and taps OK");
                if (page.input != null) TypeText(page.input, _typedAlias);
                // The field's binding hands its text to the page's model.
                page.StandardModel.UserAlias = page.input != null ? page.input.text : _typedAlias;
                Tap(page.StandardModel, "OnTapRightBtn");
            }),
            m => Waited(30) && Do(() =>
            {
                if (ShownPage("VelviVo.DialogPage") is Component dialog)
                {
                    Tell($"{dialog.name} asks to confirm the new alias; the player taps OK");
                    Tap(dialog, "OnTapRightBtn");
                }
                else if (Shown<Setting_ChangeNamePage>() is Setting_ChangeNamePage page)
                {
                    Tell($"Setting_ChangeNamePage stays open with \"{page.StandardModel.UserAlias}\": the alias is refused; the player taps cancel");
                    Tap(page.StandardModel, "OnTapLeftBtn");
                }
            }),
            m => Shown<Setting_ChangeNamePage>() == null && ShownPage("VelviVo.DialogPage") == null && Waited(30) && Do(() =>
            {
                Tell($"the player's alias is now \"{PlayerValue("UserAlias")}\"; the player closes the settings");
                Tap(ShownPage("VelviVo.PopPage_SettingPage"), "OnTapClose");
            }),
            m => m != null && Do(() => { Tell("the player opens its profile again"); Tap(m, "ShowProfilePage"); }),
            m => Shown<Profile_Person>() is Profile_Person person && Waited(15) && Do(() =>
            {
                Tell($"Profile_Person shows UserAlias \"{person.UserAlias}\" avatar {person.UserAvatar}; the player closes PopPage_Profile");
                Tap(Shown<PopPage_Profile>(), "OnTapClose");
            }),
            m => m != null && Do(() => ReportMainPage(m)));

        // The pilot academy: the main page's academy button opens the first day's tasks; the player receives the one it
        // has done (PilotAcademyLogic:ReceiveCheckpoint), then the sum box its medal reached (ReceiveSumTask), and closes.
        static bool AcademyJob(Component main) => WorldSteps(main,
            m => { Tell("the player taps the pilot academy on MainPage"); Tap(m, "OnTapPilot"); return true; },
            m => Shown<PopPage_PilotAcademy>() is PopPage_PilotAcademy page && Waited(30) && Do(() =>
            {
                ReportAcademy(page);
                var item = Enumerable.Range(0, page.ItemList.Count).Select(page.ItemList.GetItem).FirstOrDefault(i => i.state == RewardTaskState.CanReceive);
                if (item == null) { Tell("no task is ready to receive"); return; }
                Tell($"the player taps receive on task {item.combineId}");
                item.Click();
            }),
            m => Shown<PopPage_PilotAcademy>() is PopPage_PilotAcademy page && Waited(45) && Do(() =>
            {
                ReportAcademy(page);
                var box = Enumerable.Range(0, page.SumBoxList.Count).Select(page.SumBoxList.GetItem).FirstOrDefault(b => b.state == RewardTaskState.CanReceive);
                if (box == null) { Tell("no sum box is reached"); return; }
                Tell($"the player taps sum box {box.boxId} (\"{box.BoxName}\", {box.PointNum} medals)");
                box.Click();
            }),
            m => Shown<PopPage_PilotAcademy>() is PopPage_PilotAcademy page && Waited(45) && Do(() =>
            {
                ReportAcademy(page);
                Tell("the player closes PopPage_PilotAcademy");
                Tap(page, "OnTapClose");
            }),
            m => m != null && Do(() => ReportMainPage(m)));

        static string StateOf(RewardTaskState state) => state == RewardTaskState.CanReceive ? "ready to receive" : state == RewardTaskState.Received ? "received" : "not done";

        static void ReportAcademy(PopPage_PilotAcademy page)
        {
            var tasks = Enumerable.Range(0, page.ItemList.Count).Select(page.ItemList.GetItem);
            var boxes = Enumerable.Range(0, page.SumBoxList.Count).Select(page.SumBoxList.GetItem);
            Tell($"PopPage_PilotAcademy shows tab {(PilotAcademyType)page.BtnIdx}, left {page.LeftTime}, medals {page.SumTaskNum}: tasks {string.Join("; ", tasks.Select(i => $"{i.combineId} \"{i.Des}\" {i.ProgressStr} {StateOf(i.state)}"))}; "
                + $"sum boxes {string.Join("; ", boxes.Select(b => $"{b.boxId} at {b.PointNum} medal(s) {StateOf(b.state)}"))}; gold {PlayerValue("Gold")} diamond {PlayerValue("Diamond")}");
        }

        // The world war: the main page's world button enters the world map (MapMgr shows the territories of the territory
        // table, their rows from the realtime stand-in); the player taps a territory and its info shows; declaring war
        // without a team is refused by the page (the player then makes a team, as the social page's create button does,
        // named as typed: `team=…`); with its team it declares war again: the fee page takes the least fee, the diamonds
        // make up what the team's war money lacks, TerritoryLogic:BidTerritory answers and the territory shows the team as
        // its challenger; last the war log page lists the declaration the server logged (kept in SQLite by part 020), and
        // the player leaves the map.
        const int WarTerritory = 1101;
        static bool WorldJob(Component main) => WorldSteps(main, DeclareWarSteps.Concat(WarLogSteps).ToArray());

        // The territory battle: as the world job, the player's team declares war on the territory (unless it has this week);
        // the server sets the battle a minute on and opens its group; the player joins the war (TerritoryPage lists the
        // team's battles, against the territory's guard) and taps join on the battle: the game refuses a member of under
        // ten hours (its own rule for a new player's team: the team's maker joined it as it made it); the player opens its
        // side to spectators and spectates instead; at the battle's time the stand-in ends it without a fight (the
        // attackers sent no one: the guard keeps the territory; the spectator is told there is no one to watch), the
        // battle's row shows its result, and the war log page lists it before the player leaves the map.
        static bool TerritoryJob(Component main) => WorldSteps(main, DeclareWarSteps.Concat(TerritoryBattleSteps).Concat(WarLogSteps).ToArray());

        static bool _declared;
        static readonly Func<Component, bool>[] DeclareWarSteps =
        {
            m => { Tell("the player taps the world war on MainPage"); Tap(m, "OpenWorldPage"); return true; },
            m => Shown<TerritoryMapPage>() is TerritoryMapPage page && Waited(45) && Do(() =>
            {
                ReportWorldMap(page);
                TapTerritory(WarTerritory);
            }),
            m => Shown<TerritoryMapPage>() is TerritoryMapPage page && Waited(15) && Do(() =>
            {
                ReportTerritoryInfo(page.infoPage);
                var record = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(WarTerritory);
                _declared = (bool)PlayerValue("InTeam") && record.GetCurrentBidder(ProfileMgr.TerritoryProfile.GetThisWeekBidSeq()) == ProfileMgr.TeamProfile.TeamId;
                if (_declared) { Tell($"the player's team has declared war on territory {WarTerritory} this week"); return; }
                Tell("the player taps declare war on the territory's info");
                Tap(page.infoPage, "OnTapBid");
            }),
            m => Waited(45) && Do(() =>
            {
                if ((bool)PlayerValue("InTeam")) return;
                Tell("without a team the player makes one, as the social page's create button does: PopPage_Team's Team_Create");
                PageMgr.ShowPopTabPage("PopPage_Team", "Team_Create");
            }),
            m => (bool)PlayerValue("InTeam") || Shown<Team_Create>() is Team_Create create && Waited(15) && Do(() =>
            {
                var name = TypedOr("team", "Eagles");
                Tell($"Team_Create asks {create.CostVal} diamond(s); the player types the team's name \"{name}\" and taps create");
                TypeText(create.input_Name, name);
                Tap(create, "OnTapCreate");
            }),
            m => (bool)PlayerValue("InTeam") && Waited(30) && Do(() =>
            {
                Tell($"the player is in team {ProfileMgr.TeamProfile.TeamId} \"{ProfileMgr.TeamProfile.TeamName}\" as {ProfileMgr.TeamProfile.Myself?.TeamTitle}, war money {ProfileMgr.TeamProfile.Money}");
                if (ShownPage("VelviVo.PopPage_Team") is Component team) { Tell("the player closes PopPage_Team"); Tap(team, "OnTapClose"); }
            }),
            m => _declared || Shown<TerritoryMapPage>() is TerritoryMapPage page && ShownPage("VelviVo.PopPage_Team") == null && Waited(15) && Do(() => TapTerritory(WarTerritory)),
            m => _declared || Shown<TerritoryMapPage>() is TerritoryMapPage page && Waited(15) && Do(() =>
            {
                ReportTerritoryInfo(page.infoPage);
                Tell("the player taps declare war on the territory's info");
                Tap(page.infoPage, "OnTapBid");
            }),
            m => _declared || Shown<PopPage_DeclareWarFee>() is PopPage_DeclareWarFee fee && Waited(15) && Do(() =>
            {
                Tell($"PopPage_DeclareWarFee shows \"{fee.Title}\": fee {fee.CurCost} (the bid before {fee.PreCost}), the team's war money {fee.OwnMoney}, \"{fee.DeclareDes}\" \"{fee.ExchangeDiamond}\"; the player taps declare");
                Tap(fee, "OnTapDeclare");
            }),
            m => _declared || Waited(30) && Do(() =>
            {
                if (ShownPage("VelviVo.PopPage_NeedMoreMoney") is Component more)
                {
                    Tell($"{more.name} asks for diamonds for the war money the team lacks; the player taps use diamonds");
                    Tap(more, "OnTapOK");
                }
            }),
            m => _declared || Shown<PopPage_DeclareWarFee>() == null && ShownPage("VelviVo.PopPage_NeedMoreMoney") == null && Shown<TerritoryMapPage>() is TerritoryMapPage page && Waited(45) && Do(() =>
            {
                Tell($"territory {WarTerritory} now: {ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(WarTerritory)}; the player's diamonds {PlayerValue("Diamond")}");
                TapTerritory(WarTerritory);
            }),
            m => _declared || Shown<TerritoryMapPage>() is TerritoryMapPage page && Waited(15) && Do(() => ReportTerritoryInfo(page.infoPage)),
        };

        static readonly Func<Component, bool>[] TerritoryBattleSteps =
        {
            m => Shown<TerritoryMapPage>() is TerritoryMapPage page && Do(() => { Tell("the player taps join the war on TerritoryMapPage"); Tap(page, "OnTapJoinWar"); }),
            m => Shown<TerritoryPage>() is TerritoryPage page && page.ItemList.Count > 0 && Waited(15) && Do(() =>
            {
                ReportWar(page);
                Tell($"the player taps join on the battle for {page.ItemList.GetItem(0).Territory}");
                Tap((object)page.ItemList.GetItem(0), "OnTapJoin");
            }),
            // Refused as a fighter, the player (its team's commander) opens its side's seats to spectators and joins as one:
            // the game's spectating takes no join rule.
            m => Shown<TerritoryPage>() is TerritoryPage page && Waited(30) && Do(() =>
            {
                var row = page.ItemList.GetItem(0);
                Tell($"the battle's row: spectating open {row.SpectateOpen}, the player may set it {row.CanSetGroup}; the player taps the spectate setting");
                Tap((object)row, "OnTapSpectateSet");
            }),
            m => ShownPage("VelviVo.PopPage_GroupSpectateSetting") is PopPage_GroupSpectateSetting set && Waited(15) && Do(() =>
            {
                Tell($"PopPage_GroupSpectateSetting shows \"{set.Title}\", spectators allowed {set.AllowSpectate}; the player taps open and confirm");
                Tap((object)set, "SetOpen");
                Tap(set, "OnTapConfirm");
            }),
            m => ShownPage("VelviVo.PopPage_GroupSpectateSetting") == null && Shown<TerritoryPage>() is TerritoryPage page && page.ItemList.GetItem(0).SpectateOpen && Waited(15) && Do(() =>
            {
                var row = page.ItemList.GetItem(0);
                Tell($"the battle's row: spectating open {row.SpectateOpen}, the player may spectate {row.CanSpectate}, spectators {row.SpectatorMemberCnt}; the player taps spectate");
                Tap((object)row, "OnTapJoinSpectator");
            }),
            m => Shown<TerritoryPage>() is TerritoryPage page && page.ItemList.GetItem(0).IsSpectator && Waited(15) && Do(() =>
            {
                ReportWar(page);
                Tell("the player waits for the battle's time");
            }),
            // At the battle's time no attacker has joined: the battle is over without a fight and its spectators are told so.
            m => ShownPage("VelviVo.DialogPage") is Component dialog && Do(() =>
            {
                Tell($"{dialog.name} shows \"{Value(dialog, "Title")}\": \"{Value(dialog, "Message")}\"; the player taps OK");
                Tap(dialog, "OnTapRightBtn");
            }),
            m => Shown<TerritoryPage>() is TerritoryPage page && page.ItemList.Count > 0 && page.ItemList.GetItem(0).GetLeftTime() <= 0 && page.ItemList.GetItem(0).JoinWar == 3 && Waited(30) && Do(() =>
            {
                ReportWar(page);
                Tell("the player goes back to the world map");
                Tap(page, "OnTapGoToMap");
            }),
        };

        static readonly Func<Component, bool>[] WarLogSteps =
        {
            m => Shown<TerritoryMapPage>() is TerritoryMapPage page && Waited(15) && Do(() =>
            {
                Tell("the player taps the war log on TerritoryMapPage");
                Tap(page, "OnTapExplain");
            }),
            m => ShownPage("VelviVo.PopPage_WarLog") is AbstractPage log && Waited(45) && Do(() =>
            {
                ReportWarLog(log);
                Tell("the player closes PopPage_WarLog");
                Tap(log, "OnTapClose");
            }),
            m => Shown<TerritoryMapPage>() is TerritoryMapPage page && ShownPage("VelviVo.PopPage_WarLog") == null && Do(() =>
            {
                Tell("the player leaves the world map");
                Tap(page, "OnTapClose");
            }),
            m => m != null && Do(() => ReportMainPage(m)),
        };

        static void ReportWar(TerritoryPage page)
        {
            var rows = Enumerable.Range(0, page.ItemList.Count).Select(page.ItemList.GetItem);
            Tell($"TerritoryPage lists {page.ItemList.Count} battle(s) of the team: " + string.Join("; ", rows.Select(r =>
                $"{r.Territory} against \"{r.LegionName}\" at {r.LocalWarTime} (in {r.GetLeftTime()} s), members {r.MemberCnt}, " + (r.JoinWar == 3 ? $"over: {r.ResultIcon}" : r.JoinWar == 2 ? "joined" : r.IsSpectator ? $"spectating ({r.SpectatorMemberCnt})" : "not joined"))));
        }

        // The player taps a territory on the world map: the map's interaction finds the territory's collider under the
        // finger (the physics stand-in tests no colliders, so the host hands the map the territory the tap hits).
        static void TapTerritory(int territory)
        {
            Tell($"the player taps Territory_{territory} on the world map; the host hands the map the territory under the finger");
            Messenger<int>.Broadcast("MSG_ClickTerritory", territory);
        }

        static void ReportWorldMap(TerritoryMapPage page)
        {
            var map = MapMgr.Inst;
            var records = CfgDataCollection.GetRealTerritoryCfgData().GetAllTerritoryId().Select(id => ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(id)).Where(r => r != null).ToList();
            Tell($"TerritoryMapPage shows \"{page.Title}\" ({page.LeftTime}), in a team {page.IsInTeam}; MapMgr holds {map.territoryUIDic.Count} territory badge(s) ({string.Join(", ", map.territoryUIDic.Values.Select(b => $"{b.regionId} level {b.regionLev}"))}), "
                + $"the map camera enabled {map.Interaction.mainCamera.enabled}; the realtime stand-in gave {records.Count} territory row(s)");
        }

        static void ReportTerritoryInfo(TerritoryInfoPage info) =>
            Tell($"the territory's info shows \"{info.TerritoryName}\" {info.TerritoryLev}, held by \"{info.Occupier}\", challenger \"{info.Declarator}\" (shown {info.BidVisible}), battle time \"{info.BattleTm}\", can declare {info.CanDeclare}");

        static void ReportWarLog(AbstractPage log)
        {
            var page = (PopPage_WarLog)log;
            var days = Enumerable.Range(0, page.ItemList.Count).Select(page.ItemList.GetItem).ToList();
            Tell($"PopPage_WarLog lists {days.Count} day(s){string.Concat(days.Select(d => $"; {d.Date}: " + string.Join(" | ", Enumerable.Range(0, d.SubList.Count).Select(d.SubList.GetItem).Select(l => $"{l.Moment} {l.Log}"))))}; "
                + $"empty {page.IsEmpty}; the logs kept in SQLite: {string.Join(", ", WarLogHandler.Inst.Logs.Select(l => $"{l.id} {l.Content}"))}");
        }
    }
}
