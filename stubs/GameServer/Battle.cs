// Battle part of the game-server stand-in: the tutorial stages the client completes or skips, kept in the player's
// "TutorialStage" JSON string ({"StageName":1}), and the battle results the client posts, kept per player and
// answered from what was sent. The first battle result of a player completes the "Start" stage.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int BadBattleResultCode = -99993;
        private readonly Dictionary<int, List<JsonObject>> _battleResults = new Dictionary<int, List<JsonObject>>();

        // TutorialLogic:CompleteTutorialStage(stage, step): step "1" completes the stage, others mark it waiting (0).
        private JsonObject CompleteTutorialStage(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            var stage = args.Count > 0 ? args[0]?.ToString() : null;
            if (player == null || string.IsNullOrEmpty(stage)) return Error(UserNotExistCode, "user not exist");
            SetTutorialStage(player, stage, args.Count > 1 && args[1]?.ToString() != "1" ? 0 : 1);
            return TutorialResult(player);
        }

        // TutorialLogic:SkipTutorialStage([stages]): each stage counts as complete.
        private JsonObject SkipTutorialStage(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            foreach (var arg in args)
                if (arg is JsonArray stages) foreach (var s in stages) SetTutorialStage(player, s?.ToString(), 1);
                else SetTutorialStage(player, arg?.ToString(), 1);
            return TutorialResult(player);
        }

        // CalcBattleResult(json, nonce, sign) / CalcPhotonBattleResult(content, resultId, sign): the battle status
        // the client sends is kept; the answer is the player's profile with the result's type and stage.
        private JsonObject CalcBattleResult(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            JsonObject status;
            try { status = JsonNode.Parse(args.Count > 0 ? args[0]?.ToString() ?? "" : "") as JsonObject; }
            catch (Exception) { status = null; }
            if (status == null) return Error(BadBattleResultCode, "bad battle result");
            var id = (int)player["id"];
            if (!_battleResults.TryGetValue(id, out var list)) _battleResults[id] = list = new List<JsonObject>();
            list.Add(status);
            if (list.Count == 1) SetTutorialStage(player, "Start", 1);
            Console.WriteLine($"game-server:   battle result {list.Count} of player {id}: {status.ToJsonString()}");
            var result = PlayerResult(player);
            foreach (var key in new[] { "ResType", "GameMode", "Stage" })
                if (status[key] != null) result[key] = status[key].DeepClone();
            return result;
        }

        private static void SetTutorialStage(JsonObject player, string stage, int state)
        {
            if (string.IsNullOrEmpty(stage)) return;
            JsonObject stages;
            try { stages = JsonNode.Parse(player["TutorialStage"]?.ToString() ?? "{}") as JsonObject ?? new JsonObject(); }
            catch (Exception) { stages = new JsonObject(); }
            if (state == 0 && (int?)stages[stage] == 1) return;
            stages[stage] = state;
            player["TutorialStage"] = stages.ToJsonString();
        }

        private static JsonObject TutorialResult(JsonObject player) =>
            new JsonObject { ["ServerTime"] = NowMs, ["TutorialStage"] = player["TutorialStage"]?.DeepClone() };
    }
}
