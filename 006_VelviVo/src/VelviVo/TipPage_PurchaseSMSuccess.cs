/*
 * Plays a timed unlock animation after the season manual privilege is bought, then hands over to
 * the season manual page. OnFinishBringIn resets every animated value with ReadyForTween and
 * starts one DOTween sequence: the icon scales in, effects and sound turn on, the glow fades in,
 * the left part slides, and then the right part and the button fade in. The title switches partway
 * through by a separate Invoke. When the page is dismissed without being destroyed, OnTweenEnd
 * shows the season manual page and starts its purchase tween.
 */
using DG.Tweening;
using UIBinding;
using Dravinix;
using UnityEngine;
using Random = UnityEngine.Random;

namespace VelviVo
{
    public class TipPage_PurchaseSMSuccess : AbstractPage
    {
        private readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Vector3Property _privateIconScaleProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.FloatProperty _privateGlowAlphaProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateBgEffectProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateFgEffectProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Vector2Property _privateLeftPosProperty = new UIBinding.Vector2Property();
        private readonly UIBinding.FloatProperty _privateRightAlphaProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.FloatProperty _privateBtnAlphaProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateAliasTypeProperty = new UIBinding.IntProperty();

        /// <summary>
        /// Static, so shared by all instances; in this class it is only ever cleared, in OnTweenEnd
        /// when the season manual page cannot be shown.
        /// </summary>
        public static bool IsTweening;
        //--first part 
        public float startScale = 1.5f, endScale = 1f;
        /// <summary>
        /// Seconds for the icon to shrink from startScale to endScale at the start of the sequence.
        /// </summary>
        public float fallTime = 0.2f;
        public AnimationCurve fallEase = AnimationCurve.Linear(0, 0, 1, 1);
        public readonly string fgEffectName = "UIEfx_unlockWpscBigFR";
        public readonly string bgEffectName = "UIEfx_unlockWpscBigBG";
        /// <summary>
        /// Seconds the sequence holds after the glow fades in, before the left part starts moving.
        /// </summary>
        public float sustainTime = 1.5f;
        public float glowFadeInTime = 0.2f;

        //------ second part
        public float leftMoveTime = 0.5f;
        /// <summary>
        /// Target of LeftPos; the move always starts from Vector2.zero, matching the value set in
        /// ReadyForTween.
        /// </summary>
        public Vector2 leftEndPos = new Vector2(-500, 0);
        public Ease leftMoveEase = Ease.OutQuart;


        public int SeasonId
        {
            get => this._privateSeasonIdProperty.GetValue();
            set => this._privateSeasonIdProperty.SetValue(value);
        }
        public Vector3 IconScale
        {
            get => this._privateIconScaleProperty.GetValue();
            set => this._privateIconScaleProperty.SetValue(value);
        }
        public float GlowAlpha
        {
            get => this._privateGlowAlphaProperty.GetValue();
            set => this._privateGlowAlphaProperty.SetValue(value);
        }
        public string BgEffect
        {
            get => this._privateBgEffectProperty.GetValue();
            set => this._privateBgEffectProperty.SetValue(value);
        }
        public string FgEffect
        {
            get => this._privateFgEffectProperty.GetValue();
            set => this._privateFgEffectProperty.SetValue(value);
        }
        public string Title
        {
            get => this._privateTitleProperty.GetValue();
            set => this._privateTitleProperty.SetValue(value);
        }
        public Vector2 LeftPos
        {
            get => this._privateLeftPosProperty.GetValue();
            set => this._privateLeftPosProperty.SetValue(value);
        }
        public float RightAlpha
        {
            get => this._privateRightAlphaProperty.GetValue();
            set => this._privateRightAlphaProperty.SetValue(value);
        }
        public float BtnAlpha
        {
            get => this._privateBtnAlphaProperty.GetValue();
            set => this._privateBtnAlphaProperty.SetValue(value);
        }
        public string UserAlias
        {
            get => this._privateUserAliasProperty.GetValue();
            set => this._privateUserAliasProperty.SetValue(value);
        }
        public int AliasType
        {
            get => this._privateAliasTypeProperty.GetValue();
            set => this._privateAliasTypeProperty.SetValue(value);
        }
        public override void OnCreate()
        {
            this.UserAlias = LanguageManager.GetValue("AcePassPriovilegeDes_Nickname");
            this.AliasType = 2;
        }
        public override void OnBringIn()
        {
            this.SeasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UnlockAcePassTip"));
        }
        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            ReadyForTween();
            PlayTween();
        }
        public override void OnFinishDismiss(bool destroyed)
        {
            if (!destroyed)
            {
                OnTweenEnd();
            }
            base.OnFinishDismiss(destroyed);
        }
        /// <summary>
        /// Must run before PlayTween. The tweens start from fixed values rather than reading these,
        /// and clearing the effect names here keeps the effects off until the sequence sets them.
        /// </summary>
        private void ReadyForTween()
        {
            this.IconScale = Vector3.one * startScale;
            this.GlowAlpha = 0;
            this.RightAlpha = 0;
            this.BtnAlpha = 0;
            this.BgEffect = string.Empty;
            this.FgEffect = string.Empty;
            this.LeftPos = Vector2.zero;
        }

        /// <summary>
        /// With the default fields the timeline runs as follows: icon scale from 0 to 0.2 s,
        /// effects and sound at 0.2 s, glow from 0.2 to 0.4 s, a hold to 1.9 s, the left move to
        /// 2.4 s, the right fade to 2.8 s, a 0.2 s pause, and the button fade to 3.4 s.
        /// </summary>
        private void PlayTween()
        {
            Sequence s = DOTween.Sequence();
            //---first part
            s.Append(DOTween.To(() => startScale, x => this.IconScale = Vector3.one * x, endScale, fallTime)
                .SetEase(fallEase));
            s.AppendCallback(() =>
            {
                this.BgEffect = bgEffectName;
                this.FgEffect = fgEffectName;
                UnitsAudioHelper.PlayUIClip("GetGoldSeasonBook", false);
                // Unity's Invoke runs outside the sequence, so the title changes 1.3 s after this
                // callback, about 1.5 s into the animation with the defaults.
                Invoke(nameof(ChangeTitle), 1.3f);
            }); //亮光，特效
            s.Append(DOTween.To(() => 0f, x => GlowAlpha = x, 1f, glowFadeInTime)); //光出来
            s.AppendInterval(this.sustainTime);

            //    ///------second part
            s.Append(DOTween.To(() => Vector2.zero, x => this.LeftPos = x, this.leftEndPos, leftMoveTime).SetEase(leftMoveEase)); 
            // A zero interval adds no time, so the right fade starts right when the left move
            // ends.
            s.AppendInterval(0f);
            s.Append(DOTween.To(() => 0f, x => RightAlpha = x, 1f, 0.4f));
            s.AppendInterval(0.2f);
            s.Append(DOTween.To(() => 0f, x => BtnAlpha = x, 1f, 0.4f));          
        }

        private void ChangeTitle()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("OwnFollowingPrivilegeTip"));
        }

        /// <summary>
        /// Called only from OnFinishDismiss when the page is not destroyed. If ShowBasePage returns
        /// a page, its purchase tween starts before the page path is cleared; otherwise IsTweening
        /// is reset.
        /// </summary>
        private void OnTweenEnd()
        {
            SeasonManualPage s = (SeasonManualPage)PageMgr.ShowBasePage("SeasonManualPage");
            if (s)
            {
                s.PlayPurchasePrivilegeTween();
                PageMgr.ClearAllPagePath();
            }
            else
            {
                IsTweening = false;
            }
        }

    }
}
