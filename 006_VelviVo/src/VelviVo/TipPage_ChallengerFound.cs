/*
 * Announces challengers one at a time with a panel that slides in, holds and slides back. On
 * appearing it takes a list of ids from the parameters and requests the challengers' data, and
 * with no ids or an empty reply it hides at once. For each reply entry the coroutine records the
 * challenger in the local profile and binds name, avatar and season rank icon. It then animates
 * BgPos from FromPos to ToPos and back, and the page hides after the last entry.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 挑战者
    /// </summary>
    public class TipPage_ChallengerFound : AbstractPage
    {
        [Property]
        public string UserAlias { get; set; }

        [Property]
        public string Avatar { get; set; }

        [Property]
        public string SeasonRank { get; set; }

        [Property]
        public Vector2 BgPos { get; set; }

        /// <summary>
        /// Slide positions and times in seconds. OnDismiss resets BgPos to FromPos when the page is
        /// not destroyed, so the next show starts there.
        /// </summary>
        public Vector2 FromPos = new Vector2(-348f, 20f);
        public Vector2 ToPos = new Vector2(-348f, -200f);
        public float MoveTime = 0.5f;
        public float SustainTime = 0.5f;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            List<int> idList = Param.TryPopGet("idList", (List<int>)null);
            if (idList != null && idList.Count > 0)
            {
                ProfileMgr.AirbaseProfile.GetChallengers(idList)
                    .OnRequestSuccess(ShowChallengers);
            }
            else
            {
                Hide(false);
            }
        }
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            if (!destroyed)
            {
                BgPos = FromPos;
            }
        }

        private void ShowChallengers(IDictionary<string, object> dataDic)
        {
            List<object> list = DataUtil.TryGetList(dataDic, "Challengers");
            if (list != null && list.Count > 0)
            {
                StartCoroutine(ShowChallengers(list));
            }
            else
            {
                Hide(false);
            }
        }

        IEnumerator ShowChallengers(List<object> list)
        {
            foreach (var data in list)
            {
                // Entries that are not dictionaries are skipped with no animation.
                if (data is Dictionary<string, object> dic)
                {
                    int playerId = dic.TryGetInt("PlayerId");
                    ProfileMgr.LocalUserProfile.StoreChallenger(playerId);

                    UserAlias = dic.TryGetString("UserAlias");
                    Avatar = UIDataUtils.GetAvatarSprite(dic.TryGetString("UserAvatar"));
                    int seasonScore = dic.TryGetInt("SeasonScore");
                    CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(seasonScore, out int rank);
                    SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(rank);

                    // Each challenger takes MoveTime twice plus SustainTime, which is 1.5 s with
                    // the defaults.
                    yield return DOTween.To(() => FromPos, x => BgPos = x, ToPos, MoveTime).WaitForCompletion();
                    yield return Yielders.GetWaitForSeconds(SustainTime);
                    yield return DOTween.To(() => ToPos, x => BgPos = x, FromPos, MoveTime).WaitForCompletion();
                }
            }
            Hide(false);
        }
    }
}
