/*
 * Shows a battle-activity stage reward as a bubble. On bring-in and on refresh it reads its
 * parameters, looks up the stage's reward icon and amount, and asks the game mode's profile for
 * the reward status. An achieved reward sets State 1 and a claim tip; tapping it then claims
 * through the same profile and runs the one-shot handle. Every tap hides the bubble. The bubble
 * also sets the bubble manager's per-frame check flag from its parameters and resets it on
 * dismiss.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    public class BattleActStageRwdBubble : AbstractBubble
    {
        private GameMode gameMode = GameMode.None;
        private int stage;
        private System.Action handle;

        [Bindable] public string Icon { get; set; }
        [Bindable] public bool Maskable { get; set; }
        [Bindable] public int Amount { get; set; }
        [Bindable] public int State { get; set; }
        [Bindable] public string Tip { get; set; }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            Refresh();
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            Refresh();
        }

        void Refresh()
        {
            // Set from the hasReward parameter; OnDismiss puts it back to false if the manager
            // still exists.
            MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = Param.TryPopGet<bool>("hasReward", false);
            Tip = Param.TryPopGet<string>("tip", string.Empty);
            gameMode = Param.TryPopGet<GameMode>("gameMode", GameMode.None);
            stage = Param.TryPopGet<int>("stage", 0);
            Maskable = Param.TryPopGet<bool>("mask", false);
            handle = Param.TryPopGet<System.Action>("handle", null);
            // With GameMode.None only the tip, mask, stage and handle are updated; the icon,
            // amount and State keep their earlier values.
            if (gameMode != GameMode.None)
            {
                var record = CfgDataCollection.GetBattleActivityEtcRwdCfgData()
                    .GetStageRewardDetail(gameMode.ToString(), stage);
                Icon = UIDataUtils.GetRewardIcon(record);
                Amount = record.amount;

                StageRewardStatus status = StageRewardStatus.NotAchieve;
                // Two modes have their own profiles; every other mode goes through its record in
                // the limited-time activity profile.
                switch (gameMode)
                {
                    case GameMode.ColSato:
                        status = ProfileMgr.GM_ColSatoProfile.GetStageRewardStatus(stage);
                        break;
                    case GameMode.LtGenVictor:
                        status = ProfileMgr.GM_LtGenVictorProfile.GetStageRewardStatus(stage);
                        break;
                    default:
                        status = ProfileMgr.LimitedTimeActivityProfile.GetRecord(gameMode)
                            .GetStageRewardStatus(stage);
                        break;
                }

                if (status == StageRewardStatus.Achieved)
                {
                    State = 1;
                    Tip = LanguageManager.GetValue("ClickToReceive");
                }
                else
                {
                    State = 0;
                    // Unclaimed stages show the win text with the stage number appended, e.g.
                    // stage 5 gives that text followed by "5".
                    Tip = LanguageManager.GetValue("WinField") + stage;
                }
            }
        }

        public override void PlaceArrowAndBody()
        {
            transform.position = Param.TryPopGet<Vector3>("wPos", Vector3.zero);
        }

        public override void OnDismiss(bool destroyed)
        {
            if (MonoSingletonAC<BubbleManager>.Exist())
            {
                MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = false;
            }

            base.OnDismiss(destroyed);
        }

        public void OnTapSelf()
        {
            // Only an achieved reward is claimed; in every other state the tap just hides the
            // bubble.
            if (State == 1)
            {
                switch (gameMode)
                {
                    case GameMode.ColSato:
                        ProfileMgr.GM_ColSatoProfile.ReceiveStageReward(stage);
                        break;
                    case GameMode.LtGenVictor:
                        ProfileMgr.GM_LtGenVictorProfile.ReceiveStageReward(stage);
                        break;
                    default:
                        ProfileMgr.LimitedTimeActivityProfile.GetRecord(gameMode)?.ReceiveStageReward(stage);
                        break;
                }

                if (handle != null)
                {
                    handle();
                    // Cleared after the call, so a given handle runs at most once until Refresh
                    // supplies a new one.
                    handle = null;
                }
            }

            Hide(false);
        }
    }
}
