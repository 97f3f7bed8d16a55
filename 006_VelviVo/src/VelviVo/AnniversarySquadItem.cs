/*
 * A list entry for one squad that the player can apply to join. Before any request, it checks that
 * the event config is open, that this squad's apply list is under 5, and that the player's
 * application count is under 10, showing a tip when a limit is hit. It then sends a blocking join
 * request and handles two server error codes by showing a tip and updating local state. Any other
 * response, including other error codes, reaches the approval check.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public partial class AnniversarySquadItem : UIBinding.ItemContext
    {
        [BindProperty(typeof(UI_Int))]
        public int SquadId { get; set; }
        [BindProperty(typeof(UI_String))]
        public string Name { get; set; }
        [BindProperty(typeof(UI_String))]
        public string Count { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsAlreadyApply { get; set; }
        /// <summary>
        /// Compared with 5 before sending a request; the "ApplyIsMax" error sets it to that limit.
        /// </summary>
        public int ApplyListCnt;
        /// <summary>
        /// Only the value 1 produces the waiting-for-approval tip after a request.
        /// </summary>
        public int TeamApproval;

        public void OnTapJoin()
        {
            if (!CfgDataCollection.GetAnniversaryManualCfgData().IsOpen())
            {
                return;
            }
            if (ApplyListCnt >= 5)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("MaxApplicationTip");
                return;
            }
            // A profile-wide count, so this limit applies across all squads and not just this one.
            if (ProfileMgr.AnniversaryEventProfile.ApplyCnt >= 10)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("DailyMaxApplicationTip");
                return;
            }
            Client.BlockedRequest("AnniversaryEventLogic:JoinAnniversarySquad", SquadId).OnRequestSuccess((JsonRPCResult t) =>
            {
                if (t.ContainsKey("ErrorCode"))
                {
                    var errorCode = t["ErrorCode"].ToString();
                    switch (errorCode)
                    {
                        case "SquadIsFull":
                            MonoSingletonAC<TipsMgr>.Inst.Create("GroupFullMemberTip");
                            // Marks the displayed count as full without waiting for a refresh from
                            // the server.
                            Count = "4/4";
                            return;
                        case "ApplyIsMax":
                            // After this, later taps stop at the local limit check and send no
                            // request.
                            ApplyListCnt = 5;
                            MonoSingletonAC<TipsMgr>.Inst.Create("MaxApplicationTip");
                            return;
                    }
                }
                // Also reached when the response has an error code other than the two handled
                // above.
                if (TeamApproval == 1)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("WaitingForApproveTip");
                }
            });
        }
    }
}
