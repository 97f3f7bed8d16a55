/*
 * Gathers every DOTweenAnimation under this object into one DOTween sequence at Awake, appending
 * them to run one after another when inQueue is set, or joining them to run together otherwise.
 * Play, Pause and Kill act on that sequence. Play also attaches a completion callback that fires
 * OnComplete and, with autoDestroy, kills the sequence and destroys the object.
 */
using UnityEngine;
using DG.Tweening;
using System;
using DG.Tweening.Core;

public class MultiTweenManager : MonoBehaviour
{
    Sequence _sequence;

    public bool autoDestroy;

    public bool inQueue;

    public Action OnComplete;

    void Awake()
    {
        Init();
    }

    private void OnDestroy()
    {
        _sequence = null;
    }

    void Init()
    {
        var tweens = GetComponentsInChildren<DOTweenAnimation>();

        _sequence = DOTween.Sequence();

        foreach (var t in tweens)
        {
            if (t.autoPlay)
            {
                t.autoPlay = false;
            }

            if (inQueue)
            {
                _sequence.Append(t.tween);
            }
            else
            {
                _sequence.Join(t.tween);
            }
        }
    }

    public void Play()
    {
        if (_sequence != null)
        {
            _sequence.PlayForward();
            // OnComplete is cleared after it runs, so a later completion does nothing unless a new
            // handler is assigned.
            _sequence.OnComplete(() =>
            {
                if (OnComplete != null)
                {
                    OnComplete();
                    OnComplete = null;
                }
                if (autoDestroy)
                {
                    _sequence.Kill();
                    DestroyImmediate(gameObject);
                }
            });
        }
    }

    public void Pause()
    {
        if (_sequence != null)
        {
            _sequence.Pause();
        }
    }

    public void Kill(bool complete)
    {
        if (_sequence != null)
        {
            _sequence.Kill(complete);
        }
    }
}
