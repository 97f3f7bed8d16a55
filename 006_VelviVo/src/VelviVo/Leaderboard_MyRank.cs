/*
 * Builds the league ladder page: one MyRankItem per rank, from MaxRank down to 1, each placed at a
 * fixed vertical offset. On each bring-in it copies the player's medals into the model, refreshes
 * every row and scrolls to a target rank. The target is an explicit "focusRank" parameter, the
 * lowest stage with an unclaimed reward, or the player's own rank, in that order of priority.
 * After the scroll tween ends, a coroutine can run the row's league-change animation. A
 * "UserProfileUpdate" message re-runs the row refresh, and stage reward contexts call
 * FocusNextRewardItem after a claim.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Leaderboard_MyRank : AbstractPage<Leaderboard_MyRankModel>
    {
        [
        Labelname("_Cell"),
        Labelname("重置添加的杯数", "_140"),
        ]
        static public int RestMedalValue = 4800;
        /// <summary>
        /// These are the default row size and extra height. OnCreate and CalcRankItemAnchorPosY
        /// both read them, so changing either moves every row and every scroll target.
        /// </summary>
        public Vector2 cellSize = new Vector2(1490f, 900);                
        public float extraHeight = 100;

        public ScrollRect scrollRect;

        /// <summary>
        /// This is the scrollable content height used to turn a row offset into a normalized scroll
        /// position in Focus.
        /// </summary>
        public float totalHeight = 19900f;

        /// <summary>
        /// This is the row whose animation PlayAnim toggles. CheckAndFocus sets it, but not on the
        /// explicit "focusRank" path.
        /// </summary>
        private MyRankItem selfItem;

        /// 最高级
        private int MaxRank
        {
            get
            {
                return CfgDataCollection.GetRankEtcCfgData().MaxRank;
            }
        }

        /// <summary>
        /// Rows are added from MaxRank down, so list index 0 holds the highest rank and the last
        /// index holds rank 1. Rank 16 gets the taller background, which matches the extraHeight
        /// shift CalcRankItemAnchorPosY applies from rank 17.
        /// </summary>
        public override void OnCreate()
        {

            // This copies the static reset value into the bound model once, when the page is
            // created.
            StandardModel.ResetMedal = RestMedalValue;

            Collection<MyRankItem> model = StandardModel.MyRankItemList;
            for (int i = MaxRank; i > 0; i--)
            {
                MyRankItem item = new MyRankItem();
                item.SetUp(i, new Vector2(0, CalcRankItemAnchorPosY(i)));
                item.BgSize = i == 16 ? cellSize + new Vector2(0, extraHeight) : cellSize;
                model.Add(item);
            }
        }

        public override void OnBringIn()
        {
            // CurMedal is read before the rows refresh and the focus begins, so the bound value
            // matches the profile the rows use.
            StandardModel.CurMedal = UserProfile.Inst.Medal;
            CheckAndFocus();
            RefreshState();

            Messenger.AddListener("UserProfileUpdate", RefreshState);

            
        }

        public override void OnDismiss(bool destroyed)
        {
            if (!destroyed)
            {
                Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            }
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Each row recomputes its medal count and the state of each of its stage rewards from the
        /// current profile.
        /// </summary>
        private void RefreshState()
        {
            for (int i = 0; i < StandardModel.MyRankItemList.Count; ++i)
            {
                StandardModel.MyRankItemList.GetItem(i).RefreshState();
            }
        }

        private void CheckAndFocus()
        {
            // A pending focus request is consumed here. It overrides the reward and self focus and
            // skips the change animation.
            int _focusRank = Param.TryPopGet("focusRank", 0);
            if (_focusRank > 0)
            {
                Focus(_focusRank);
                return;
            }

            bool _leagueUpdate = Param.TryPopGet("leagueChanged", false);
            // The default is the last list entry, which is rank 1. It is kept when the player is
            // out of season and no league change was flagged.
            selfItem = StandardModel.MyRankItemList.GetItem(StandardModel.MyRankItemList.Count - 1);
            bool _inSeason = ProfileMgr.MedalProfile.IsInSeason() | _leagueUpdate;
            if (_inSeason)
            {
                Collection<MyRankItem> model = StandardModel.MyRankItemList;
                // IsMyCurrentRank also resets AnimEnable and recomputes Myself on every row it
                // visits before the match.
                for (int i = 0, _Count = model.Count; i < _Count; ++i)
                {
                    MyRankItem item = model.GetItem(i);
                    if (item.IsMyCurrentRank())
                    {
                        selfItem = item;
                        break;
                    }
                }
            }

            int _minHasRewardStage = ProfileMgr.MedalProfile.GetMinStageHasReward();
            int _focusIndex = 0;
            // A positive stage with a reward wins over the player's own rank. Either way the
            // change animation follows once the scroll finishes.
            if (_minHasRewardStage > 0)
            {
                _focusIndex = _minHasRewardStage;
                Focus(_focusIndex, () => { PlayLeagueRankChangeAnim(_leagueUpdate); });
            }
            else
            {
                _focusIndex = this.selfItem.Rank;
                Focus(_focusIndex, () => { PlayLeagueRankChangeAnim(_leagueUpdate); });
            }
        }

        /// <summary>
        /// This is called after a stage reward is claimed, to move to the next reward. It does
        /// nothing when no stage has a reward.
        /// </summary>
        public void FocusNextRewardItem()
        {
            int _minHasRewardStage = ProfileMgr.MedalProfile.GetMinStageHasReward();
            if(_minHasRewardStage > 0)
            {
                Focus(_minHasRewardStage);
            }
        }

        /// <summary>
        /// Worked example with the default values and rank 17: the offset is 16*900+100 = 14500.
        /// With a 1000-high viewport, p = 14500/18900 ≈ 0.77. Clamp01 keeps targets near the top
        /// inside 0..1, and 0 is the bottom of a Unity ScrollRect. The tween runs for 0.5 s.
        /// </summary>
        private void Focus(int rank, System.Action completeHandle = null)
        {
            //计算AnchorPosY
            float p = Mathf.Clamp01(CalcRankItemAnchorPosY(rank) / (totalHeight - scrollRect.viewport.Height()));
            scrollRect.DOVerticalNormalizedPos(p, 0.5f).OnComplete(() =>
            {
                if (completeHandle != null)
                {
                    completeHandle();
                }
            });
        }

        //计算滚动距离
        private float CalcRankItemAnchorPosY(int rank)
        {
            // Rank 1 sits at 0, and each higher rank adds one cell height. Ranks from 17 up also
            // add extraHeight to clear the taller rank-16 row.
            float posY = (rank - 1) * cellSize.y;
            if(rank >= 17)
            {
                posY += extraHeight;
            }
            return posY;
        }

        private void PlayLeagueRankChangeAnim(bool leagueUpdate)
        {
            // StartCoroutine fails on an inactive object, so the animation is skipped if the page
            // was hidden during the scroll tween.
            if(isActiveAndEnabled)
            {
                StartCoroutine(PlayAnim(leagueUpdate));
            }
            
        }

        /// <summary>
        /// When animEnable is true, this waits one second and then waits out any Level3 instance.
        /// It then enables the self row's animation for five seconds and turns it off again. When
        /// animEnable is false, it only waits one frame.
        /// </summary>
        IEnumerator PlayAnim(bool animEnable)
        {
            yield return Yielders.EndOfFrame;
            if (animEnable)
            {
                yield return Yielders.GetWaitForSeconds(1);
                while (MonoSingleton<Level3>.Exist())
                {
                    yield return Yielders.EndOfFrame;
                }
                if (this.selfItem != null)
                {
                    this.selfItem.AnimEnable = true;
                }
                yield return new WaitForSeconds(5);
                if (this.selfItem != null)
                {
                    this.selfItem.AnimEnable = false;
                }
            }
        }
    }

    /// <summary>
    /// This is the bound data for the ladder page. Values go through observable properties, and the
    /// two lists are exposed read-only so rows can be added but not replaced.
    /// </summary>
    public class Leaderboard_MyRankModel : AbstractModel
    {
        IntProperty _privateResetMedalProperty = new IntProperty();

        Vector2Property _privateProgressSizeProperty = new Vector2Property();
        Vector2Property _privateCurMedalPosProperty = new Vector2Property();
        IntProperty _privateCurMedalProperty = new IntProperty();

        Collection<MyRankItem> _privateMyRankItemList = new Collection<MyRankItem>();

        Collection<LeagueMedalLadderContext> _privateMedalLadderList = new Collection<LeagueMedalLadderContext>();

        public Leaderboard_MyRankModel(AbstractPage basePage) : base(basePage) { }

        public int ResetMedal
        {
            get
            {
                return _privateResetMedalProperty.GetValue();
            }
            set
            {
                this._privateResetMedalProperty.SetValue(value);
            }
        }

        public Vector2 ProgressSize
        {
            get
            {
                return _privateProgressSizeProperty.GetValue();
            }
            set
            {
                this._privateProgressSizeProperty.SetValue(value);
            }
        }
        public Vector2 CurMedalPos
        {
            get
            {
                return _privateCurMedalPosProperty.GetValue();
            }
            set
            {
                this._privateCurMedalPosProperty.SetValue(value);
            }
        }
        public int CurMedal
        {
            get
            {
                return _privateCurMedalProperty.GetValue();
            }
            set
            {
                this._privateCurMedalProperty.SetValue(value);
            }
        }

        public Collection<MyRankItem> MyRankItemList
        {
            get
            {
                return _privateMyRankItemList;
            }
        }

        public Collection<LeagueMedalLadderContext> MedalLadderList
        {
            get
            {
                return _privateMedalLadderList;
            }
        }
    }
}
