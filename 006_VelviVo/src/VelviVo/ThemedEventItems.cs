/*
 * Theme-event subclasses of the anniversary rank list items. The task item claims its reward with
 * a blocking server request for its position and logs analytics only after that call finishes. The
 * rank description item shows a two-line localized score bubble.
 */
using System;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using static UIBinding.UIBindingHelper;

namespace VelviVo
{
    public class ThemedEventTaskItem : AnniversaryRankTaskItem
    {
        protected async override void Receive()
        {
            await Client.BlockedRequest("ThemedEventLogic:ReceiveTaskReward", PositionIndex);
            GA.GameAnalysis.GA_ThemedEvent_Task(Config);
        }
    }
    public class ThemedEventRankDescItem : AnniversaryRankDescItem
    {
        protected void OnTapScore()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("OARewardBubble", BubbleDirection.Up, PageParam.Hash(
                "content", LanguageManager.GetValue("NewVersionBattleScore") + '\n' + LanguageManager.GetValue("NewVersionBattleScore_Des")));
        }
    }
}
