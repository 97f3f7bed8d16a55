/*
 * Fades the vertical scrollbar handle with DOTween. A drag tweens the handle Image to the end
 * color; after release, a coroutine waits for the scroll to slow and then tweens the handle back
 * to the start color. Both tweens read their settings from m_Color, and a new drag cancels a
 * pending fade-back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class CustomScrollRect : ScrollRect
{
    [SerializeField]
    public ColorDOTweenData m_Color = new ColorDOTweenData();

    [SerializeField]
    [Range(1,100)]
    public float m_VelocityThreshold = 5f;

    private Image verticalHandleImg;
    protected override void Start()
    {
        base.Start();
        if (verticalScrollbar != null)
        {
            var handle = verticalScrollbar.handleRect;
            if (handle != null)
            {
                verticalHandleImg = handle.GetComponent<Image>();
                // Without an Image on the handle there is nothing to fade, and drags skip the fade.
                if (verticalHandleImg != null) verticalHandleImg.color = m_Color.StartValue;
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Cancels any fade-back coroutine still waiting from the previous drag, so it cannot start
        // in the middle of this one.
        StopAllCoroutines();
        if (verticalHandleImg != null)
        {
            verticalHandleImg.DOPause();
            verticalHandleImg.DOColor(m_Color.EndValue, m_Color.Duration).SetEase(m_Color.AnimationCurve).Restart();
        }
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (verticalHandleImg != null) StartCoroutine(OnStopMove());
        base.OnEndDrag(eventData);
    }

    IEnumerator OnStopMove()
    {
        // The threshold is squared but compared to the plain speed, so the default of 5 waits
        // until the speed falls below 25.
        yield return new WaitUntil(() => velocity.magnitude < m_VelocityThreshold * m_VelocityThreshold);
            
        verticalHandleImg.DOPause();
        // If present, DurationList[1] replaces Duration for the fade-back, and DurationList[0]
        // sets a delay before it starts.
        var tweenParam = verticalHandleImg.DOColor(m_Color.StartValue, m_Color.DurationList.Count >= 2 ? m_Color.DurationList[1] : m_Color.Duration).SetEase(m_Color.AnimationCurve);
        if (m_Color.DurationList.Count >= 1)
        {
            tweenParam.SetDelay(m_Color.DurationList[0]);
        }
        tweenParam.Restart();
    }
    
    bool ResetSpeedRad()
    {
        return velocity.magnitude < m_VelocityThreshold * m_VelocityThreshold;
    }
}
