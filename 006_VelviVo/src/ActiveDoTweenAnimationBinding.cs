/*
 * Plays each listed DOTweenAnimation when the bound boolean becomes true; on false it pauses and
 * rewinds each one to its start state. When the list is left empty, Awake and OnValidate fill it
 * from this object's own DOTweenAnimation components.
 */
using UnityEngine;
using DG.Tweening;

public class ActiveDOTweenAnimationBinding : UIBinding.BooleanBinding
{
    public DOTweenAnimation[] animations;
    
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
            animations = GetComponents<DOTweenAnimation>();
        }
    }
    
    protected override void ApplyNewValue(bool newValue)
    {
        if (newValue)
        {
            foreach (DOTweenAnimation animation in animations)
            {
                animation.DOPlay();
            }
            return;
        }
        foreach (DOTweenAnimation animation in animations)
        {
            animation.DOPause();
            animation.DORewind();
        }
    }
}
