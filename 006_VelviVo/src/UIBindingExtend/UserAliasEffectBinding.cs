/*
 * Switches a CustomText between a plain look and a highlighted look from a numeric code. Codes 2
 * and 3 recolor the text to smColor and show an overlay text loaded from the "UserAliasEffect"
 * particle prefab. Code 1 and any other value restore originColor and hide the overlay. The
 * overlay is created once, stretched over the original, given the original's text style and
 * binding path, and after that only toggled active.
 */
using System;
using CustomUI;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace UIBindingExtend
{
    public class UserAliasEffectBinding : NumericBinding
    {
        private CustomText effectText;
        /// <summary>
        /// Color restored for codes other than 2 and 3; it is also applied to the overlay while the
        /// overlay exists.
        /// </summary>
        public Color originColor = Color.white;
        private readonly Color smColor = new Color32(243, 189, 48, 255);
        private string particleName = "UserAliasEffect";
        
        private CustomText _originText;
        private CustomText OriginText
        {
            get
            {
                if (_originText == null)
                {
                    _originText = GetComponent<CustomText>();
                }

                return _originText;
            }
        }

        /// <summary>
        /// A second call reactivates the existing overlay instead of loading the prefab again.
        /// </summary>
        private void CreateParticle()
        {
            if (effectText)
            {
                effectText.gameObject.SetActive(true);
                return;
            }
            if (OriginText != null)
            {
                if (!string.IsNullOrEmpty(particleName))
                {
                    // Parented to the original text, with zero local position and no rotation.
                    GameObject effObj = Instantiate(Loader.UIParticlePrefabLoader(particleName), OriginText.transform);
                    effObj.transform.localPosition = Vector3.zero;
                    effObj.transform.localRotation = Quaternion.identity;
                    effectText = effObj.GetComponent<CustomText>();
                }

                if (effectText != null)
                {
                    // Anchors at 0 and 1 with zero offsets stretch the overlay to fill the
                    // original's rect.
                    effectText.rectTransform.anchorMin = Vector2.zero;
                    effectText.rectTransform.anchorMax = Vector2.one;
                    effectText.rectTransform.offsetMin = Vector2.zero;
                    effectText.rectTransform.offsetMax = Vector2.zero;
                    SyncTextStyle();
                    // Copying the path of the original's UGUITextBinding makes the overlay bind to
                    // the same data as the original.
                    UGUITextBinding originTextBinding = OriginText.GetComponent<UGUITextBinding>();
                    if (originTextBinding)
                    {
                        effectText.gameObject.GetComponent<UGUITextBinding>().Path = originTextBinding.Path;
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies font and layout settings only. Color is set separately by ApplyTextColor, and the
        /// text content is not copied.
        /// </summary>
        private void SyncTextStyle()
        {
            effectText.font = OriginText.font;
            effectText.alignment = OriginText.alignment;
            effectText.fontSize = OriginText.fontSize;
            effectText.fontStyle = OriginText.fontStyle;
            effectText.horizontalOverflow = OriginText.horizontalOverflow;
            effectText.verticalOverflow = OriginText.verticalOverflow;
            effectText.lineSpacing = OriginText.lineSpacing;
            effectText.resizeTextForBestFit = OriginText.resizeTextForBestFit;
            effectText.resizeTextMinSize = OriginText.resizeTextMinSize;
            effectText.resizeTextMaxSize = OriginText.resizeTextMaxSize;
            effectText.UseEllipsis = OriginText.UseEllipsis;
        }
        
        private void HideParticle()
        {
            if (effectText)
            {
                effectText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Both texts get the same color so the overlay matches the original.
        /// </summary>
        private void ApplyTextColor(Color c)
        {
            if (OriginText)
            {
                OriginText.color = c;
            }

            if (effectText)
            {
                effectText.color = c;
            }
        }

        /// <summary>
        /// Codes are compared with a 0.001 tolerance, so 2.0005 counts as 2 while 2.5 falls through
        /// to the last branch. Codes 2 and 3 take identical actions here.
        /// </summary>
        protected override void ApplyNewValue(double val)
        {
            // 1-不展示前后缀;2-展示后缀;3-展示前后缀
            if (Math.Abs(val - 3) < 0.001)
            {
                CreateParticle();
                ApplyTextColor(smColor);
            }
            else if (Math.Abs(val - 1) < 0.001)
            {
                ApplyTextColor(originColor);
                HideParticle();
            }
            else if (Math.Abs(val - 2) < 0.001)
            {
                CreateParticle();
                ApplyTextColor(smColor);
            }
            else
            {
                ApplyTextColor(originColor);
                HideParticle();
            }
        }
    }
}
