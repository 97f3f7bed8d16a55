/*
 * Tracks a seven-day sign-in reward track from server data. LoadProfile reads a claimed-day
 * bitmask, the last sign time and the reached day count. GetReceiveDay combines these with the
 * server clock and the user's time-zone offset to rate each day, and HasReward counts the
 * claimable days. SelvabexSign and ReceiveSelvabexSignInReward only send requests; they never
 * touch the local fields, which change only on the next LoadProfile.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Base;
using Dravinix.OneSDK;

namespace Dravinix
{
public class SelvabexSignInRewardProfile : IProfile {

    /// <summary>
    /// Bitmask of claimed days: bit n set means day n was received, so claiming days 1 and 3 gives
    /// 2 + 8 = 10.
    /// </summary>
    private int _rcv;
    private double _lastLoginTime;
    public int _day { get; private set;}

    public void LoadProfile(Dictionary<string, object> dict) {
        // Fields are reset before parsing, so a null dictionary leaves all three at zero, and an
        // exception is swallowed after keeping whatever was read before it.
        _rcv = 0;
        _day = 0;
        _lastLoginTime = 0;
        try{
            if(dict != null){
                _rcv = DataUtil.TryGetInt(dict, "rcv", 0);
                _lastLoginTime = DataUtil.TryGetDouble(dict, "tm", 0);
                _day = DataUtil.TryGetInt(dict, "day", 0);
            }
        }catch (Exception) {
        }
        return;
    }

    public bool GetCurrentDayHasSign(){
        return TimeUtil.IsSameDay(MonoSingleton<TimeManager>.Inst.ServerTimestamp, _lastLoginTime, Singleton<UserProfile>.Inst.Zoom);
    }

    public int GetSignDay(){
        return _day;
    }

    public RewardTaskState GetReceiveDay(int day){
        // Once all seven days are reached, a player who has not signed today sees every day as not
        // finished, including days already claimed.
        if(_day == 7 && !GetCurrentDayHasSign()){
            return RewardTaskState.NOT_FINISH;
        }
        if((_rcv & (1 << day)) != 0){
            return RewardTaskState.RECEIVED;
        }
        // A reached day counts as claimable only when SelvabexGameCenterPrivilege.FromGameCenter is
        // true.
        if(_day >= day && SelvabexGameCenterPrivilege.FromGameCenter){
            return RewardTaskState.FINISH_NOT_RECEIVED;
        }
        return RewardTaskState.NOT_FINISH;
    }

    public int HasReward(){
        int ret = 0;
        for(int j = 1; j <= 7; j++){
            if(GetReceiveDay(j) == RewardTaskState.FINISH_NOT_RECEIVED){
                ret += 1;
            }
        }
        return ret;
    }

    public void ReceiveSelvabexSignInReward(int dayIdx, Action onSuccess = null)
    { 
        // The day's reward string is checked first, and the server request is sent only from the
        // callback that CheckExceedBeforeAdds invokes; on success onSuccess runs before the
        // analytics event.
        VelviVo.PageHepler.CheckExceedBeforeAdds(CfgDataCollection.GetSelvabexSignInRewardCfgData().GetRewardStr(dayIdx), 
        () => 
        {
            Client.BlockedRequest("OALogic:ReceiveSelvabexSignInReward", dayIdx)
            .OnRequestCompleted(t =>
            {
                if (t != null && t.Success){
                    onSuccess?.Invoke();
                    GA.GameAnalysis.GA_SelvabexSignReward(dayIdx);
                }
            });
        }, ResAddType.Receive, false);
    }
    
    public void SelvabexSign(Action onSuccess = null)
    { 
        Client.BlockedRequest("OALogic:SelvabexSign")
        .OnRequestCompleted(t =>
        {
            if (t != null && t.Success){
                onSuccess?.Invoke();
            }
        });
    }
}
}
