/*
 * Shows a bubble about the current season's featured plane with a title, an intro tip and, while
 * the plane is only on trial, a live countdown. OnBringIn reads the plane code from the bubble
 * parameters and starts RefreshTime once a second. RefreshTime stops itself once the plane is
 * owned or leaves trial status, and OnDismiss cancels it as well. PlaceBody positions the body
 * from the bubble direction.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
namespace VelviVo
{
    public class ThemePlaneBubble : AbstractBubble
    {
        private readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();

        public int SeasonId
        {
            get { return ((UIBinding.Property<int>)this._privateSeasonIdProperty).GetValue(); }
            set { ((UIBinding.Property<int>)this._privateSeasonIdProperty).SetValue(value, false); }
        }
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value); }
        }
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        /// <summary>
        /// Wraps a value in a rich-text color tag; used for both numbers inserted into the intro
        /// tip.
        /// </summary>
        private readonly string colorFormat = "<color=#f3f34f>{0}</color>";
        /// <summary>
        /// The tip is built once on creation: SznManPlnAddLv and ExpPlaneDay from config, each
        /// colored, fill the two slots of the SeasonFeaturedPlaneIntro text.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            string addToggleColor = string.Format(colorFormat, CfgDataCollection.GetMiscCfgData().SznManPlnAddLv);
            string expDaysColor = string.Format(colorFormat, CfgDataCollection.GetSeasonManualCfgData().ExpPlaneDay);
            Tip = LanguageManager.GetValue("SeasonFeaturedPlaneIntro", addToggleColor, expDaysColor);
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            // Defaults to an empty string when the parameter is missing; it must be set before
            // InvokeRepeating starts RefreshTime below.
            planeCode = Param.TryPopGet<string>("planeCode", string.Empty);
            SeasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            Title = LanguageManager.GetValue("FeaturedPlaneLabel", SeasonId);
            // A delay of 0 and a rate of 1 run RefreshTime right away and then every second until
            // CancelInvoke.
            InvokeRepeating(nameof(RefreshTime), 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            base.OnDismiss(destroyed);
        }

        private string planeCode;
        /// <summary>
        /// Sets the body pivot from the direction and nudges it 2 units; sideways directions also
        /// offset by half the arrow width. For example, a 20-wide arrow gives arrowSize.x 10, so
        /// LEFT shifts x by -8 and RIGHT by +8. Any extraOffset parameter is then added before the
        /// base class screen adjustment.
        /// </summary>
        protected override void PlaceBody()
        {
            if (bodyRect != null)
            {
                Vector2 bubbleSize = bodyRect.rect.size;
                Vector2 shiftVec = Vector2.zero;
                Vector2 arrowSize = arrowRect ? arrowRect.rect.size * 0.5f : Vector2.zero;

                switch (_direction)
                {
                    case BubbleDirection.TOP:
                        bodyRect.pivot = new Vector2(0.5f, 1);
                        shiftVec.y = 2;
                        break;
                    case BubbleDirection.DOWN:
                        bodyRect.pivot = new Vector2(0.5f, 0);
                        shiftVec.y = -2;
                        break;
                    case BubbleDirection.LEFT:
                        bodyRect.pivot = new Vector2(1, 0.5f);
                        shiftVec.x = -arrowSize.x + 2;
                        break;
                    case BubbleDirection.RIGHT:
                        bodyRect.pivot = new Vector2(0, 0.5f);
                        shiftVec.x = arrowSize.x - 2;
                        break;
                }
                Vector2 extraOffset = Param.TryPopGet<Vector2>("extraOffset", Vector2.zero);
                shiftVec += extraOffset;
                Vector2 adjust = CalcBodyAdjustScreenOffset(shiftVec, base.rectTransform.anchoredPosition, bubbleSize, bodyRect.pivot);
                bodyRect.anchoredPosition = shiftVec + adjust;
            }
        }

        /// <summary>
        /// Shows the countdown only when the plane is not owned and CheckExperiencePlaneStatus
        /// returns 2. Otherwise the text is cleared and the repeating call is cancelled, so it does
        /// not restart until the next OnBringIn.
        /// </summary>
        private void RefreshTime()
        {
            var seasonManualProfile = ProfileMgr.SeasonManualProfile;
            int status = seasonManualProfile.CheckExperiencePlaneStatus(planeCode, out double leftTime);
            var planeProfile = ProfileMgr.PlaneProfile;
            bool isOwned = planeProfile.IsPlaneOwned(planeCode);
            bool isExperiencing = !isOwned && status == 2;
            if (isExperiencing)
            {
                LeftTime = TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.DHMS, "#FFFFFF");
            }
            else
            {
                CancelInvoke();
                LeftTime = string.Empty;
            }
        }

    }

}
