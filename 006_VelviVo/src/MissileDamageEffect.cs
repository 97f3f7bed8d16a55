/*
 * Flashes a UI image as a hit indicator. Each Enable call restarts a coroutine that fades the
 * image in over 0.2 seconds and out over 3 seconds. Disabling the object hides the image at zero
 * alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using UnityEngine.UI;

public class MissileDamageEffect : MonoBehaviour
{
    [UnityEngine.Serialization.FormerlySerializedAs("image")]
    public Image Image;
    private Color _spriteColor;

    private bool SpriteEnabled
    {
        set
        {
            if (Image != null)
                Image.enabled = value;
        }
    }

    private float SpriteAlpha
    {
        set
        {
            if (Image != null)
            {
                _spriteColor.a = value;
                Image.color = _spriteColor;
            }
        }
    }

    private void Start()
    {
        this.SpriteEnabled = false;
        // The image colour is cached once here; afterwards only its alpha changes.
        _spriteColor = Image.color;
    }

    public void Enable()
    {
        if (gameObject.activeInHierarchy)
        {
            // Stopping running coroutines makes a new hit restart the fade from zero instead of
            // overlapping it; on an inactive object nothing starts.
            StopAllCoroutines();
            StartCoroutine(FadeInThenFadeOutCoroutine());
        }
    }

    private void OnDisable()
    {
        this.SpriteAlpha = 0.0f;
        this.SpriteEnabled = false;
    }

    private IEnumerator FadeInThenFadeOutCoroutine()
    {
        const float fadeinTime = 0.2f;
        const float fadeoutTime = 3f;
        // Real time is used, so the fade keeps its pace whatever Time.timeScale is.
        float beginTime = Time.realtimeSinceStartup;
        float fadeDeltaTime = 0f;

        this.SpriteEnabled = true;

        // fade in
        while (fadeDeltaTime < fadeinTime)
        {
            this.SpriteAlpha = fadeDeltaTime / fadeinTime;
            yield return null;
            fadeDeltaTime = Time.realtimeSinceStartup - beginTime;
        }

        yield return null;
        // Alpha is set to exactly 1, since the loop stops just short of it.
        this.SpriteAlpha = 1f;

        beginTime = Time.realtimeSinceStartup;
        fadeDeltaTime = 0f;

        // fade out
        while (fadeDeltaTime < fadeoutTime)
        {
            this.SpriteAlpha = 1f - fadeDeltaTime / fadeoutTime;
            yield return null;
            fadeDeltaTime = Time.realtimeSinceStartup - beginTime;
        }

        this.SpriteAlpha = 0f;
        this.SpriteEnabled = false;
    }
}
