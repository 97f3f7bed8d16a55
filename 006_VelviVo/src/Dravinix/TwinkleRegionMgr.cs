/*
 * Flashes regions on the map. Each region's mesh is copied into a pooled child with its own
 * twinkle-shader material, and that material's alpha is tweened. Child i is reused for the i-th
 * region of each call, and new children are added when a call has more regions than there are
 * filter/renderer pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Dravinix
{
public class TwinkleRegionMgr : MonoSingleton<TwinkleRegionMgr>
{
    [InspectorReadOnly]
    public List<MeshFilter> twinkleRegionFilters = new List<MeshFilter>(1);
    [InspectorReadOnly]
    public List<MeshRenderer> twinkleRegionRenderers = new List<MeshRenderer>(1);

    public Shader twinkleShader;
    /// <summary>
    /// Used as the tween's eased progress from 0.8 to 0 over 1s, so alpha is 0, 0.8, 0, 0.8, 0 at
    /// 0, 0.25, 0.5, 0.75 and 1s: two flashes.
    /// </summary>
    AnimationCurve easeType = new AnimationCurve(new Keyframe(0, 1, 0, 0)
        , new Keyframe(0.25f, 0, 0, 0)
        , new Keyframe(0.5f, 1, 0, 0)
        , new Keyframe(0.75f, 0, 0, 0)
        , new Keyframe(1, 1, 0, 0));
    static readonly int TwinkleColor = Shader.PropertyToID("_Color");

    protected override void Construct()
    {
        
    }

    protected override void Release()
    {
        
    }

    public void PlayTwinkle(params int[] regions) {

        var cnt = Mathf.Min(twinkleRegionFilters.Count, twinkleRegionRenderers.Count);

        for (int i = 0, max = regions.Length; i < max; i++) {
            // Instantiate copies the region's shared mesh, so giving it to the twinkle filter
            // leaves the region's own mesh untouched.
            var tgtMesh = Instantiate(MonoSingleton<MapMgr>.Inst.GetMapCountryObj(regions[i]).MeshFilter.sharedMesh);
            if (i >= cnt) {
                GameObject twinkle = new GameObject("Twinkle" + i);
                twinkle.transform.SetParent(transform);
                twinkle.transform.localScale = Vector3.one;
                twinkle.transform.localPosition = Vector3.zero;
                twinkleRegionFilters.Add(twinkle.AddComponent<MeshFilter>());
                var mr = twinkle.AddComponent<MeshRenderer>();
                // Each child gets its own material, so its sharedMaterial alpha affects only that
                // child; it starts fully transparent.
                mr.material = new Material(twinkleShader);
                mr.sharedMaterial.SetColor(TwinkleColor, new Color(1, 1, 1, 0));
                mr.sortingOrder = 29;
                twinkleRegionRenderers.Add(mr);
            }

            twinkleRegionFilters[i].mesh = tgtMesh;
            // Copies the loop index so each tween's closure keeps its own child rather than the
            // final value of the shared loop variable.
            var idx = i;
            DOTween.To(() => { return 0.8f; }, 
                            (a) => {
                                twinkleRegionRenderers[idx].sharedMaterial.SetColor(TwinkleColor, 
                                    new Color(1, 1, 1, a)); 
                            }, 
                        0, 1).SetEase(easeType);
        }
    }

    [InspectorButton("闪耀动画")]
    public void TestPlay(int region)
    {
        PlayTwinkle(region);
    }

}
}
