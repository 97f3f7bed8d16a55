/*
 * Drives tutorial hint animations on a HUD overlay: each Warn method shows one child hint found by
 * path under this page, resets its pose and starts a DOTween on it. Clear hides every hint, kills
 * the tracked tweens and cancels pending delayed calls. Tilt and finger hints loop through
 * DOTween's own infinite loops. Swipe and joystick hints loop differently: each tween's completion
 * schedules, through the Invoker singleton, a fresh call of the same method. Every tween a Warn
 * method creates is stored in activeTweener, and every delayed restart is tagged with
 * InvokerGroup; Clear relies on both to stop all hints at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using DG;
using DG.Tweening;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    /// <summary>
    /// 可用于显示教程提示
    /// </summary>
    public class HUDTutorialPage_UGUI : AbstractPage
    {
        /// <summary>
        /// Hides all hints and drops any leftover tweens and delayed calls, so the page starts with
        /// nothing shown.
        /// </summary>
        public override void OnCreate()
        {
            Clear();
        }
        
        public override void OnBringIn()
        {
        }
        
        /// <summary>
        /// Group id attached to every delayed restart this page schedules, so Clear can cancel all
        /// of them with one call.
        /// </summary>
        int InvokerGroup
        {
            get
            {
                return 3001;
            }
        }
        #region 清空
        /// <summary>
        /// 对象名字典
        /// </summary>
        static Dictionary<string, string> ItemsDic = new Dictionary<string, string>
        {
            {"LeftTilt", "Top/LeftTilt"},
            {"RightTilt", "Top/RightTilt"},
            {"SwipeLeft", "Top/SwipeLeft"},
            {"SwipeRight", "Top/SwipeRight"},
            {"SwipeDown", "Top/SwipeDown"},
            {"Finger", "Finger"},
            {"Handle", "Handle"},
        };
        
        /// <summary>
        /// 动态补间
        /// </summary>
        List<Tweener> activeTweener = new List<Tweener>();
        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Keys are the names the Warn methods use, and values are child paths relative to this
            // page. Paths that do not resolve are skipped here, so a missing hint object does not
            // stop Clear.
            foreach (var item in ItemsDic)
            {
                Transform fieldTrans = transform.Find(item.Value);
                if (fieldTrans != null)
                {
                    fieldTrans.gameObject.SetActive(false);
                }
            }

            // Kill(false) stops each tween without jumping it to its end, so no completion
            // callback runs and no new restart is scheduled from here.
            foreach (var item in activeTweener)
            {
                if (item != null)
                {
                    item.Kill(false);
                }
            }
            // Killed tweens are not reused; each Warn call adds a new one, so the list is emptied
            // here.
            activeTweener.Clear();
            
            // Cancels restarts that a finished swipe or joystick tween has already scheduled.
            // Without this, a hint would reappear 0.5 s or 1 s after Clear and resume its loop.
            MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(InvokerGroup);
        }
        #endregion
        
        #region 提示演示
        public void WarnLeftTilt()
        {
            // Also turns on the object at this absolute scene path before showing the tilt hint.
            UnityUtils.SetGameOjectActive("Canvas/UIParent/BaseParent/HUDPage/TopRight/PosAdapter/Container/PauseBtn", true, null);
            Transform target = transform.Find(ItemsDic["LeftTilt"]);
            target.gameObject.SetActive(true);
            // The angle is reset to zero so repeated calls start from the same pose. The tween
            // then rotates to 20 degrees on z over 1.5 s and restarts from zero forever
            // (SetLoops(-1)). SetUpdate(true) keeps it running while Time.timeScale is 0.
            target.localEulerAngles = Vector3.zero;
            Tweener tweener = DOTween.To(()=> { return target.localEulerAngles; }, x=> { target.localEulerAngles = x; }, new Vector3(0, 0, 20.0f), 1.5f).SetUpdate(true).SetEase(Ease.OutQuad).SetLoops(-1);
            activeTweener.Add(tweener);
        }
        
        public void WarnRightTilt()
        {
            Transform target = transform.Find(ItemsDic["RightTilt"]);
            target.gameObject.SetActive(true);
            // Same as the left tilt but toward -20 degrees, so the hint rocks the other way.
            target.localEulerAngles = Vector3.zero;
            Tweener tweener = DOTween.To(()=> { return target.localEulerAngles; }, x=> { target.localEulerAngles = x; }, new Vector3(0, 0, -20.0f), 1.5f).SetUpdate(true).SetEase(Ease.OutQuad).SetLoops(-1);
            activeTweener.Add(tweener);
        }

        /// <summary>
        /// tweenStartDelay only delays the first pass, because each restart calls back with 0. The
        /// cycle is: the delay, a 1 s move from x 200 to x -60, a 0.5 s pause, then repeat.
        /// </summary>
        public void WarnSwipeLeft(float tweenStartDelay)
        {
            Transform parent = transform.Find(ItemsDic["SwipeLeft"]);
            parent.gameObject.SetActive(true);
            Transform target = parent.Find("Sprite_hand");
            // Resetting the hand position on every call makes each loop start at the same point. A
            // new tween is added to activeTweener each cycle, so the list grows until Clear
            // empties it.
            target.localPosition = new Vector3(200, -90, 0);
            Tweener tweener = DOTween.To(()=> { return target.localPosition; }, x=> { target.localPosition = x; }, new Vector3(-60, -90, 0), 1.0f).SetUpdate(true).SetDelay(tweenStartDelay).SetEase(Ease.OutQuad).OnComplete(()=> 
            {
                // The restart goes through the Invoker with InvokerGroup rather than a DOTween
                // loop. This gives a 0.5 s pause between swipes that Clear can cancel.
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(()=> 
                {
                    WarnSwipeLeft(0);
                }, 0.5f, InvokerGroup);
            });
            activeTweener.Add(tweener);
        }
        
        /// <summary>
        /// Mirror of WarnSwipeLeft: the hand moves from x -100 to x 160 at y -90.
        /// </summary>
        public void WarnSwipeRight(float tweenStartDelay)
        {
            Transform parent = transform.Find(ItemsDic["SwipeRight"]);
            parent.gameObject.SetActive(true);
            Transform target = parent.Find("Sprite_hand");
            target.localPosition = new Vector3(-100, -90, 0);
            Tweener tweener = DOTween.To(()=> { return target.localPosition; }, x=> { target.localPosition = x; }, new Vector3(160, -90, 0), 1.0f).SetUpdate(true).SetDelay(tweenStartDelay).SetEase(Ease.OutQuad).OnComplete(()=> 
            {
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(()=> 
                {
                    WarnSwipeRight(0);
                }, 0.5f, InvokerGroup);
            });
            activeTweener.Add(tweener);
        }
        
        /// <summary>
        /// Vertical variant: the hand drops from y 60 to y -200 at x 55, then repeats after 0.5 s.
        /// </summary>
        public void WarnSwipeDown(float tweenStartDelay)
        {
            Transform parent = transform.Find(ItemsDic["SwipeDown"]);
            parent.gameObject.SetActive(true);
            Transform target = parent.Find("Sprite_hand");
            target.localPosition = new Vector3(55, 60, 0);
            Tweener tweener = DOTween.To(()=> { return target.localPosition; }, x=> { target.localPosition = x; }, new Vector3(55, -200, 0), 1.0f).SetUpdate(true).SetDelay(tweenStartDelay).SetEase(Ease.OutQuad).OnComplete(()=> 
            {
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(()=> 
                {
                    WarnSwipeDown(0);
                }, 0.5f, InvokerGroup);
            });
            activeTweener.Add(tweener);
        }
        
        public void WarnFireMissile()
        {
            UnityUtils.SetGameOjectActive("Canvas/UIParent/BaseParent/HUDPage/Right/PosAdapter/Container/FireBtns/MissileBtn", true, null);
            GameObject gameObject = null;
            if (ProfileMgr.LocalUserProfile.GetBattleRealControlPad(GameMode.Auto))
            {
                gameObject = GameObject.Find("Canvas/UIParent/BaseParent/HUDPage/Right/PosAdapter/Container/FireBtns/MissileBtn");
            }
            else
            {
                gameObject = GameObject.Find("Canvas/UIParent/BaseParent/HUDPage/Right/PosAdapter/Container/FireBtns/MissileBtn");
            }
            Transform target = transform.Find(ItemsDic["Finger"]);
            // TransformPoint places the finger at (-300, -30) in the button's local space, so the
            // offset follows the button's scale and rotation. With an unscaled, unrotated button,
            // the finger sits 300 units left of its pivot and 30 below.
            target.position = gameObject.transform.TransformPoint(new Vector3(-300, -30, 0));
            target.gameObject.SetActive(true);
            
            // The start is read after the world position is set, so origin is the finger's local
            // position next to the button. The yoyo moves it 100 units right and back, 0.6 s each
            // way with InQuad, forever.
            Vector3 origin = target.localPosition;
            Tweener tweener = DOTween.To(()=> { return target.localPosition; }, x=> { target.localPosition = x; }, origin + new Vector3(100, 0, 0), 0.6f).SetUpdate(true).SetEase(Ease.InQuad).SetLoops(-1, LoopType.Yoyo);
            activeTweener.Add(tweener);
        }
        
        /// <summary>
        /// Same finger hint as WarnFireMissile, aimed at the cannon button path.
        /// </summary>
        public void WarnFireCannon()
        {
            UnityUtils.SetGameOjectActive("Canvas/UIParent/BaseParent/HUDPage/Right/PosAdapter/Container/FireBtns/CannonBtn", true, null);
            GameObject gameObject = null;
            
            if (ProfileMgr.LocalUserProfile.GetBattleRealControlPad(GameMode.Auto))
            {
                gameObject = GameObject.Find("Canvas/UIParent/BaseParent/HUDPage/Right/PosAdapter/Container/FireBtns/CannonBtn");
            }
            else 
            {
                gameObject = GameObject.Find("Canvas/UIParent/BaseParent/HUDPage/Right/PosAdapter/Container/FireBtns/CannonBtn");
            }
            Transform target = transform.Find(ItemsDic["Finger"]);
            target.position = gameObject.transform.TransformPoint(new Vector3(-300, -30, 0));
            target.gameObject.SetActive(true);
            
            Vector3 origin = target.localPosition;
            Tweener tweener = DOTween.To(()=> { return target.localPosition; }, x=> { target.localPosition = x; }, origin + new Vector3(100, 0, 0), 0.6f).SetUpdate(true).SetEase(Ease.InQuad).SetLoops(-1, LoopType.Yoyo);
            activeTweener.Add(tweener);
        }
        
        /// <summary>
        /// direction 0 moves the handle right, 1 moves it up, and any other value moves it left,
        /// each by 130 local units. For example, if the handle's local position at the joystick is
        /// (10, 20), direction 1 targets (10, 150).
        /// </summary>
        public void WarnHandleJoystick(int direction)
        {
            GameObject gameObject = GameObject.Find("Canvas/UIParent/BaseParent/HUDPage/Left/PosAdapter/Container/Joysticks/Joystick");
            Transform target = transform.Find(ItemsDic["Handle"]);
            // Snapping to the joystick's world position on each call makes every restart begin
            // from the joystick again.
            target.position = gameObject.transform.position;
            target.gameObject.SetActive(true);
            Vector3 origin = target.localPosition;
            if (direction == 0)
            {
                origin = origin + new Vector3(130, 0, 0);
            }
            else if (direction == 1)
            {
                origin = origin + new Vector3(0, 130, 0);
            }
            else 
            {
                origin = origin + new Vector3(-130, 0, 0);
            }
            // A linear 1 s move is followed by a 1 s delayed call of this method with the same
            // direction, so one cycle lasts 2 s. Clear can cancel the cycle through InvokerGroup.
            Tweener tweener = DOTween.To(()=> { return target.localPosition; }, x=> { target.localPosition = x; }, origin, 1).SetUpdate(true).SetEase(Ease.Linear).OnComplete(()=>
            {
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(()=>
                {
                    WarnHandleJoystick(direction);
                }, 1, InvokerGroup);
            });
            activeTweener.Add(tweener);
        }
        #endregion
        
        /// <summary>
        /// Opens the page named PopPage_SkipTutorial as a tip page with no parameters.
        /// </summary>
        public void OnTapSkip()
        {
            PageMgr.ShowTipPage("PopPage_SkipTutorial", null);
        }

        public void ShowTopTips(string tipsKey)
        {
            //语音
            PageHepler.PlayUIClipOnLanguage(tipsKey, true);
            
            //文字
            Transform top = transform.Find("Top/TopTitle");
            // tipsKey serves as both the voice clip key and the localization key for the title
            // text.
            top.GetComponentInChildren<Text>().text = LanguageManager.GetValue(tipsKey);
            top.gameObject.SetActive(true);
            top.localPosition = new Vector3(0, 40, 0);
            // Slides the title from y 40 to y -40 over 0.5 s. This tween is not stored in
            // activeTweener, and without SetUpdate(true) it runs on scaled time.
            DOTween.To(()=> { return top.localPosition; }, x=> { top.localPosition = x; }, new Vector3(0, -40, 0), 0.5f);
        }
    }
}
