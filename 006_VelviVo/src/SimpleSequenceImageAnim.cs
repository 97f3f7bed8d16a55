/*
 * Flips a RawImage through textureList once on each PlayAnim call, spreading totalTime evenly over
 * the frames in unscaled time and hiding the image before and after the pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class SimpleSequenceImageAnim : MonoBehaviour
{

    private RawImage img;
    private Coroutine changeSpriteRoutine;
    public List<Texture2D> textureList = new List<Texture2D>();
    public float totalTime = 1;

    private void OnValidate()
    {
        if(img == null)
        {
            img = GetComponent<RawImage>();
        }
    }
    private void Awake()
    {
        OnValidate();
    }
    private void Reset()
    {
        OnValidate();
        textureList.Clear();
    }

    private void OnDisable()
    {
        img.enabled = false;
        if (changeSpriteRoutine != null)
        {
            StopCoroutine(changeSpriteRoutine);
            changeSpriteRoutine = null;
        }
    }

    public void PlayAnim() 
    {
        // StartCoroutine cannot run on an inactive object, so calls while inactive are ignored; a
        // pass already running restarts from the first frame.
        if (gameObject.activeInHierarchy)
        {
            if (changeSpriteRoutine != null)
                StopCoroutine(changeSpriteRoutine);
            changeSpriteRoutine = StartCoroutine(ChangeSprite());
        }
    }

    IEnumerator ChangeSprite()
    {
        img.enabled = true;
        int count = textureList.Count;
        // For example totalTime 1 with four textures shows each for 0.25 s; an empty list skips
        // the loop and hides the image straight away.
        float t = totalTime / count;
        for (int i = 0; i < count; i++)
        {
            img.texture = textureList[i];
            yield return new WaitForSecondsRealtime(t);
        }
        img.enabled = false;
    }
}
