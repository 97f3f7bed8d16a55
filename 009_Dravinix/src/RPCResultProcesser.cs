/*
 * Post-processes every RPC result in a fixed order. Process first syncs the server clock when the
 * result carries ServerTime. ProcessError then decides whether a failure is ignored, shown as a
 * tip or logged. Finally ImportDataHandler receives the result whether it succeeded or not. Both
 * handlers are set through Init.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Dravinix;

public static class RPCResultProcesser
{
    private static List<PropertyInfo> ProfilePropertyInfos;
    private static Action<string> OnProcessErrorTipsHandler;
    private static Action<JsonRPCResult> ImportDataHandler;

    public static void Init(Action<JsonRPCResult> importDataHandler, Action<string> onProcessErrorTipsHandler)
    {
        OnProcessErrorTipsHandler = onProcessErrorTipsHandler;
        ImportDataHandler         = importDataHandler;
    }

    private static void ProcessError(JsonRPCParam rpcParam, JsonRPCResult result)
    {
        if (result.Success)
            return;

        var code = result.Code;
        switch (code)
        {
            case RPCCode.RequestTooFrequently:
            case RPCCode.SeasonReset:
            case RPCCode.SendTicketOverLimit:
            case RPCCode.SendTicketError:
            case RPCCode.AlreadyRealNameRegister:
            case RPCCode.AlreadyDonatFull:
            case RPCCode.AlreadyProcessed:
            case RPCCode.AlreadyInPendingList:
            case RPCCode.InTeamBlackList:
            case RPCCode.TeamNameAlreadyExist:
            case RPCCode.AlreadyReportUser:
                return;

            case RPCCode.TeamFull:
                OnProcessErrorTipsHandler.Invoke("JoinTeamFailed_3");
                return;

            case RPCCode.AlreadyJoinOtherTeam:
                OnProcessErrorTipsHandler.Invoke("JoinTeamFailed_7");
                return;
        }

        // Region errors and code 400, which connection failures are mapped to, return without
        // logging.
        if (result.Code == RPCCode.RegionInvalidCode || result.Code == 400)
        {
            return;
        }

        if (result.Code >= 400 && result.Code <= 505)
        {
            //网络错误
            return;
        }
        // Example: NotInTeam (-50101) matches no case above and lies outside 400–505, so this logs
        // "-50101 : " plus ErrorMsg.
        Debug.LogError(result.Code + " : " + result.ErrorMsg);
        return;
    }

    public static void Process(JsonRPCParam rpcParam, JsonRPCResult result)
    {
        object time;
        if (result.TryGetValue("ServerTime", out time))
        {
            // The boxed value is cast straight to long, so ServerTime must have been parsed as a
            // long.
            TimeManager.Inst.ResetServerTime((long)time);
        }

        ProcessError(rpcParam, result);
        ImportDataHandler?.Invoke(result);
    }
}
