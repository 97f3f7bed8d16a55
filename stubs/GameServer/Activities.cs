// Tasks, chests, sign-in and activities part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// The state lives in the player's JSON strings the client's profiles read: "CommonTask" (daily task slots), "BattleChest"
// (chest slots), "OAProfile" (the activities: "SignIn", "SelvabexSignIn", "DailyPeriod", "DailyShare", "NewbieTask", "Return",
// "RecruitsAct", …) and "SznMan" (the season manual). Rewards and targets come from the config tables under data/config, as
// the client reads them: a reward string "R-gold:100,R-diamond:10" (or R-JB, R-ZS) adds to the player's gold and diamonds.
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
            _ => null,
        };

        private JsonObject WithPlayer(HttpListenerRequest request, Func<JsonObject, JsonObject> answer)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            NewPlayerActivities(player);
            return answer(player);
        }

        private static string Arg(JsonArray args, int i) => args.Count > i ? args[i]?.ToString() : null;
        private static int IntArg(JsonArray args, int i) => int.TryParse(Arg(args, i), out var v) ? v : 0;

        // A config table as the client reads it (data/config/config_<name>.json next to the binaries).
        private static JsonNode Config(string name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "data", "config", "config_" + name + ".json");
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        // The player's JSON string field as an object, and back.
        private static JsonObject Doc(JsonObject player, string key) => (JsonObject)JsonNode.Parse(player[key]?.ToString() ?? "{}");
        private static void Save(JsonObject player, string key, JsonObject doc) => player[key] = doc.ToJsonString();

        // The answer: the server time and the player's fields that changed.
        private static JsonObject Answer(JsonObject player, params string[] keys)
        {
            var result = new JsonObject { ["ServerTime"] = NowMs };
            foreach (var key in keys) result[key] = player[key]?.DeepClone();
            return result;
        }

        // Adds a reward string's gold and diamonds to the player; the keys changed.
        private static string[] AddRewards(JsonObject player, string rewards)
        {
            var keys = new List<string>();
            foreach (var item in (rewards ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = item.Split(':');
                var key = pair[0] == "R-gold" || pair[0] == "R-JB" ? "Gold" : pair[0] == "R-diamond" || pair[0] == "R-ZS" ? "Diamond" : null;
                if (key == null || pair.Length < 2) continue;
                player[key] = (int)player[key] + int.Parse(pair[1]);
                if (!keys.Contains(key)) keys.Add(key);
            }
            return keys.ToArray();
        }

        // The calendar day (server zone, UTC+8) of a time in seconds.
        private static DateTime Day(double seconds) => DateTimeOffset.FromUnixTimeSeconds((long)seconds).UtcDateTime.AddHours(8).Date;

        // A new player's activities, set once: the daily task slots (the first task of each slot in the table; a sign-in
        // task counts the sign-in of this day), the first wooden chest the tutorial battle gives in chest slot s1, this
        // week's sign-in, the game center sign-in and the first newbie task.
        private void NewPlayerActivities(JsonObject player)
        {
            if (player["CommonTask"] != null) return;
            // The plane a new player starts with (the client's PlaneProfile.BasePlaneName), which the daily share's
            // picture shows; the hangar's part keeps the planes.
            player["OwnerPlanes"] ??= new JsonArray("C01").ToJsonString();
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
    }
}
