/*
 * Plays a legacy Animation when the bound boolean turns true and jumps to its final pose when it
 * turns false. Validate finds the Animation, turns off automatic playback and makes it animate
 * even when it is not visible.
 */
using UIBinding;
using UnityEngine;

public class UGUIAnimationBinding : BooleanBinding
{
    public Animation anim;
    private void Validate()
    {
        if (anim == null)
        {
            anim = GetComponent<Animation>();
        }

        if (anim != null)
        {
            anim.playAutomatically = false;
            anim.cullingType = AnimationCullingType.AlwaysAnimate;
        }
    }

    private void Reset()
    {
        Validate();
    }

    public override void Awake()
    {
        base.Awake();
        Validate();
    }

    protected override void ApplyNewValue(bool newValue)
    {
        if (anim != null)
        {
            if (newValue)
            {
                anim.enabled = true;
                // A clip that is still playing is stopped and sampled at time 0, so the restart
                // begins from the first pose.
                if (anim.isPlaying)
                {
                    anim.Stop();
                    anim.clip.SampleAnimation(gameObject, 0);
                }
                anim.Play();
            }
            else
            {
                // Samples the clip's last time, so the object holds the clip's end pose.
                anim.clip.SampleAnimation(gameObject, anim.clip.length);
                anim.enabled = false;
            }
        }
    }
}
