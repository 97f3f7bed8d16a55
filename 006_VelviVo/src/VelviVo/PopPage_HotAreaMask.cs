/*
 * Tutorial popup page that dims the screen with a TutorialAreaMask, leaving a hole over a target
 * RectTransform, and freezes scrolling while it is shown. OnBringIn disables every enabled
 * ScrollRect at the end of the frame, clears the mask and applies the page parameters. OnRefresh
 * starts a delayed coroutine that attaches the target, and from then on the hole is redrawn on a
 * 0.2s poll whenever the target has moved. OnDismiss re-enables the scroll views it recorded and
 * resets the mask. Outside two tutorial steps, resetting also turns the bubble manager's per-frame
 * check back on.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	public class PopPage_HotAreaMask : AbstractPage
	{
        public TutorialAreaMask areaMask;
        Coroutine _coroutine;
        Vector3 _tgtPos;
        ScrollRect[] _scrollRects;
        Color32[] _color32s;
        
        public override void OnCreate()
        {
            // Index 0 is transparent white; index 1 is black at alpha 110 and is used when
            // changeColor is set.
            _color32s = new Color32[] {
                new Color32(255, 255, 255, 0),
                new Color32(0, 0, 0, 110)
            };
        }

        public override void OnBringIn()
        {
            StartCoroutine("DisableScrollRect");
            ResetMask();
            OnRefresh();
        }

        public override void OnRefresh()
        {
            var hideMask = Param.TryPopGet("hideMask", false);
            areaMask.gameObject.SetActive(!hideMask);
            if (hideMask)
            {
                return;
            }

            var targetRect = Param.TryPopGet("targetRect", default(RectTransform));
            // The previous pending highlight is stopped before the null check, so a refresh with
            // no target also cancels it.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            if (targetRect == null)
            {
                return;
            }
            _coroutine = StartCoroutine(StartHotArea(targetRect));

            // Per-frame bubble checks stay off while a hole is shown; ResetMask turns them back
            // on.
            BubbleManager.Inst.DisableCheckEveryFrame = true;

            var colorOrange = Param.TryPopGet("changeColor", false);
            areaMask.color = colorOrange ? _color32s[1] : _color32s[0];
        }

        /// <summary>
        /// 更改热感应区域
        /// </summary>
        /// <param name="targetRect"></param>
        public void ChangeHotArea(RectTransform targetRect)
        {
            if (areaMask && targetRect)
            {
                areaMask.targetRect = targetRect;
                areaMask.color = _color32s[1];
                areaMask.UpdateHotArea();
                // The world position is stored so UpdateHotAreaPos can tell when the target has
                // moved.
                _tgtPos = targetRect.position;
                InvokeRepeating("UpdateHotAreaPos", 0, .2f);
            }
            else
            {
                ResetMask();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            StopAllCoroutines();
            // Only the ScrollRects this page disabled are turned back on; the array is null if the
            // coroutine had not yet finished.
            _scrollRects?.ForEach(scrollRect => scrollRect.enabled = true);
            base.OnDismiss(destroyed);
            ResetMask();
        }

        IEnumerator DisableScrollRect()
        {
            _scrollRects = null;
            // Scroll views are collected at the end of the frame in which the page opened.
            yield return new WaitForEndOfFrame();
            _scrollRects = FindObjectsOfType<ScrollRect>().Where(scrollRect => scrollRect.enabled == true).ToArray();
            _scrollRects.ForEach(scrollRect => scrollRect.enabled = false);
        }

        IEnumerator StartHotArea(RectTransform targetRect)
        {
            // WaitForSeconds uses scaled time, so the hole appears 0.5s of game time after the
            // refresh.
            yield return new WaitForSeconds(.5f);
            if (areaMask && targetRect)
            {
                areaMask.targetRect = targetRect;
                areaMask.UpdateHotArea();
                _tgtPos = targetRect.position;
                InvokeRepeating("UpdateHotAreaPos", 0, .2f);
            }
        }

        void ResetMask()
        {
            if (areaMask && areaMask.targetRect)
            {
                areaMask.targetRect.rect.Set(0, 0, 0, 0);
                areaMask.UpdateHotArea();
                areaMask.targetRect = null;
                CancelInvoke("UpdateHotAreaPos");
            }

            if (BubbleManager.Exist())
            {
                if (Level2.Exist() || Level2_Airbase.Exist())
                {
                    // Per-frame checks are re-enabled only in these levels and not at the two
                    // auto-link confirmation steps.
                    if (HangarGuider.Inst.Step != TutorialStep.AutoLinkConfirmClick && HangarGuider.Inst.Step != TutorialStep.AutoLinkComfirmPageShowCheck)
                    {
                        BubbleManager.Inst.DisableCheckEveryFrame = false;
                    }
                }
            }
        }

        void UpdateHotAreaPos()
        {
            // Compares against the position recorded when the target was set, so once the target
            // has moved, the mask redraws on every 0.2s tick.
            if(areaMask && areaMask.targetRect && areaMask.targetRect.position != _tgtPos)
            {
                areaMask.UpdateHotArea();
            }
        }
    }
}
