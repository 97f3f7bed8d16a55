/*
 * Shows a pop-up that animates the player's rank changing from a previous level to the current
 * one. OnBringIn reads both levels from the page parameters, starts PlayAnim, then fills the rank
 * names and icons. PlayAnim slides the old badge out and the new one in while cross-fading them,
 * all through the bound properties below. When the sequence finishes it shows the medal and sets
 * the up or down effect and sound. OnDismiss kills an unfinished sequence and clears the effect so
 * the next open starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;

using Dravinix;
using UGUIFrameWork.UIData;
using UGUIFrameWork;
using UIBinding;
using DG.Tweening;

namespace VelviVo
{
    public class PopPage_RankChange : AbstractPage
    {
        /// <summary>
        /// Duration is the length in seconds of each of the four tweens, which all run together;
        /// MoveDistance is the vertical offset the badges travel.
        /// </summary>
        [Header("动画参数")]
        public float Duration = 0.2f;
        public float MoveDistance = 200f;

        /// <summary>
        /// Holds the running sequence; OnKill sets it back to null, so null means there is nothing
        /// left to stop.
        /// </summary>
        Sequence _sequence;
        
        /// <summary>
        /// Each public property reads and writes its private Property field, so every value the
        /// page shows lives in these fields.
        /// </summary>
        private readonly BoolProperty _privateSilenceProperty= new BoolProperty();
		public bool Silence { get => _privateSilenceProperty.GetValue(); set => _privateSilenceProperty.SetValue(value); }

		private readonly BoolProperty _privateIsLevelUpProperty= new BoolProperty();
		public bool IsLevelUp { get => _privateIsLevelUpProperty.GetValue(); set => _privateIsLevelUpProperty.SetValue(value); }

		private readonly Property<string> _privateOldLevelIconProperty= new ();
		public string OldLevelIcon { get => _privateOldLevelIconProperty.GetValue(); set => _privateOldLevelIconProperty.SetValue(value); }

		private readonly FloatProperty _privateOldAlphaProperty= new FloatProperty();
		public float OldAlpha { get => _privateOldAlphaProperty.GetValue(); set => _privateOldAlphaProperty.SetValue(value); }

		private readonly Property<Vector2> _privateOldPosProperty= new ();
		public Vector2 OldPos { get => _privateOldPosProperty.GetValue(); set => _privateOldPosProperty.SetValue(value); }

		private readonly Property<string> _privateOldLevelProperty= new ();
		public string OldLevel { get => _privateOldLevelProperty.GetValue(); set => _privateOldLevelProperty.SetValue(value); }

		private readonly Property<string> _privateCurLevelIconProperty= new ();
		public string CurLevelIcon { get => _privateCurLevelIconProperty.GetValue(); set => _privateCurLevelIconProperty.SetValue(value); }

		private readonly FloatProperty _privateCurAlphaProperty= new FloatProperty();
		public float CurAlpha { get => _privateCurAlphaProperty.GetValue(); set => _privateCurAlphaProperty.SetValue(value); }

		private readonly Property<Vector2> _privateCurPosProperty= new ();
		public Vector2 CurPos { get => _privateCurPosProperty.GetValue(); set => _privateCurPosProperty.SetValue(value); }

		private readonly Property<string> _privateCurLevelProperty= new ();
		public string CurLevel { get => _privateCurLevelProperty.GetValue(); set => _privateCurLevelProperty.SetValue(value); }

		private readonly Property<string> _privateEffectNameProperty= new ();
		public string EffectName { get => _privateEffectNameProperty.GetValue(); set => _privateEffectNameProperty.SetValue(value); }

		private readonly FloatProperty _privateMedalAlphaProperty= new FloatProperty();
		public float MedalAlpha { get => _privateMedalAlphaProperty.GetValue(); set => _privateMedalAlphaProperty.SetValue(value); }

		private readonly Property<string> _privateCurLevelProgressProperty= new ();
		public string CurLevelProgress { get => _privateCurLevelProgressProperty.GetValue(); set => _privateCurLevelProgressProperty.SetValue(value); }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Missing parameters default to 0, so if both are absent the levels are equal and the
            // page takes the rank-down branch.
            var lastLevel = Param.GetInt("lastLevel", 0);
            var curLevel = Param.GetInt("curLevel", 0);
            IsLevelUp = curLevel > lastLevel;
            PlayAnim(lastLevel,curLevel);
                
            CurLevelProgress = ProfileMgr.MedalProfile.GetCurrentSeasonMedal().ToString();
            CurLevel = LocalizeUtils.GetMilitaryRank(curLevel);
            CurLevelIcon = UIDataUtils.GetRankSprite(curLevel);
            OldLevel = LocalizeUtils.GetMilitaryRank(lastLevel);
            OldLevelIcon = UIDataUtils.GetRankSprite(lastLevel);
        }
        
        private void PlayAnim(int lastLevel,int curLevel)
        {
            // The medal stays hidden during the slide and appears only in OnComplete.
            MedalAlpha = 0f;
                
            // With MoveDistance 200 on a level up, the new badge starts at (0,-200) and rises to
            // (0,0), while the old badge goes from (0,0) to (0,200); a level down mirrors both
            // moves.
            var isUp = curLevel > lastLevel;    
            var oldFromPos = Vector2.zero;
            var curFromPos = isUp ? new Vector2(0, -MoveDistance) : new Vector2(0, MoveDistance);
            var oldFromAlpha = 1f;
            var curFromAlpha = 0f;

            OldPos = oldFromPos;
            CurPos = curFromPos;
            OldAlpha = oldFromAlpha;
            CurAlpha = curFromAlpha;

            var oldToPos = isUp ? new Vector2(0, MoveDistance) : new Vector2(0, -MoveDistance);
            var curToPos = Vector2.zero;
            // One minus the start alpha makes the old badge fade 1→0 while the new one fades 0→1.
            var oldToAlpha = 1 - oldFromAlpha;
            var curToAlpha = 1 - curFromAlpha;

            // OnComplete snaps the final alphas in case the tweens stopped short, then plays the
            // effect and sound for the chosen direction.
            _sequence = DOTween.Sequence()
                .SetAutoKill(true)
                .OnComplete(() =>
                {
                    EffectName = isUp ? "UIEfx_RankUp" : "UIEfx_RankDown";
                    UnitsAudioHelper.PlayUIClip(isUp ? "RankChangeUp" : "RankChangeDown");
                    MedalAlpha = 1f;
                    OldAlpha = 0f;
                    CurAlpha = 1f;
                })
                .OnKill(() =>
                {
                    _sequence = null;
                });

            // Join places all four tweens at time zero so they run in parallel. The position
            // getters return the captured start vectors, while the alpha getters read the values
            // set just above.
            _sequence.Join(DOTween.To(() => oldFromPos, x => OldPos = x, oldToPos, Duration));
            _sequence.Join(DOTween.To(() => OldAlpha, x => OldAlpha = x, oldToAlpha, Duration));

            _sequence.Join(DOTween.To(() => curFromPos, x => CurPos = x, curToPos, Duration));
            _sequence.Join(DOTween.To(() => CurAlpha, x => CurAlpha = x, curToAlpha, Duration));
        }
        

        public override void OnDismiss(bool destroyed)
        {
            // Killing the sequence does not run OnComplete, so a page closed mid-slide plays no
            // effect or sound; OnKill then clears the field.
            _sequence?.Kill();
            // The effect name is cleared so the next open does not start with the previous effect
            // still set.
            EffectName = string.Empty;
            base.OnDismiss(destroyed);
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }
    }
}
