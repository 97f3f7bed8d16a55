/*
 * Task row for the egg-plane battle tasks: receiving sends a blocked "EggPlaneLogic:ReceiveTask"
 * request with the row's PositionIndex, and the analytics event is logged only after it completes.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class EggPlaneTaskItem : AnniversaryRankTaskItem
    {
        protected override async void Receive()
        {
            await Client.BlockedRequest("EggPlaneLogic:ReceiveTask", PositionIndex);
            GA.GameAnalysis.GA_EggPlane_Battle_Task(Config);
        }
    }
}
