/*
 * Replays the DOTween animations on this object whenever the bound text changes, but not for the
 * first value or for repeats of the same value.
 */
#region

using DG.Tweening;
using UIBinding;

#endregion

public class UGUIValueChangeAnimBinding : TextBinding
{
    private DOTweenAnimation[] anims = new DOTweenAnimation[0];
    private bool _inited;
    private string cacheValue;

    public override void Start()
    {
        base.Start();
        if (anims.Length == 0)
        {
            // The animations are collected at Start, unless some were already set.
            anims = GetComponents<DOTweenAnimation>();
        }
    }

    protected override void ApplyNewValue(string newValue)
    {
        // The first value only records itself; later values restart every tween once the value
        // changes.
        if (_inited && cacheValue != newValue)
        {
            for (int i = 0; i < anims.Length; i++)
            {
                Tween tween = anims[i].tween;
                if (tween != null)
                {
                    if (tween.IsPlaying())
                    {
                        // A playing tween is completed before the restart, so it does not resume
                        // from the middle.
                        tween.Complete();
                    }

                    tween.Restart();
                }
            }
        }
        else
        {
            _inited = true;
        }

        cacheValue = newValue;
    }
}
