/*
 * Plays every listed Animation when the bound boolean turns true. On false it sets every clip
 * state to its last frame and samples it, so the end pose shows without playback. When the list is
 * left empty, Awake and OnValidate fill it from this object's Animation components.
 */
using UnityEngine;

public class ActiveAnimationBinding : UIBinding.BooleanBinding
{
    public Animation[] animations;
    
    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }
    
    protected override void OnValidate()
    {
        base.OnValidate();
        if (animations == null || animations.Length == 0)
        {
            animations = GetComponents<Animation>();
        }
    }
    
    protected override void ApplyNewValue(bool newValue)
    {
        if (newValue)
        {
            foreach (Animation animation in animations)
            {
                animation.Play();
            }
            return;
        }

        foreach (Animation animation in animations)
        {
            foreach (AnimationState item in animation)
            {
                // The state is enabled and its time set to its length, so Sample evaluates the
                // final frame.
                item.enabled = true;
                item.time = item.length;
            }
            animation.Sample();
        }
    }
}
