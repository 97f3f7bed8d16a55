/*
 * Cycles an Image through the sprites named in SpriteList. It switches once Duration seconds of
 * real time have passed since the last switch. With YoyoLoop it bounces between the two ends;
 * without it, it wraps from the last sprite to the first. Names are turned into sprites by the
 * static SpriteLoader, which must be set before Awake, since Awake shows entry 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UIBinding
{
    public class UGUIImageLoopAnimationBinding : MonoBehaviour
    {
        /// <summary>
        /// index loop 
        /// if index >= Length idx=0
        /// if index <= 0 idx =0
        /// index change by Update Dir
        /// </summary>
        private Image Image;


        /// <summary>
        /// Static, so one loader is shared by every instance.
        /// </summary>
        public static Func<string, Sprite> SpriteLoader;

        public float Duration;
        public bool YoyoLoop = false;//反复动画
        public List<string> SpriteList;
        private int idx=0;
        private int Dir=1;

        private void Awake()
        {
            Image = GetComponent<Image>();
            ChangeSprite(0);
        }

        private float lastChangeTime = 0;

        void Update()
        {
            if (Image == null)
            {
                return;
            }
            // realtimeSinceStartup ignores Time.timeScale, so the animation keeps running when the
            // game is paused through timeScale.
            if (UnityEngine.Time.realtimeSinceStartup - lastChangeTime<Duration)
            {
                return;//还未达到下一个切换时间戳
            }
            // With three sprites, YoyoLoop gives 0,1,2,1,0,1,… and otherwise 0,1,2,0,1,…. Without
            // YoyoLoop, idx is set to -1 so that adding Dir (1) lands on 0.
            if (idx == SpriteList.Count - 1)
            {
                if (YoyoLoop)
                {
                    Dir= -1;                    
                }
                else
                {
                    idx = -1;
                }
            }
            else if(idx == 0)
            {
                Dir = 1;
            }
            idx += Dir;
            ChangeSprite(idx);
        }


        private void ChangeSprite(int _idx)
        {
            this.idx = _idx;
            Image.sprite = SpriteLoader(SpriteList[idx]);
            lastChangeTime = UnityEngine.Time.realtimeSinceStartup;
        }

    }
}
