// Tasks, chests, sign-in and activities part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// The state lives in the player's JSON strings the client's profiles read: "CommonTask" (daily task slots), "BattleChest"
// (chest slots), "OAProfile" (the activities: "SignIn", "SelvabexSignIn", "DailyPeriod", "DailyShare", "NewbieTask", "Return",
// "RecruitsAct", …) and "SznMan" (the season manual). Rewards and targets come from the config tables under data/config, as
// the client reads them: a reward string "R-gold:100,R-diamond:10" (or gold, JB, diamond, ZS) adds to the player's gold and diamonds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // Errors the client shows as a tip: a reward not (yet) receivable, a chest not in the asked state.
        private const int NotReceivableCode = -30201, ChestStateCode = -30202, NotEnoughDiamondCode = -30203;

        // The area's methods; null for another area's.
        private JsonObject ActivityRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "TaskLogic:ReceiveCommonTaskReward" => WithPlayer(request, p => ReceiveCommonTaskReward(p, Arg(args, 0))),
            "BattleChestLogic:UnlockBattleChest" => WithPlayer(request, p => UnlockBattleChest(p, Arg(args, 0))),
            "BattleChestLogic:OpenBattleChest" => WithPlayer(request, p => OpenBattleChest(p, Arg(args, 0))),
            "OALogic:ReceiveSignInRwd" => WithPlayer(request, p => ReceiveSignInRwd(p, IntArg(args, 0))),
            "OALogic:SelvabexSign" => WithPlayer(request, SelvabexSign),
            "OALogic:ReceiveDailyPeriodRwd" => WithPlayer(request, p => ReceiveDailyPeriodRwd(p, IntArg(args, 0))),
            "SharedPlaneSuccess" => WithPlayer(request, SharedPlaneSuccess),
            "OALogic:ReceiveDailyShareRwd" => WithPlayer(request, ReceiveDailyShareRwd),
            "OALogic:ReceiveSelvabexSignInReward" => WithPlayer(request, p => ReceiveSelvabexSignInReward(p, IntArg(args, 0))),
            "NewbieTaskLogic:HandleNewbieTaskCount" => WithPlayer(request, p => HandleNewbieTaskCount(p, IntArg(args, 0))),
            "NewbieTaskLogic:ReceiveTaskRwd" => WithPlayer(request, p => ReceiveNewbieTaskRwd(p, IntArg(args, 0))),
            "OALogic:GetMyRank" => WithPlayer(request, GetMyRank),
            "OALogic:RecruitsActReceiveRwd" => WithPlayer(request, p => RecruitsActReceiveRwd(p, IntArg(args, 0), IntArg(args, 1))),
            "ReturnLogic:ReceiveSumLogin" => WithPlayer(request, p => ReceiveReturnSumLogin(p, IntArg(args, 0))),
            "SznManLogic:TryRefreshSeason" => WithPlayer(request, TryRefreshSznMan),
            "ChristmasActLogic:ReceiveLoginReward" => WithPlayer(request, p => ReceiveChristmasLoginReward(p, IntArg(args, 0))),
            "SpringFestActLogic:ReceiveLoginReward" => WithPlayer(request, p => ReceiveOaEventLoginReward(p, "SpringFestAct", "springFestAct", IntArg(args, 0))),
            "ThemedEventLogic:ReceiveLoginReward" => WithPlayer(request, p => ReceiveOaEventLoginReward(p, "ThemedEvent", "themedEvent", IntArg(args, 0))),
            "AnniversaryEventLogic:ReceiveManualReward" => WithPlayer(request, p => ReceiveAnniversaryManualReward(p, IntArg(args, 0))),
            "RankCompetitionLogic:PurchaseFreeGift" => WithPlayer(request, p => PurchaseRankCompetitionFreeGift(p, Arg(args, 0))),
            "RankCompetitionLogic:GetRankCompetitionRank" => WithPlayer(request, p => GetRankCompetitionRank(p, Arg(args, 0), IntArg(args, 1))),
            "InviteLogic:RefreshPlayers" => WithPlayer(request, RefreshInvitePlayers),
            "SznManLogic:ReceiveSznManLevReward" => WithPlayer(request, p => ReceiveSznManLevReward(p, IntArg(args, 0), IntArg(args, 1))),
            _ => null,
        };

        private JsonObject WithPlayer(HttpListenerRequest request, Func<JsonObject, JsonObject> answer)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            NewPlayerActivities(player);
            OpenEvents(player);
            return answer(player);
        }

        // The calendar day (server zone, UTC+8) of a time in seconds.
        private static DateTime Day(double seconds) => DateTimeOffset.FromUnixTimeSeconds((long)seconds).UtcDateTime.AddHours(8).Date;

        // A new player's activities, set once: the daily task slots (the first task of each slot in the table; a sign-in
        // task counts the sign-in of this day), the first wooden chest the tutorial battle gives in chest slot s1, this
        // week's sign-in, the game center sign-in and the first newbie task; then the open events' state.
        private void NewPlayerActivities(JsonObject player)
        {
            if (player["CommonTask"] != null) return;
            // The plane a new player starts with (the client's PlaneProfile.BasePlaneName), which the daily share's
            // picture shows; the hangar's part keeps the planes.
            player["OwnerPlanes"] ??= new JsonArray("C01").ToJsonString();
            // This server's function switches: the pilot alliance (the invite page) is open on every channel.
            player["GameFunction"] ??= new JsonObject { ["PilotAlliance"] = "*" }.ToJsonString();
            var slots = new JsonObject();
            foreach (var (id, task) in ((JsonObject)Config("commonTask") ?? new JsonObject()).Select(kv => (kv.Key, (JsonObject)kv.Value)))
            {
                var slot = "s" + (int)task["slot"];
                if (slots[slot] != null) continue;
                slots[slot] = new JsonObject
                {
                    ["id"] = int.Parse(id), ["cur"] = (int)task["typeId"] == SignInTaskType ? 1 : 0, ["rcv"] = 0,
                    ["itv"] = (int?)task["itv"] ?? 0, ["rwd"] = (string)task["reward"],
                };
            }
            Save(player, "CommonTask", new JsonObject { ["slot"] = slots, ["replace"] = "" });
            Save(player, "ScoreChest", new JsonObject { ["id"] = ScoreChestId, ["score"] = 0, ["target"] = ScoreChestTarget });
            player["RecruitsActCreate"] = Now;
            var chestId = FirstWoodenChest;
            Save(player, "BattleChest", new JsonObject
            {
                ["nd"] = 1, ["fwc"] = 1, ["kc"] = 0,
                ["slots"] = new JsonObject { ["s1"] = new JsonObject { ["st"] = ChestGot, ["q"] = chestId, ["lg"] = 0, ["tm"] = 0, ["sn"] = ChestSustain(chestId), ["wt"] = 0 } },
            });
            var monday = Day(Now).AddDays(-(((int)Day(Now).DayOfWeek + 6) % 7));
            var newbie = ((JsonArray)Config("newbieTask") ?? new JsonArray()).FirstOrDefault();
            Save(player, "OAProfile", new JsonObject
            {
                ["SignIn"] = new JsonObject { ["day"] = 0, ["sch"] = 0, ["tm"] = 0, ["week"] = monday.ToString("yyyy-MM-dd") },
                ["SelvabexSignIn"] = new JsonObject { ["rcv"] = 0, ["tm"] = 0, ["day"] = 0 },
                ["NewbieTask"] = new JsonObject
                {
                    ["taskId"] = (int?)newbie?["id"] ?? 0, ["progress"] = 0, ["status"] = 0,
                    ["targets"] = new JsonObject { [((int?)newbie?["TargetId"] ?? 0).ToString()] = 0 },
                },
                ["RecruitsAct"] = new JsonObject { ["task"] = new JsonObject(), ["mask"] = new JsonObject() },
            });
            OpenEvents(player);
        }

        // ---------- daily tasks (TaskLogic) ----------
        private const int SignInTaskType = 1;
        // The score chest the tasks' scores fill: the wooden chest, at 100 points.
        private const int ScoreChestId = 202, ScoreChestTarget = 100;

        // ReceiveCommonTaskReward(slot): a done task's reward; the slot then waits its interval ("rcv" the time received).
        private JsonObject ReceiveCommonTaskReward(JsonObject player, string slotKey)
        {
            var tasks = Doc(player, "CommonTask");
            var slot = tasks["slot"]?[slotKey ?? ""] as JsonObject;
            var cfg = slot == null ? null : Config("commonTask")?[slot["id"].ToString()];
            if (slot == null || cfg == null) return Error(NotReceivableCode, "no such task");
            if ((int)slot["rcv"] > 0) return Error(NotReceivableCode, "task reward already received");
            if ((int)slot["cur"] < (int)cfg["tgtNum"]) return Error(NotReceivableCode, "task not done");
            slot["rcv"] = Now;
            Save(player, "CommonTask", tasks);
            var score = Doc(player, "ScoreChest");
            score["score"] = (int)score["score"] + (int)cfg["score"];
            Save(player, "ScoreChest", score);
            return Answer(player, AddRewards(player, (string)slot["rwd"]).Append("CommonTask").Append("ScoreChest").ToArray());
        }

        // ---------- battle chests (BattleChestLogic) ----------
        private const int FirstWoodenChest = 201, ChestGot = 1, ChestTiming = 2;

        // The chest's unlock time, its "TM" in chestData.
        private static int ChestSustain(int chestId) => (int?)Config("chestData")?[chestId.ToString()]?["TM"] ?? 0;

        // UnlockBattleChest(slot): a got chest starts its unlock countdown.
        private JsonObject UnlockBattleChest(JsonObject player, string slotId)
        {
            var doc = Doc(player, "BattleChest");
            var chest = doc["slots"]?[slotId ?? ""] as JsonObject;
            if (chest == null || (int)chest["st"] != ChestGot) return Error(ChestStateCode, "no chest to unlock in " + slotId);
            chest["st"] = ChestTiming;
            chest["tm"] = Now;
            Save(player, "BattleChest", doc);
            return Answer(player, "BattleChest");
        }

        // OpenBattleChest(slot, useKey): an unlocking chest opens, at once for a diamond each 600 s left (as the client
        // prices it); the slot empties and its gold, the lower end of the league's range in chestLeagueData, is added.
        private JsonObject OpenBattleChest(JsonObject player, string slotId)
        {
            var doc = Doc(player, "BattleChest");
            var chest = doc["slots"]?[slotId ?? ""] as JsonObject;
            if (chest == null || (int)chest["st"] != ChestTiming) return Error(ChestStateCode, "no chest to open in " + slotId);
            var left = (double)chest["tm"] + (int)chest["sn"] + (int)chest["wt"] - Now;
            var price = left > 0 ? (int)Math.Ceiling(left / 600) : 0;
            if ((int)player["Diamond"] < price) return Error(NotEnoughDiamondCode, "not enough diamonds");
            player["Diamond"] = (int)player["Diamond"] - price;
            var chestId = (int)chest["q"];
            var gold = Config("chestLeagueData")?[chest["lg"].ToString()]?["gold"]?[chestId.ToString()]?.ToString() ?? "0";
            var amount = int.Parse(gold.Split(',')[0]);
            player["Gold"] = (int)player["Gold"] + amount;
            ((JsonObject)doc["slots"]).Remove(slotId);
            Save(player, "BattleChest", doc);
            var result = Answer(player, "BattleChest", "Gold", "Diamond");
            result["TempChestContent"] = new JsonObject { ["tag"] = "fight", ["gold"] = amount }.ToJsonString();
            return result;
        }

        // ---------- sign-in (OALogic) ----------
        // ReceiveSignInRwd(day): the week's next day, once a calendar day; its reward from signInReward's scheme.
        private JsonObject ReceiveSignInRwd(JsonObject player, int day)
        {
            var oa = Doc(player, "OAProfile");
            var signIn = (JsonObject)oa["SignIn"];
            var scheme = Config("signInReward")?[(int)signIn["sch"]] as JsonArray;
            if (day != (int)signIn["day"] + 1 || scheme == null || day > scheme.Count) return Error(NotReceivableCode, "not this day's sign-in reward");
            if ((double)signIn["tm"] > 0 && Day((double)signIn["tm"]) == Day(Now)) return Error(NotReceivableCode, "today's sign-in reward already received");
            signIn["day"] = day;
            signIn["tm"] = Now;
            Save(player, "OAProfile", oa);
            return Answer(player, AddRewards(player, (string)scheme[day - 1]).Append("OAProfile").ToArray());
        }

        // SelvabexSign(): the game center sign-in of the day: one more day signed, once a calendar day.
        private JsonObject SelvabexSign(JsonObject player)
        {
            var oa = Doc(player, "OAProfile");
            var sign = (JsonObject)oa["SelvabexSignIn"];
            if ((double)sign["tm"] == 0 || Day((double)sign["tm"]) != Day(Now))
            {
                sign["day"] = Math.Min((int)sign["day"] + 1, 7);
                sign["tm"] = Now;
                Save(player, "OAProfile", oa);
            }
            return Answer(player, "OAProfile");
        }

        // ReceiveSelvabexSignInReward(day): a signed day's reward (selvabexSignInReward), once; "rcv" holds bit day.
        private JsonObject ReceiveSelvabexSignInReward(JsonObject player, int day)
        {
            var oa = Doc(player, "OAProfile");
            var sign = (JsonObject)oa["SelvabexSignIn"];
            if (day < 1 || day > (int)sign["day"]) return Error(NotReceivableCode, "day not signed yet");
            if (((int)sign["rcv"] & (1 << day)) != 0) return Error(NotReceivableCode, "reward already received");
            sign["rcv"] = (int)sign["rcv"] | (1 << day);
            Save(player, "OAProfile", oa);
            return Answer(player, AddRewards(player, (string)Config("selvabexSignInReward")?["reward"]?[day.ToString()]).Append("OAProfile").ToArray());
        }

        // ---------- the activities page's daily rewards (OALogic) ----------
        // ReceiveDailyPeriodRwd(id): a daily window's reward (dailyPeriodRwd: "s" its start hour, "h" its hours), once a
        // day while the window is open; "DailyPeriod" keeps the day's last receipt ("tm") and the windows received (bit id).
        private JsonObject ReceiveDailyPeriodRwd(JsonObject player, int id)
        {
            var cfg = ((JsonArray)Config("dailyPeriodRwd"))?.FirstOrDefault(w => (int)w["id"] == id);
            var hour = (Now + 8 * 3600) % 86400 / 3600.0;
            if (cfg == null || hour < (double)cfg["s"] || hour > (double)cfg["s"] + (double)cfg["h"]) return Error(NotReceivableCode, "the window is not open");
            var oa = Doc(player, "OAProfile");
            var period = oa["DailyPeriod"] as JsonObject ?? new JsonObject { ["tm"] = 0.0, ["rcv"] = 0 };
            var mask = Day((double)period["tm"]) == Day(Now) ? (int)period["rcv"] : 0;
            if ((mask & (1 << id)) != 0) return Error(NotReceivableCode, "today's reward of the window already received");
            oa["DailyPeriod"] = new JsonObject { ["tm"] = Now, ["rcv"] = mask | (1 << id) };
            Save(player, "OAProfile", oa);
            return Answer(player, AddRewards(player, (string)cfg["rwd"]).Append("OAProfile").ToArray());
        }

        // SharedPlaneSuccess(): the player shared a picture of the plane; "DailyShare" counts the day's shares ("amt",
        // from the day of "tm"), whether its reward is received ("rcv") and all shares ("tc").
        private JsonObject SharedPlaneSuccess(JsonObject player)
        {
            var oa = Doc(player, "OAProfile");
            var share = oa["DailyShare"] as JsonObject ?? new JsonObject { ["tm"] = 0.0, ["amt"] = 0, ["rcv"] = 0, ["tc"] = 0 };
            var today = Day((double)share["tm"]) == Day(Now);
            oa["DailyShare"] = new JsonObject
            {
                ["tm"] = Now, ["amt"] = (today ? (int)share["amt"] : 0) + 1, ["rcv"] = today ? (int)share["rcv"] : 0, ["tc"] = (int)share["tc"] + 1,
            };
            Save(player, "OAProfile", oa);
            return Answer(player, "OAProfile");
        }

        // ReceiveDailyShareRwd(): the day's share reward, once, after a share that day: the 100 gold the daily share page
        // shows (R-JB:100).
        private JsonObject ReceiveDailyShareRwd(JsonObject player)
        {
            var oa = Doc(player, "OAProfile");
            var share = oa["DailyShare"] as JsonObject;
            if (share == null || Day((double)share["tm"]) != Day(Now) || (int)share["amt"] < 1) return Error(NotReceivableCode, "nothing shared today");
            if ((int)share["rcv"] != 0) return Error(NotReceivableCode, "today's share reward already received");
            share["rcv"] = 1;
            Save(player, "OAProfile", oa);
            return Answer(player, AddRewards(player, "R-JB:100").Append("OAProfile").ToArray());
        }

        // ---------- newbie tasks (NewbieTaskLogic) ----------
        // HandleNewbieTaskCount(target): the client saw the player do a target; the current task counts it.
        private JsonObject HandleNewbieTaskCount(JsonObject player, int targetId)
        {
            var oa = Doc(player, "OAProfile");
            var task = (JsonObject)oa["NewbieTask"];
            var cfg = NewbieTaskCfg((int)task["taskId"]);
            if (cfg != null && (int)cfg["TargetId"] == targetId && (int)task["status"] == 0)
            {
                task["progress"] = (int)task["progress"] + 1;
                if ((int)task["progress"] >= (int)cfg["TargetCnt"]) task["status"] = 1;
                task["targets"] = new JsonObject { [targetId.ToString()] = task["progress"].DeepClone() };
                Save(player, "OAProfile", oa);
            }
            return Answer(player, "OAProfile");
        }

        private static JsonNode NewbieTaskCfg(int id) => ((JsonArray)Config("newbieTask"))?.FirstOrDefault(t => (int)t["id"] == id);

        // ReceiveTaskRwd(taskId): the done current task's reward; the next task of the table follows.
        private JsonObject ReceiveNewbieTaskRwd(JsonObject player, int taskId)
        {
            var oa = Doc(player, "OAProfile");
            var task = (JsonObject)oa["NewbieTask"];
            var cfg = NewbieTaskCfg(taskId);
            if (cfg == null || (int)task["taskId"] != taskId || (int)task["status"] != 1) return Error(NotReceivableCode, "task not done");
            var next = NewbieTaskCfg(taskId + 1);
            oa["NewbieTask"] = new JsonObject
            {
                ["taskId"] = next == null ? 0 : taskId + 1, ["progress"] = 0, ["status"] = 0,
                ["targets"] = new JsonObject { [((int?)next?["TargetId"] ?? 0).ToString()] = 0 },
            };
            Save(player, "OAProfile", oa);
            return Answer(player, AddRewards(player, (string)cfg["reward"]).Append("OAProfile").ToArray());
        }
    
        // ---------- recruits (the rookie rivalry of the player's first days) ----------
        // GetMyRank(): the player's rank in each period of recruitsActData ("dur"); with no other player kept, first.
        private JsonObject GetMyRank(JsonObject player)
        {
            var periods = (Config("recruitsActData")?["dur"] as JsonArray)?.Count ?? 0;
            var myInfo = new JsonArray();
            for (int i = 0; i < periods; i++) myInfo.Add(new JsonObject { ["sRank"] = 1 });
            var result = Answer(player, "RecruitsActCreate");
            result["myInfo"] = myInfo;
            result["recruits"] = new JsonObject { ["UserAlias"] = player["UserAlias"]?.DeepClone(), ["Exp"] = player["Exp"]?.DeepClone() };
            return result;
        }

        // RecruitsActReceiveRwd(period, index): a period task's reward once its count reaches the task's requirement.
        private JsonObject RecruitsActReceiveRwd(JsonObject player, int period, int index)
        {
            var oa = Doc(player, "OAProfile");
            var act = (JsonObject)oa["RecruitsAct"];
            var task = Config("recruitsActData")?["task"]?[period.ToString()]?.ToString()?.Split('/');
            var needs = task?[0].Split(',');
            if (needs == null || index < 0 || index >= needs.Length) return Error(NotReceivableCode, "no such task");
            var done = (int?)act["task"]?[period.ToString()] ?? 0;
            var mask = (int?)act["mask"]?[period.ToString()] ?? 0;
            if (done < int.Parse(needs[index])) return Error(NotReceivableCode, "task not done");
            if ((mask & (1 << index)) != 0) return Error(NotReceivableCode, "task reward already received");
            act["mask"][period.ToString()] = mask | (1 << index);
            Save(player, "OAProfile", oa);
            var rewards = $"{task[1]}:{task[2].Split(',')[index]},{task[3]}:{task[4].Split(',')[index]}";
            return Answer(player, AddRewards(player, rewards).Append("OAProfile").ToArray());
        }

        // ---------- the invite page (InviteLogic) ----------
        // RefreshPlayers(): the players of this server who bound the player as their inviter ("Invite" {"Inviter": id}),
        // and the avatar of the player's own inviter.
        private JsonObject RefreshInvitePlayers(JsonObject player)
        {
            var id = (int)player["id"];
            var inviter = (int?)player["Invite"]?["Inviter"] ?? 0;
            var players = _players.Values.Where(p => (int?)p["Invite"]?["Inviter"] == id).Select(p => (JsonNode)new JsonObject
            {
                ["id"] = (int)p["id"], ["UserAlias"] = (string)p["UserAlias"], ["Exp"] = (int)p["Exp"], ["Medal"] = 0, ["Vip"] = 0,
                ["PlaneCnt"] = JsonNode.Parse((string)p["OwnerPlanes"] ?? "[]").AsArray().Count, ["SMT"] = 0,
            });
            var result = Answer(player);
            result["InviteData"] = new JsonObject
            {
                ["InviterAvatar"] = _players.TryGetValue(inviter, out var by) ? by["UserAvatar"]?.DeepClone() : "",
                ["Players"] = new JsonArray(players.ToArray()),
            };
            return result;
        }

        // ---------- the return activity (ReturnLogic) ----------
        // ReceiveSumLogin(day): a returning player's login-day reward; the activity ("Return": its start "stm" and login
        // days) is on only for a player the server has seen come back, which a new player is not.
        private JsonObject ReceiveReturnSumLogin(JsonObject player, int day)
        {
            var oa = Doc(player, "OAProfile");
            var login = oa["Return"]?["sumLogin"] as JsonObject;
            var rewards = Config("return")?["sumLogin"] as JsonArray;
            if (login == null || rewards == null || day < 1 || day > rewards.Count || (int)login["amt"] < day) return Error(NotReceivableCode, "login day not reached");
            if (((int)login["rcv"] & (1 << day)) != 0) return Error(NotReceivableCode, "reward already received");
            login["rcv"] = (int)login["rcv"] | (1 << day);
            Save(player, "OAProfile", oa);
            return Answer(player, AddRewards(player, (string)rewards[day - 1]).Append("OAProfile").ToArray());
        }

        // ---------- the season manual (SznManLogic) ----------
        // A table's time, wall-clock in the server's zone (UTC+8), in seconds.
        private static double ZoneTime(JsonNode time) => (DateTime.Parse((string)time) - DateTime.UnixEpoch).TotalSeconds - 8 * 3600;

        // The season of seasonManualMisc open now, or null.
        private static JsonNode ActiveSznMan() => (Config("seasonManualMisc")?["season"] as JsonArray)?.FirstOrDefault(
            season => ZoneTime(season["s"]) < Now && Now < ZoneTime(season["e"]));

        // TryRefreshSeason(): a player whose manual is an earlier season's starts the open season's ("SznMan": the season
        // "id", its score "sc", the privilege ticket "ti", the levels' received rewards "recLev", bit 0 common, bit 1 rare).
        private JsonObject TryRefreshSznMan(JsonObject player)
        {
            var season = ActiveSznMan();
            var manual = Doc(player, "SznMan");
            if (season != null && ((int?)manual["id"] ?? 0) < (int)season["id"])
                Save(player, "SznMan", new JsonObject { ["id"] = (int)season["id"], ["sc"] = 0, ["ti"] = 0, ["recLev"] = new JsonObject() });
            return Answer(player, "SznMan");
        }

        // ReceiveSznManLevReward(level, flag): a level's common (flag 0, "r2") or, with the ticket, rare (flag 1, "r1")
        // reward of seasonManualReward_<season>, once the season's score reaches the level's "sc".
        private JsonObject ReceiveSznManLevReward(JsonObject player, int level, int flag)
        {
            var manual = Doc(player, "SznMan");
            var season = ActiveSznMan();
            var table = season == null ? null : Config("seasonManualReward_" + (int)season["id"]);
            var row = table?[level.ToString()]?.ToString().Split('/');
            var title = table?["lv"]?.ToString().Split('/').ToList();
            if (row == null || (int?)manual["id"] != (int)season["id"] || (flag != 0 && flag != 1)) return Error(NotReceivableCode, "no such level reward this season");
            if (int.Parse(row[title.IndexOf("sc")]) > (int)manual["sc"]) return Error(NotReceivableCode, "level not reached");
            if (flag == 1 && (int)manual["ti"] == 0) return Error(NotReceivableCode, "the rare reward needs the privilege");
            var received = (int?)manual["recLev"][level.ToString()] ?? 0;
            if ((received & (1 << flag)) != 0) return Error(NotReceivableCode, "level reward already received");
            manual["recLev"][level.ToString()] = received | (1 << flag);
            Save(player, "SznMan", manual);
            return Answer(player, AddRewards(player, row[title.IndexOf(flag == 0 ? "r2" : "r1")]).Append("SznMan").ToArray());
        }

        // ---------- the events the activities page lists ----------
        // An event's table ("st", "et"), when open now.
        private static JsonNode OpenEvent(string table)
        {
            var cfg = Config(table);
            return cfg?["st"] != null && ZoneTime(cfg["st"]) < Now && Now < ZoneTime(cfg["et"]) ? cfg : null;
        }

        // The open events' state, kept per player: the login days of the Christmas, spring festival and themed events (each
        // counts a day the player comes during the event: "ChristmasAct" "Login" {"amt", "rcv"}, OAProfile's "SpringFestAct"
        // and "ThemedEvent" "login" {"cnt", "rcv"}, "tm" the day last counted), the anniversary manual's exp and received
        // tiers ("AnniversaryEvent"), and the rank competition's free gifts taken ("RankCompetition" "IapRecord").
        private static void OpenEvents(JsonObject player)
        {
            if (OpenEvent("christmasAct") is JsonNode christmas)
            {
                var act = player["ChristmasAct"] as JsonObject ?? new JsonObject();
                var login = (JsonObject)JsonNode.Parse((string)act["Login"] ?? "{}");
                if ((int?)login["id"] != (int)christmas["id"]) login = new JsonObject { ["id"] = (int)christmas["id"], ["amt"] = 0, ["rcv"] = 0, ["tm"] = 0.0 };
                if (CountDay(login, "amt")) { act["Login"] = login.ToJsonString(); player["ChristmasAct"] = act; }
            }
            var oa = Doc(player, "OAProfile");
            var changed = false;
            foreach (var (key, table) in new[] { ("SpringFestAct", "springFestAct"), ("ThemedEvent", "themedEvent") })
            {
                if (!(OpenEvent(table) is JsonNode cfg)) continue;
                var evt = oa[key] as JsonObject;
                if ((int?)evt?["id"] != (int)cfg["id"]) oa[key] = evt = new JsonObject { ["id"] = (int)cfg["id"], ["login"] = new JsonObject { ["cnt"] = 0, ["rcv"] = 0, ["tm"] = 0.0 } };
                changed |= CountDay((JsonObject)evt["login"], "cnt");
            }
            if (changed) Save(player, "OAProfile", oa);
            if (OpenEvent("anniversarymanual") != null && player["AnniversaryEvent"] == null)
                player["AnniversaryEvent"] = new JsonObject { ["Exp"] = 0, ["Advanced"] = 0, ["ManualReward"] = new JsonArray(Enumerable.Repeat(0, 30).Select(n => (JsonNode)n).ToArray()).ToJsonString() };
            if (OpenRankCompetition() != null && player["RankCompetition"] == null)
                player["RankCompetition"] = new JsonObject { ["isOpen"] = true, ["IapRecord"] = new JsonObject(), ["SubRankRecord"] = new JsonObject() };
        }

        // One more day counted once a calendar day; true when counted.
        private static bool CountDay(JsonObject login, string count)
        {
            if ((double)login["tm"] > 0 && Day((double)login["tm"]) == Day(Now)) return false;
            login[count] = (int)login[count] + 1;
            login["tm"] = (double)Now;
            return true;
        }

        // A login day's reward: a day counted ("amt"/"cnt" days reached), not yet received (bit index of "rcv").
        private static JsonObject ReceiveLoginDay(JsonObject player, JsonObject login, string count, JsonNode cfg, int index)
        {
            var rewards = cfg?["login"]?["rwd"] as JsonArray;
            if (rewards == null || index < 0 || index >= rewards.Count || index >= (int)login[count]) return Error(NotReceivableCode, "login day not reached");
            if (((int)login["rcv"] & (1 << index)) != 0) return Error(NotReceivableCode, "login reward already received");
            login["rcv"] = (int)login["rcv"] | (1 << index);
            return new JsonObject { ["keys"] = new JsonArray(AddRewards(player, (string)rewards[index]).Select(k => (JsonNode)k).ToArray()) };
        }

        // ChristmasActLogic:ReceiveLoginReward(index).
        private JsonObject ReceiveChristmasLoginReward(JsonObject player, int index)
        {
            var act = player["ChristmasAct"] as JsonObject;
            if (act == null || OpenEvent("christmasAct") == null) return Error(NotReceivableCode, "the event is not open");
            var login = (JsonObject)JsonNode.Parse((string)act["Login"]);
            var done = ReceiveLoginDay(player, login, "amt", OpenEvent("christmasAct"), index);
            if (done["code"] != null) return done;
            act["Login"] = login.ToJsonString();
            return Answer(player, ((JsonArray)done["keys"]).Select(k => (string)k).Append("ChristmasAct").ToArray());
        }

        // SpringFestActLogic / ThemedEventLogic:ReceiveLoginReward(index): the event kept in OAProfile under its key.
        private JsonObject ReceiveOaEventLoginReward(JsonObject player, string key, string table, int index)
        {
            var oa = Doc(player, "OAProfile");
            if (!(oa[key]?["login"] is JsonObject login) || OpenEvent(table) == null) return Error(NotReceivableCode, "the event is not open");
            var done = ReceiveLoginDay(player, login, "cnt", OpenEvent(table), index);
            if (done["code"] != null) return done;
            Save(player, "OAProfile", oa);
            return Answer(player, ((JsonArray)done["keys"]).Select(k => (string)k).Append("OAProfile").ToArray());
        }

        // AnniversaryEventLogic:ReceiveManualReward(index): tier index + 1 of anniversarymanual's "rwd", once the manual's
        // level (one more than each "exp" earned) reaches it; a tier of type 2 needs the advanced manual.
        private JsonObject ReceiveAnniversaryManualReward(JsonObject player, int index)
        {
            var cfg = OpenEvent("anniversarymanual");
            var evt = player["AnniversaryEvent"] as JsonObject;
            var tier = (cfg?["rwd"] as JsonArray)?.FirstOrDefault(r => (int)r["lv"] == index + 1);
            if (evt == null || tier == null) return Error(NotReceivableCode, "no such tier");
            var received = (JsonArray)JsonNode.Parse((string)evt["ManualReward"]);
            if ((int)evt["Exp"] / Math.Max(1, (int)cfg["exp"]) + 1 <= index) return Error(NotReceivableCode, "tier not reached");
            if ((int)tier["t"] == 2 && (int)evt["Advanced"] != 1) return Error(NotReceivableCode, "the tier needs the advanced manual");
            if ((int)received[index] != 0) return Error(NotReceivableCode, "tier reward already received");
            received[index] = 1;
            evt["ManualReward"] = received.ToJsonString();
            return Answer(player, AddRewards(player, (string)tier["r"]).Append("AnniversaryEvent").ToArray());
        }

        // The rank competition of rankCompetitionActData open now, or null.
        private static JsonNode OpenRankCompetition() => (Config("rankCompetitionActData")?["actList"] as JsonObject)?.Select(kv => kv.Value)
            .FirstOrDefault(act => ZoneTime(act["st"]) <= Now && Now < ZoneTime(act["et"]));

        // RankCompetitionLogic:PurchaseFreeGift(cat): while the class's stage is open, the free competition packs of
        // iapData (RankCompetition, no price) not yet taken for the class.
        private JsonObject PurchaseRankCompetitionFreeGift(JsonObject player, string cat)
        {
            var stage = OpenRankCompetition()?[cat ?? ""];
            var record = player["RankCompetition"]?["IapRecord"] as JsonObject;
            if (stage == null || record == null || !(ZoneTime(stage["st"]) <= Now && Now < ZoneTime(stage["et"]))) return Error(NotReceivableCode, "the class's stage is not open");
            var taken = record[cat] as JsonObject ?? new JsonObject();
            var packs = IapPacks("RankCompetition").Where(p => double.Parse(p.pack["price_CNY"]) <= 0 && taken[p.key] == null).ToList();
            if (packs.Count == 0) return Error(NotReceivableCode, "no free gift left");
            var keys = new List<string>();
            foreach (var (key, pack) in packs)
            {
                taken[key] = 1;
                keys.AddRange(AddRewards(player, pack["rwd"]));
            }
            record[cat] = taken;
            return Answer(player, keys.Append("RankCompetition").ToArray());
        }

        // GetRankCompetitionRank(class, board): the class's board (-1 the class's fame, 0…2 kills, victories, damage): the
        // players of this server with a score there ("RankCompetition" "Score" {class: {board: score}}), highest first, as
        // [exp, score, id, privilege, team, alias, vip]; and the player's own score.
        private JsonObject GetRankCompetitionRank(JsonObject player, string cat, int board)
        {
            static int Score(JsonObject p, string c, int b) => (int?)p["RankCompetition"]?["Score"]?[c ?? ""]?[b.ToString()] ?? 0;
            var top = new JsonArray(_players.Values.Where(p => Score(p, cat, board) > 0).OrderByDescending(p => Score(p, cat, board)).Take(100)
                .Select(p => (JsonNode)new JsonArray((int)p["Exp"], Score(p, cat, board), (int)p["id"], 0, 0, (string)p["UserAlias"], 0)).ToArray());
            var result = Answer(player);
            result["RankKey"] = cat;
            result["SubRankFlag"] = board;
            result["TopPlayers"] = top;
            result["PlayerScore"] = Score(player, cat, board);
            return result;
        }

        // The iapData packs of a type: primary key and columns by the header's names.
        private static IEnumerable<(string key, Dictionary<string, string> pack)> IapPacks(string type)
        {
            var table = (JsonObject)Config("iapData");
            var head = ((string)table["primaryKey"]).Split('/');
            foreach (var (key, row) in table.Where(kv => kv.Key != "primaryKey").Select(kv => (kv.Key, ((string)kv.Value).Split('/'))))
                if (row[0] == type) yield return (key, head.Select((h, i) => (h, i)).ToDictionary(c => c.h, c => c.i < row.Length ? row[c.i] : ""));
        }
    }
}
