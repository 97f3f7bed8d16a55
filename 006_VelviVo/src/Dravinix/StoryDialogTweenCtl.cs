/*
 * Plays the story dialog's entrance and exit animations. A character portrait slides from
 * figurePosFrom to figurePosTo with a rotation punch, and a speech box scales and fades in; each
 * can be animated out again. iTween drives movement, rotation and scale, and DOTween drives the
 * fade, all on unscaled time so they run while timeScale is zero. Each Bring/Hide method stores
 * the caller's callback in a field and invokes it when its animation ends, so a second call before
 * the first finishes replaces the pending callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix
{
    public class StoryDialogTweenCtl : MonoBehaviour
    {
        //立绘位置
        public Vector3 figurePosFrom = new Vector3(400, 400, 0);
        public Vector3 figurePosTo = new Vector3(-236, 400, 0);

        //弹出框时间长度
        public float dialogBringInScaleTime = 0.4f;
        public float dialogBringInFadeTime = 0.5f;

        public GameObject dialog;
        public GameObject figureAnchor;

        public RawImage texture_role_UGUI;

        public Text label_msg_UGUI;

        private GameObject texture_role_gameObject
        {
            get { return texture_role_UGUI.gameObject; }
        }

        private Action onHideDialogCompleteHandle;
        private Action onBringInFigureCompleteHandle;
        private Action onBringOutFigureCompleteHandle;

        /// <summary>
        /// Reflects only this object's own active flag, as set by Hide, not whether a parent is
        /// inactive.
        /// </summary>
        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        public void SetMsgTxt(string txt)
        {
            if (label_msg_UGUI != null)
                label_msg_UGUI.text = txt;
        }

        public void Hide(bool isHide)
        {
            gameObject.SetActive(!isHide);
        }

        public void SetFigureTexture(FigureTextureEnum figureTexture, bool leftSide)
        {
            // An Empty figure leaves the portrait's current texture, size and position unchanged.
            if (FigureTextureEnum.Empty == figureTexture)
            {
                return;
            }
            else
            {
                // The size, the left or right anchor and the texture name all come from the config
                // item for this figure; the anchor is applied as a local position.
                StoryDialogTweenCfgData.StoryDialogTweenCfgItem currItem = CfgDataCollection.GetStoryDialogTweenCfgData().GetCfgItem(figureTexture);

                string textureName = currItem.textureName;
                Vector2 textureSize = currItem.textureSize;
                Vector3 anchorPos = leftSide ? currItem.figureTextureAnchorLeft : currItem.figureTextureAnchorRight;

                texture_role_UGUI.rectTransform.sizeDelta = textureSize;
                texture_role_UGUI.transform.localPosition = anchorPos;
                texture_role_UGUI.texture = (Texture)Loader.TextureLoader(textureName);
            }
        }

        /// <summary>
        /// A null handler is allowed, in which case completion does nothing.
        /// </summary>
        void OnHideDialogComplete()
        {
            if (null != onHideDialogCompleteHandle)
            {
                onHideDialogCompleteHandle();
            }
        }

        void OnBringInFigureComplete()
        {
            if (null != onBringInFigureCompleteHandle)
            {
                onBringInFigureCompleteHandle();
            }
        }

        void OnBringOutFigureComplete()
        {
            if (null != onBringOutFigureCompleteHandle)
            {
                onBringOutFigureCompleteHandle();
            }
        }

        public void BringInFigure(Action onBringInFigureCompleteHandle)
        {
            this.onBringInFigureCompleteHandle = onBringInFigureCompleteHandle;

            // The dialog is hidden first so the portrait enters alone; ShowDialog activates it
            // again.
            dialog.SetActive(false);
            figureAnchor.transform.localPosition = figurePosFrom;
            iTween.MoveTo(figureAnchor, iTween.Hash(
                                                    "position", figurePosTo,
                                                    "easetype", iTween.EaseType.linear,
                                                    "time", 0.2f,
                                                    "ignoretimescale", true,
                                                    "islocal", true
                                                    ));

            // The punch rotates the portrait image rather than the anchor, up to 15 degrees about
            // its local z axis and back, so it combines with the anchor's slide.
            iTween.PunchRotation(texture_role_gameObject, iTween.Hash(
                                                                      "amount", new Vector3(0, 0, 15),
                                                                      "easetype", iTween.EaseType.linear,
                                                                      "time", 0.4f,
                                                                      "ignoretimescale", true,
                                                                      "delay", 0.1f,
                                                                      "space", Space.Self
                                                                      ));
            // The callback fires after 0.5 s of real time, which is the end of the punch (0.1 s
            // delay plus 0.4 s), not the end of the 0.2 s slide. Changing either timing means
            // changing this delay too.
            RealTimeInvoker.InvokeDelay(OnBringInFigureComplete, 0.5f);
            UnitsAudioHelper.PlayUIClip("Dialog_BringInFigure", false);
        }

        public void BringOutFigure(Action onBringOutFigureCompleteHandle)
        {
            this.onBringOutFigureCompleteHandle = onBringOutFigureCompleteHandle;
            // iTween calls the completion method by its string name on this GameObject, so
            // renaming OnBringOutFigureComplete silently stops the callback.
            iTween.MoveTo(figureAnchor, iTween.Hash(
                                                    "position", figurePosFrom,
                                                    "easetype", iTween.EaseType.linear,
                                                    "time", 0.1f,
                                                    "ignoretimescale", true,
                                                    "islocal", true,
                                                    "oncompletetarget", this.gameObject,
                                                    "oncomplete", "OnBringOutFigureComplete"
                                                    ));
        }

        public void ShowDialog(string msg = "")
        {
            SetMsgTxt(msg);

            dialog.SetActive(true);

            // Scale and alpha both start at zero so the box grows and fades in from nothing. The
            // dialog needs a CanvasGroup, or the alpha line throws.
            dialog.transform.localScale = new Vector3(0, 0, 0);
            iTween.ScaleTo(dialog, iTween.Hash(
                                               "scale", new Vector3(1, 1, 1),
                                               "easetype", iTween.EaseType.linear,
                                               "time", dialogBringInScaleTime,
                                               "ignoretimescale", true,
                                               "space", Space.Self
                                               ));
            var canvasGroup = dialog.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            // SetUpdate(true) puts the fade on unscaled time, matching the iTween ignoretimescale
            // setting so scale and fade stay in step.
            DOTween.To(() =>
            {
                return canvasGroup.alpha;
            }, x =>
            {
                canvasGroup.alpha = x;
            }, 1, dialogBringInFadeTime).SetUpdate(true);
            UnitsAudioHelper.PlayUIClip("Dialog_ShowDialog", false);
        }

        public void HideDialog(Action onCompleteHandle)
        {
            onHideDialogCompleteHandle = onCompleteHandle;
            // As with BringOutFigure, the callback is reached through the method name string. The
            // dialog stays active at zero scale afterwards.
            iTween.ScaleTo(dialog, iTween.Hash(
                                               "scale", new Vector3(0, 0, 0),
                                               "easetype", iTween.EaseType.linear,
                                               "time", 0.1f,
                                               "ignoretimescale", true,
                                               "space", Space.Self,
                                               "oncompletetarget", this.gameObject,
                                               "oncomplete", "OnHideDialogComplete"
                                               ));
        }
    }
}
