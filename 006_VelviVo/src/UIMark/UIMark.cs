/*
 * Declares fixed custom mark ids, the IMark contract with its handler delegate, and a flag enum of
 * refresh triggers. An IMark is identified by an id plus main and sub keys, and it is activated
 * with a typed value and a status. The refresh values are distinct powers of two, so they can be
 * combined: UpdatePerSec | SysMailUpdate gives 9.
 */
using System;
using UnityEngine;

namespace UIMark
{
    public enum CusMarkId
    {
        FriendApply = 0,
        FestivalGift = 1,
        FestivalPush = 2,
        UsualPush = 3,
        NewPlayerGift = 4,
        DailyStoreGift = 5,
        CheckGroupPage = 6,
        CheckFriendPage = 7,
        CheckTeamPage = 8,
        PilotExchange = 9,
        MainBpProp = 10,
        SubBpProp = 11,
        NewSeasonManual = 12,
        SettingCustom = 13,
    }

    public interface IMark
    {
        ConstMark Id { get; }
        string MainKey { get; }
        string SubKey { get; }
        bool ActiveTip<T>(T val, MarkStatus status = MarkStatus.Default);
        void DeActiveTip();
        bool IsActive { get; }
        void ChangeSize(Vector2 size);
    }

    public delegate void MarkHandler(IMark mark);

    [Flags]
    public enum MarkRefreshTyp
    {
        UpdatePerSec = 1,
        UserProfileUpdate = 2,
        GameDataUpdate = 4,
        SysMailUpdate = 8,
        TeamMailUpdate = 16,
        BattleReportUpdate = 32,
        ConvMsgUpdate = 64,
        AirbaseProfileUpdate = 128,
    }
}
