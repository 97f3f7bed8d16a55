/*
 * Shows the season-change page, which compares the level reached with last season's best score
 * against the level reached with this season's best score, then plays a staged reveal. OnCreate
 * caches the lastRank rect and its layout position. OnBringIn fills all bound text and icons and
 * records season data. OnFinishBringIn then builds a DOTween sequence that hides everything and
 * fades it back in piece by piece. _isInAnim is true while that sequence runs, and OnTapClose
 * ignores taps until it clears. OnSeasonChangedFinish is static so the reward page can reuse the
 * same exit routing.
 */
using Aot;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;
using System;
using DG.Tweening;

namespace VelviVo
{
    public partial class AirBaseSeasonLevelChangedPage : AbstractPage
    {
        [UIProperty] public partial string SeasonTitle { get; set; }
        [UIProperty] public partial string SeasonId { get; set; }
        [UIProperty] public partial string ForwardLevelIcon { get; set; }
        [UIProperty] public partial string ForwardLevel { get; set; }
        [UIProperty] public partial string ForwardLevelProgress { get; set; }

        [UIProperty] public partial string CurLevelIcon { get; set; }
        [UIProperty] public partial string CurLevel { get; set; }
        [UIProperty] public partial string CurLevelProgress { get; set; }

        public CanvasGroup lastRank;
        public CanvasGroup curRank;
        public CanvasGroup arrow;
        public CanvasGroup tip;
        public CanvasGroup tapToContinue;

        public float fadeTime = 0.2f;
        public float lastRankMoveTime = 0.5f;
        public float intervalTime = 0.5f;

        private int _endSeasonId = 0;

        /// <summary>
        /// Rebuilt on every OnFinishBringIn.
        /// </summary>
        private Sequence _seq;
        private RectTransform _lastRankRectTrans;
        private Vector2 _lastRankInitPos;

        private bool _isInAnim = false;

        public override void OnCreate()
        {
            // The cast needs lastRank to sit on a RectTransform. Caching it lets the sequence move
            // it to x 0 and slide it back.
            _lastRankRectTrans = (RectTransform)lastRank.transform;
            // This layout position is the target of the slide-in tween, so it must be read before
            // any animation moves the element.
            _lastRankInitPos = _lastRankRectTrans.anchoredPosition;
        }

        public override void OnBringIn()
        {
            SeasonTitle = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetAirBaseSeasonName(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId));
            SeasonId = LocalizeUtils.GetAirBaseSeasonNumber(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);

            // FillCurCfgData also saves the current level to LocalUserProfile, so it runs before
            // the recorded season data is rewritten below.
            FillCurCfgData();
            FillForwardCfgData();

            //按照当前数据重写记录赛季数据
            ProfileMgr.AirbaseSeasonProfile.RecordAirBase();
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();

            try
            {
                _isInAnim = true;

                _seq = DOTween.Sequence();
                // OnStart runs when the sequence first plays. It resets everything before the
                // first tween: last rank at scale 1.2 shrinks to 1, current rank at 0.8 grows to
                // 1, and lastRank jumps to x 0 while keeping its y.
                _seq.OnStart(() => {
                    lastRank.alpha = 0f;
                    lastRank.transform.localScale = Vector3.one * 1.2f;

                    curRank.alpha = 0f;
                    curRank.transform.localScale = Vector3.one * 0.8f;

                    arrow.alpha = 0f;
                    tip.alpha = 0f;

                    tapToContinue.alpha = 0f;

                    _lastRankRectTrans.anchoredPosition = new Vector2(0, _lastRankInitPos.y);
                });

                //等级展示动画开始
                _seq.Append(lastRank.DOFade(1f, fadeTime));
                // Join runs the scale at the same time as the fade instead of after it.
                _seq.Join(lastRank.transform.DOScale(1f, fadeTime));
                _seq.Append(_lastRankRectTrans.DOAnchorPosX(_lastRankInitPos.x, lastRankMoveTime));
                _seq.AppendInterval(intervalTime);

                _seq.Append(arrow.DOFade(1f, fadeTime));
                _seq.AppendInterval(intervalTime);

                _seq.Append(curRank.DOFade(1f, fadeTime));
                _seq.Join(curRank.transform.DOScale(1f, fadeTime));
                _seq.AppendInterval(intervalTime);

                _seq.Append(tip.DOFade(1f, fadeTime));
                _seq.AppendInterval(intervalTime);

                // With the default times, tapToContinue finishes at 3.5 s: 0.2 + 0.5 + 0.5 for the
                // last rank, then 0.2 + 0.5 per arrow, current rank and tip, then 0.2.
                _seq.Append(tapToContinue.DOFade(1f, fadeTime));

                _seq.OnComplete(() => {
                    _isInAnim = false;
                });
            }
            catch (Exception)
            {
                // If building the sequence throws, the flag is cleared so taps can still close the
                // page.
                _isInAnim = false;
            }
        }

        private void FillCurCfgData()
        {
            // GetProgress maps this season's best score to a level index. That index drives the
            // title, the icon and the value saved for ServerSeasonId.
            int scoreNum = ProfileMgr.AirbaseProfile.SeasonMaxScore;
            CurLevelProgress = scoreNum.ToString();

            int levelInStage;
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(scoreNum, out levelInStage);
            CurLevel = LocalizeUtils.GetAirBaseLevelTitle(levelInStage);
            CurLevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(levelInStage);

            ProfileMgr.LocalUserProfile.SetAirBaseSeasonLevel(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId, levelInStage);
        }

        private void FillForwardCfgData()
        {
            // Same mapping as FillCurCfgData, using last season's best score, but nothing is
            // saved.
            ForwardLevelProgress = ProfileMgr.AirbaseProfile.LastSeasonMaxScore.ToString();

            int lastLevelInStage;
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(ProfileMgr.AirbaseProfile.LastSeasonMaxScore, out lastLevelInStage);
            ForwardLevel = LocalizeUtils.GetAirBaseLevelTitle(lastLevelInStage);
            ForwardLevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(lastLevelInStage);
        }

        protected override void OnTapClose()
        {
            // Taps are swallowed until the reveal sequence completes.
            if (_isInAnim)
            {
                return;
            }

            OnSeasonChangedFinish();
        }

        /// <summary>
        /// Routing order: an open AirbaseOtherPage goes back first, otherwise an open
        /// AirbaseEnemyPage. Only if neither exists does the view state apply: Level0 shows the
        /// star manual page, Level1 and Level2 both go to level 2, and other states do nothing.
        /// </summary>
        public static void OnSeasonChangedFinish()
        {
            var otherPage = PageMgr.GetExistedPage<AirbaseOtherPage>();
            if (otherPage != null)
            {
                otherPage.OnTapBack();
                return;
            }

            var playerPage = PageMgr.GetExistedPage<AirbaseEnemyPage>();
            if (playerPage != null)
            {
                playerPage.OnTapBack();
                return;
            }

            switch (AirbaseEnv.ViewState)
            {
                case AirbaseViewState.Level0:

                    PageMgr.ShowBasePage<AirBaseStarManualPage>();
                    break;
                case AirbaseViewState.Level1:
                case AirbaseViewState.Level2:
                    MonoSingleton<AirbaseEnv>.Inst.GoToLevel2();
                    break;
                default:
                    break;
            }
        }
    }
}
