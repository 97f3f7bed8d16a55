/*
 * Plays a looping frame-by-frame sprite animation on an Image from bound text in the form
 * prefix|count. ApplyNewValue parses the text into PathPrefix and Count, clears the cached sprites
 * and calls SetAnimation. Empty text pauses and rewinds the tween instead. SetAnimation starts a
 * linear, endlessly looping tween from 0 to 1 over Speed seconds, and its setter picks the frame.
 * GetSprite loads each frame once and caches it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 逐帧动画播放绑定
/// Text数据输入格式必须为 "图片路径前缀|图片切换次数" 如:"zhiyin|4"
/// </summary>
public class UGUIDOTweenFrameAnimationBinding : TextBinding
{
    [Header("图片路径前缀")]
    public string PathPrefix;
    [Header("图片切换次数")]
    public int Count;
    [Header("一次动画播放完毕需要的时间"), Range(0, 3f)]
    public float Speed = 2.2f;

    public Image image;
    public Tweener tweener;

    private Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (image == null)
        {
            image = GetComponent<Image>();
        }
    }

    protected override void ApplyNewValue(string newValue)
    {
        sprites.Clear();
        if (!string.IsNullOrEmpty(newValue))
        {
            var values = newValue.Split("|");
            // For text a|4, PathPrefix becomes a_ and Count becomes 4, so the frames load from a_1
            // to a_4.
            PathPrefix = values[0] + "_";
            Count = int.Parse(values[1]);
            SetAnimation();
        }
        else
        {
            tweener?.Pause();
            tweener?.Rewind();
        }
    }

    Sprite GetSprite(int index)
    {
        if (!sprites.ContainsKey(index))
        {
            string path = (index + 1).ToString();
            Sprite sprite = Loader.SpriteLoader(PathPrefix + path);
            sprites.Add(index, sprite);
        }
        return sprites[index];
    }

    [InspectorButton]
    void SetAnimation()
    {
        // A tween that is still playing is kept. New text then reloads frames through the cleared
        // cache but keeps the current timing.
        if (tweener == null || !tweener.IsPlaying())
        {
            image.sprite = GetSprite(0);
            tweener = DOTween.To(() => { return 0f; }, val =>
              {
                  // The tween moves val from 0 to 1. For example, Count=4 gives indices 0 to 3,
                  // and val=1 is held at the last index, 3.
                  int index = Mathf.Min((int)(val * Count), Mathf.Max(Count - 1, 0));
                  image.sprite = GetSprite(index);
              }, 1f, Speed)
            .SetUpdate(true)
            .SetEase(Ease.Linear).SetDelay(0.15f)
            .SetLoops(-1);
            tweener.Play();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        tweener?.Kill(true);
    }
}
