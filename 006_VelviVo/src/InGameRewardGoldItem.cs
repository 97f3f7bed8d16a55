/*
 * Pops up a reward message. It fades in over one second while rising from y -50 to 30, waits 1.5
 * s, then rises to 110 while fading out over 0.75 s. Every tween uses SetUpdate(true), so it runs
 * independent of Unity's time scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameRewardGoldItem : MonoBehaviour
{
    public CanvasGroup rootGroup;
    public Transform tweenObj;
    public Text text;
    private Tween[] allTweens = new Tween[4];
    private static Vector3 startPos = new Vector3(450, -50, 0);
    private static Vector3 midPos = new Vector3(450, 30, 0);
    private static Vector3 finishPos = new Vector3(450, 110, 0);

    void Start()
    {
        rootGroup.alpha = 0;
    }
    
    public void ShowRewardGold(string msg)
    {
        text.text = msg;
        tweenObj.localPosition = startPos;
        rootGroup.alpha = 0;

        // Kills tweens still playing from an earlier call, so a new message restarts the sequence
        // instead of competing with it.
        for (var i = 0; i < allTweens.Length; i++)
        {
            var tween = allTweens[i];
            if(tween != null && tween.IsActive() && tween.IsPlaying())
                tween.Kill(false);
        }
        
        allTweens[0] = DOTween.To(() => rootGroup.alpha, (x) => rootGroup.alpha = x, 1, 1).SetUpdate(true);
        // The second stage is created only when this rise completes, so a kill before then also
        // skips the fade-out.
        allTweens[1] = DOTween.To(() => tweenObj.localPosition, (x) => tweenObj.localPosition = x, midPos, 1).SetUpdate(true).OnComplete(() =>
        {
            allTweens[2] = DOTween.To(() => tweenObj.localPosition, (x) => tweenObj.localPosition = x, finishPos, 0.75f).SetDelay(1.5f).SetUpdate(true);
            allTweens[3] = DOTween.To(() => rootGroup.alpha, (x) => rootGroup.alpha = x, 0, 0.75f).SetDelay(1.5f).SetUpdate(true);
        });
    }
}
