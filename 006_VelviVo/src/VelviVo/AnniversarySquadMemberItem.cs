/*
 * A slot in a squad member list, showing one player's avatar, name, level and captain or self
 * flags. Tapping a slot of another player opens a leaderboard bubble carrying that player's name,
 * id and team id. The invite tap, used only while the event config is open, opens the invite pop
 * page for squad sharing.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public partial class AnniversarySquadMemberItem : UIBinding.ItemContext
    {
        [BindProperty(typeof(UI_Bool))]
        public bool PlayerExist { get; set; }
        [BindProperty(typeof(UI_String))]
        public string Avatar { get; set; }
        [BindProperty(typeof(UI_String))]
        public string Name { get; set; }
        [BindProperty(typeof(UI_Int))]
        public int Level { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsCaptain { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsMe { get; set; }
        /// <summary>
        /// Compared with the local user's id, so the player's own slot ignores taps.
        /// </summary>
        public int playerId;
        public int teamId;

        public void OnTapClick()
        {
            if (playerId != Singleton<UserProfile>.Inst.id)
            {
                // The bubble receives the chat-info pop page name, and the tip offset is left at
                // zero.
                PageParam pageParam = PageParam.Hash(
                          "alias", Name,
                  "playerId", playerId,
                  "teamId", teamId,
                  "ppName", nameof(PopPage_ChatInfo),
                  "posOffset", Vector2.zero //tip弹出按钮的偏移位置
                );

                MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.Left, pageParam);
            }
        }

        public void OnTapInvite()
        {
            // When the event is closed, the tap does nothing and shows no tip.
            if (!CfgDataCollection.GetAnniversaryManualCfgData().IsOpen())
            {
                return;
            }
            PageMgr.ShowPopPage(nameof(PopPage_InvitePilot), PageParam.Hash("shareType", PopPage_InvitePilot.AnniversarySquad));
        }
    }
}
