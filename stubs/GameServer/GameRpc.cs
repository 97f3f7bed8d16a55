// JSON-RPC part of the game-server stand-in: POST /index with {"method","params":[...]}; answers a flat object, errors as "code"/"errorMsg".
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int MethodNotFoundCode = -32608, CannotParseJsonCode = -32700, UserNotExistCode = -99998;

        // Methods the game's parts call ("Prefix:A,B;..."), read from the client code.
        private const string KnownMethodList = "CalcBattleResult,CalcPhotonBattleResult,ClientRequest,ClientResponseCallbackMsg,CreatSignature,GetPlayerInfo,GetTerritoryInfo,GetTerritoryLastSeasonRankInfo,Login,ReceiveLeagueMedalStageReward,ReceiveLevelReward,ReceiveVideoAdReward,RemoveRuinedFacilityRecord,RequestReplaceDeclareMsg,SharedPlaneSuccess,SyncPageRecord,TranslateMail,TranslateText,UpdateUserProfile;AirbaseLogic:Attack,BuildFacility,CalcBeAttackByAI,CancelUpgrade,Challenge,ChangeBuff,ChangeEnemy,ChangeSlot,CheckCanChallenge,ConfigAttackPlane,ConfigDefensePlane,ExchangeItem,ExchangeSlot,FinishUpgrade,GetChallengePlayers,GetChallengers,GetLastTop3,GetMyTeamRankInfo,GetTop200Rank,OpenGHostHouse,ReBuildFacility,ReceiveAirbaseLog,ReceiveAllSeasonStageReward,ReceiveGHostHouse,ReceiveProducts,ReceiveSeasonRankReward,ReceiveSeasonReward,ReceiveSeasonStageReward,RecordAirBase,RecycleFacility,RefreshAllFacilities,RefreshSeason,RequestAssist,Revenge,ShowLastSeasonCup,UpgradeFacility,UpgradeNode,ViewBeChallengedAirbase,ViewOtherAirbase,ViewRevengeEnemy;AnniversaryEventLogic:BuyManualLevel,CompleteManualTask,CreateAnniversarySquad,ExchangePartyItem,GetCanJoinSquad,GetSquadInfo,HandlerApply,JoinAnniversarySquad,LeaveSquad,RandomJoinAnniversarySquad,ReceiveAllManualReward,ReceiveAllReward,ReceiveManualReward,ReceiveReward,SearchSquad,TryRefreshManualTask,TryRefreshPartyExchange;AnniversaryRankLogic:BuyScoreBox,Exchange,GetRank,GetTopPlayers,ReceiveFreeGift,ReceiveTask;BattleChestLogic:CancelQueue,JoinUnlockQueue,OpenBattleChest,OpenBattleChestInTutorial,PurchaseBattleChestSlot,UnlockBattleChest;ChampionsLeagueLogic:CheckBattleUnFinish,GetBattleRecord,GetChampionsHistory,GetChampionsStake,GetFinalizationRankInfo,ReceiveSeasonRwd,ReceiveStakeResult,SetHonourWall,Stake;ChampionsLeagueTaskLogic:ReceiveTaskRwd;ChatLogic:SendBattleInviteMsg,SendTeamMsg,SendWorldMsg;ChristmasActLogic:Exchange,GetContributionRankData,ReceiveContributionTaskReward,ReceiveContributionTeamReward,ReceiveLoginReward,ReceiveTreeReward,ReceiveTreeTaskReward;DravinixGameRecommendLogic:ReceiveRecommendTaskReward,RecevieOtherGameTaskReward;EggPlaneLogic:BuyScoreBox,CreateEggPlane,Draw,Exchange,ExchangeBattle,GetDrawRecords,GetRank,GetTopPlayers,ReceiveFreeGift,ReceiveLogin,ReceiveTask,RentEggPlane;EmojiLogic:RequestEmojiData;EquipLotteryLogic:LotteryEquip,SetWishEquip;EtcLogic:RemoteLog;FriendLogic:AcceptGoldFromPlayer,AcceptGoldFromPlayerBatch,AddToBlackList,ApplyForFriend,ApplyForFriendBatch,DissolveFriend,GetRecentMatchList,GetRecommendFriends,GiveGoldToFriend,GiveGoldToFriendBatch,HandleFriendApply,RemoveFromBlackList,RequestUpdateFriendSys,SearchFriends;GameLogic:AsyncUserName,ReceivePlayerLastSeasonRankReward,RecordFunctionUnlock,ReportUser;IAPLogic:GetOrderSign;InfiniteBattleLogic:GetRankInfo,GetSeasonScoreRecord,ReceiveSeasonReward,RentPlane;InviteLogic:Bind,GetInviterInfo,ReceiveTask,RefreshPlayers;LeaderboardLogic:GetTerritoryHisRank,GetTerritoryLastChampion,GetTerritoryTopTeams,GetTopPlayersLeaderboard,GetTopTeamsLeaderboard,SeekDrGhostHistoryRank,SeekDrGhostWeekRank;MailLogic:CollectBattleReport,ReceiveAllSysMailReward,ReceiveSysMailReward,SendTeamMail,SyncBattleReport,SyncMail,SyncSysMail,SyncTeamMail;MapLogic:CollectResource,GetMapLog,JoinColSato,JoinCommonPayActivity,JoinCommonPayActivityInTutorial,JoinLTAct,JoinLtGenVictor,ReceiveColSatoStageReward,ReceiveCommonPayActivity,ReceiveDrGhostBox,ReceiveLTActBoxReward,ReceiveLTActStageReward,ReceiveLtGenVictorBox,ReceiveLtGenVictorStageReward,ReceiveMapExtraBox,ReceiveRndBonusPackage,ReceiveTeamPvpBonus,RecordAttackDrGhost,RefreshMap,ResetColSato,ResetLtGenVictor,UnlockCloud,ViewAirbaseEnemy,WipeOutPos;NewPlaneLotteryLogic:ExchangeItem,GetDrawRecords,LotteryNewPlane;NewbieTaskLogic:HandleNewbieTaskCount,ReceiveTaskRwd;OALogic:BuyScoreBox,CheckBulletin,ChooseReward,ExchangeGiftCode,ExchangeSeasonGiftItem,FestivalExchange,GetMyRank,GetRankList,GetTeamMemberData,GetTopTeamsChallengeMission,ReceiveAllRechargeSign,ReceiveAnyRechargeRwd,ReceiveBattlePassReward,ReceiveBigFightRwd,ReceiveDailyConsumeRwd,ReceiveDailyFFRwd,ReceiveDailyPeriodRwd,ReceiveDailyRechargeRwd,ReceiveDailyShareRwd,ReceiveFestivalLoginRwd,ReceiveFestivalShareRwd,ReceiveFundationRwd270,ReceiveNewFundationRwd,ReceivePersonMissionRwd,ReceivePersonReward,ReceiveRechargeSign,ReceiveRegisterReward,ReceiveSeasonGiftTaskReward,ReceiveSelvabexSignInReward,ReceiveSignInRwd,ReceiveSumConsumeRwd,ReceiveSumFFRwd,ReceiveSumRechargeRwd,ReceiveTreasureSign,ReceiveWeeklyBountyTaskReward,RecruitsActReceiveRwd,SeasonLotteryExchange,SeasonLotteryLottery,SeasonLotteryTransformScore,SelectNewbiePlane,SelvabexSign,SendTicket;PilotAcademyLogic:DisablePilotAcademy,FreezePilotAcademy,ReceiveBenefits,ReceiveCheckpoint,ReceiveConsumption,ReceiveSumTask,ReceiveTask;PlaneCharLogic:ActivateSubSlot,AddAlternative,DeleteAlternative,Development,Giveup,Replace,SetAlternative,SetLocked;PlaneLogic:AddRepoVolume,BatchCreateEquipment,BatchCreateEquipmentInTutorial,BatchReclaimEquipment,CreateEquipment,CreateEquipmentInTutorial,FreshPushPlane,InstallEquipment,ManualFreshPushPlane,PurchasePlane,PurchasePushPlane,ReceiveAcePlaneOpenReward,ReceiveAcePlanePhaseReward,ReclaimEquipment,SellPlane,StrengthenEquipment,UninstallEquipment,UpgradePlaneLevel,UpgradeTech,UpgradeTechInTutorial,UseBpRedeemCard,UseBpRedeemScroll;ProfileLogic:ChangeAlias,ChangeAvatar,CheckReputation,PurchaseAvatar,RefreshAvatar,UpdateReputation;RankCompetitionLogic:GetRankCompetitionRank,PurchaseFreeGift,ReceiveRankCompetitionSubRankStageReward;ReturnLogic:BuyInStore,ManualRefreshStore,ReceiveGoodFortune,ReceiveSumLogin,ReceiveSumRecharge,ReceiveTaskRwd;SpringFestActLogic:Exchange,ReceiveFireworkReward,ReceiveFireworkTaskReward,ReceiveLoginReward,ReceiveTurntableTaskReward,TurntableForward;StoreLogic:AddTriggerBlueprintGift,ExchangeParts,GoldExchange,HonorExchange,MarketFresh,MarketPurchase,OpenIAPChest,PurchaseBlueprintGift,PurchaseExchangeGift,PurchasePremium,PurchaseSupplyIapChest,PurchaseVip,PurchaseWeaponV2,ReceiveFestivalGiftFree,ReceiveFirstPurchaseIAPReward,ReceiveMonthlyReward,ReceiveWeeklyGift;SznManLogic:PurchaseLevel,ReceiveAllSznManLevReward,ReceiveSznManLevReward,StartExperiencePlane,TryRefreshSeason;TaskLogic:ManualReplaceCommonTask,ReceiveAchievementReward,ReceiveCommonTaskReward,ReceiveFreeChest,ReceiveKeyBonus,ReceivePvpBonusPackage,ReceiveScoreChest,RefreshKeyBonusWhenNoTime,RequestRefreshCommonTask,RequestRefreshFreeChest;TeamLogic:ChangeTeamMemberTitle,ChangeTeamName,CreateTeam,Donation,DonationRequest,EditTeam,GetCanJoinedTeams,GetTeam,GetTeamInfo,HandleRequestJoinTeam,KickoutTeamPlayer,LeftTeam,ReceiveTeamGift,ReceiveTeamSeasonChest,ReceiveTeamSeasonReward,RefreshTeamAvatar,RequestJoinTeam,SearchTeam,SyncTeam,SyncTeamLog,UpdateTeamScaleWithNum;TerritoryLogic:AbandonTerritory,BidTerritory,GetHOFTeams,ReceiveTSRwd,ReceiveTerritoryBox,ReceiveTerritoryReward,SyncWarLog;ThemedEventLogic:BuyEgg,Exchange,GetRank,GetRankData,MedalExchange,ReceiveFreeGift,ReceiveLoginReward,ReceiveTaskReward;TutorialLogic:CompleteTutorialStage,GetAirbaseReward,GetFirstReward,SkipTutorialStage";

        private static readonly HashSet<string> s_KnownMethods = BuildKnownMethods();
        private readonly Dictionary<int, JsonObject> _players = new Dictionary<int, JsonObject>();
        private readonly Dictionary<string, int> _devicePlayers = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _tokenPlayers = new Dictionary<string, int>();
        private int _nextPlayerId = 10001;
        private readonly string _hostName = Guid.NewGuid().ToString("N"); // each stand-in starts empty: a server of its own
        private int _lastPlayerId;

        private static HashSet<string> BuildKnownMethods()
        {
            var set = new HashSet<string>(StringComparer.Ordinal);
            foreach (var group in KnownMethodList.Split(';'))
            {
                var i = group.IndexOf(':');
                var prefix = i < 0 ? "" : group.Substring(0, i + 1);
                foreach (var name in (i < 0 ? group : group.Substring(i + 1)).Split(',')) set.Add(prefix + name);
            }
            return set;
        }

        private string Rpc(string body, HttpListenerRequest request, HttpListenerResponse response)
        {
            JsonObject result;
            string method = null;
            JsonArray args = null;
            try
            {
                var req = JsonNode.Parse(body) as JsonObject;
                method = (string)req?["method"];
                args = req?["params"] as JsonArray ?? new JsonArray();
            }
            catch (Exception) { }
            if (method == null) result = Error(CannotParseJsonCode, "Cannot parse json");
            else if (!s_KnownMethods.Contains(method)) result = Error(MethodNotFoundCode, "Method not found: " + method);
            else result = Call(method, args, request);
            var code = result["code"] == null ? 0 : (int)result["code"];
            response.AddHeader("JsonRPC-Code", code.ToString());
            Console.WriteLine($"game-server:   rpc {method} -> code {code}");
            // What was sent and what came back, cut short.
            if (method != null && method != "Login") Console.WriteLine($"game-server:     sent {Short(args?.ToJsonString())}, answered {Short(result.ToJsonString())}");
            return result.ToJsonString();
        }

        private JsonObject Call(string method, JsonArray args, HttpListenerRequest request)
        {
            switch (method)
            {
                case "Login": return Login(args);
                case "UpdateUserProfile": return PlayerResult(CurrentPlayer(request));
                case "CreatSignature": return Signature();
                case "MailLogic:SyncMail": return WithTeamMails(SyncSysMail(args, request), args.Count > 5 ? args[5] : null, request);
                case "MailLogic:SyncSysMail": return SyncSysMail(args, request);
                case "MailLogic:ReceiveSysMailReward": return ReceiveSysMail(args, request, false);
                case "MailLogic:ReceiveAllSysMailReward": return ReceiveSysMail(args, request, true);
                case "MailLogic:SyncBattleReport": return SyncBattleReport();
                case "TutorialLogic:CompleteTutorialStage": return CompleteTutorialStage(args, request);
                case "TutorialLogic:SkipTutorialStage": return SkipTutorialStage(args, request);
                case "CalcBattleResult": return CalcBattleResult(args, request);
                case "MapLogic:RefreshMap": return RefreshMap(request);
                case "MapLogic:RecordAttackDrGhost": return RecordAttackDrGhost(args, request);
                case "GetPlayerInfo":
                {
                    var id = args.Count > 0 && int.TryParse(args[0]?.ToString(), out var v) ? v : 0;
                    if (!_players.TryGetValue(id, out var p)) return Error(UserNotExistCode, "user not exist");
                    var info = new JsonObject { ["id"] = id, ["UserAlias"] = p["UserAlias"]?.DeepClone(), ["Level"] = p["Level"]?.DeepClone(), ["UserAvatar"] = p["UserAvatar"]?.DeepClone() };
                    return new JsonObject { ["ServerTime"] = NowMs, ["#result"] = info };
                }
                // Each area's methods (stubs/GameServer/<Area>.cs); the others answer the server time alone.
                default: return ActivityRpc(method, args, request) ?? SocialRpc(method, args, request) ?? PvpRpc(method, args, request)
                    ?? WorldRpc(method, args, request) ?? AccountRpc(method, args, request) ?? HangarRpc(method, args, request)
                    ?? new JsonObject { ["ServerTime"] = NowMs };
            }
        }

        private JsonObject Login(JsonArray args)
        {
            var opts = args.Count > 0 ? args[0] as JsonObject : null;
            var session = opts?["session"]?.ToString();
            var device = args.Count > 1 ? args[1]?.ToString() : null;
            int id = 0;
            var account = session == null ? null : FindBySession(session);
            if (account != null) id = account.RoleId;
            else if (device != null) _devicePlayers.TryGetValue(device, out id);
            if (id == 0) id = _nextPlayerId++;
            if (device != null) _devicePlayers[device] = id;
            if (account != null && account.UserToken != null) _tokenPlayers[account.UserToken] = id;
            var player = GetOrCreatePlayer(id, account?.NickName);
            player["GameEtc"] ??= new JsonObject { ["RegVer"] = opts?["version"]?.ToString() }.ToJsonString(); // the version the player registered with
            player["FBT"] ??= new JsonArray(0, 0, 0); // until when each chat channel (world, team, friend) is muted: none
            _lastPlayerId = id;
            var result = PlayerResult(player);
            result["ServerRegion"] = "China";
            result["HostName"] = _hostName; // the client keeps its local data (mail…) per server
            result["WSCRConvId"] = "local-chatroom";
            result["WSClientIdPrefix"] = "local";
            result["WSServer"] = $"ws://127.0.0.1:{Port}/realtime";
            result["WSSign"] = Signature();
            return result;
        }

        private JsonObject GetOrCreatePlayer(int id, string name)
        {
            if (!_players.TryGetValue(id, out var p))
            {
                p = new JsonObject
                {
                    ["id"] = id, ["UserAlias"] = name ?? ("Pilot" + id), ["UserAvatar"] = "1", ["Level"] = 1, ["Exp"] = 0,
                    ["Gold"] = 1000, ["Diamond"] = 100, ["CreditDiamond"] = 0,
                    ["CreateAt"] = DateTime.UtcNow.AddHours(8).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    ["PilotAcademy"] = NewPilotAcademy(),
                };
                NewHangar(p);
                _players[id] = p;
                NewPlayerActivities(p);
            }
            return p;
        }

        // The caller is found by its AccessToken header, then its DeviceId header, then the last login.
        private JsonObject CurrentPlayer(HttpListenerRequest request)
        {
            var token = request.Headers["AccessToken"];
            var device = request.Headers["DeviceId"];
            if (!(token != null && _tokenPlayers.TryGetValue(token, out var id)) && !(device != null && _devicePlayers.TryGetValue(device, out id)))
                id = _lastPlayerId;
            return id == 0 ? null : GetOrCreatePlayer(id, null);
        }

        private static JsonObject PlayerResult(JsonObject player)
        {
            var result = player == null ? new JsonObject() : (JsonObject)player.DeepClone();
            result["ServerTime"] = NowMs;
            return result;
        }

        private static JsonObject Signature()
        {
            var t = Now;
            return new JsonObject { ["t"] = t, ["et"] = t + 86400, ["n"] = Guid.NewGuid().ToString("N"), ["s"] = "local-signature" };
        }

        // The request's i-th argument as text, or as a whole number (a flag as 1 or 0; 0 where missing).
        private static string Arg(JsonArray args, int i) => args.Count > i ? args[i]?.ToString() : null;
        private static int IntArg(JsonArray args, int i) => int.TryParse(Arg(args, i), out var v) ? v : args.Count > i && args[i] is JsonValue b && b.TryGetValue(out bool t) && t ? 1 : 0;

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
                var id = pair[0].StartsWith("R-") ? pair[0].Substring(2) : pair[0];
                var key = id == "gold" || id == "JB" ? "Gold" : id == "diamond" || id == "ZS" ? "Diamond" : null;
                if (key == null || pair.Length < 2) continue;
                player[key] = IntOf(player[key]) + int.Parse(pair[1]);
                if (!keys.Contains(key)) keys.Add(key);
            }
            return keys.ToArray();
        }

        // A number however it was made (parsed, or an int, long or double put here), or a numeric string.
        private static int IntOf(JsonNode node, int fallback = 0) =>
            node is JsonValue v && double.TryParse(v.ToJsonString().Trim('"'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (int)(long)d : fallback;

        private static string Short(string text) => text == null || text.Length <= 400 ? text : text.Substring(0, 400) + "…";

        private static JsonObject Error(int code, string msg) => new JsonObject { ["code"] = code, ["errorMsg"] = msg };
    }
}
