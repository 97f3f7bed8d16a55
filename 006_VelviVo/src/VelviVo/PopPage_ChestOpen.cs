/*
 * Plays a chest-opening popup and then routes the player to a reward page. On bring-in it reads
 * the chest id and an optional onShow callback from the page parameters, records the request time
 * and clears the response flag, then plays the drop animation. A "UserProfileUpdate" message sets
 * that flag, and the listener exists only while the component is enabled. Tapping the chest or
 * skip checks the flag against a ten-second window measured from bring-in. With a response, the
 * temporary chest rewards go to a follow-up tip page; otherwise the page closes through a path
 * that first invokes the caller's "handle" callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChestOpen : AbstractPage
    {
        #region ui binding

        private UIBinding.Property<string> _privateChestIconProperty = new UIBinding.Property<string>();

        public string ChestIcon
        {
            get { return _privateChestIconProperty.GetValue(); }
            set { _privateChestIconProperty.SetValue(value); }
        }

        #endregion

        private void OnUserProfileUpdate()
        {
            // This only signals that the server answered; the rewards themselves are read from
            // RewardResponseHandler when the player taps.
            gotResponse = true;
        }

        private void OnEnable()
        {
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        public override void OnCreate()
        {
        }

        /// <summary>
        /// The window is in seconds and compared against Time.time differences, so it runs in
        /// scaled game time from the moment recorded in OnBringIn.
        /// </summary>
        private static int MaxWaitRequestSec = 10;

        private float requestTime = 0;
        private bool gotResponse = false;
        private Action onShow;
        private int chestId = 0;

        public override void OnBringIn()
        {
            // Without a chestId key the previous chest, request time and response flag stay as
            // they were, though the animation below still replays.
            if (Param.ContainsKey("chestId"))
            {
                chestId = Param.TryPopGet("chestId", 0);
                onShow = Param.TryPopGet("onShow", (Action) null);
                onShow?.Invoke();
                ChestIcon = UIDataUtils.GetChestIcon(chestId);
                requestTime = Time.time;
                gotResponse = false;
            }

            OpenChest();
            UnitsAudioHelper.PlayUIClip("ChestDown");
        }


        public void OnTapChest()
        {
            // Example: bring-in at Time.time 5 and a tap at 16 with no response gives 11 > 10, so
            // the page closes through the error path; a tap at 12 does nothing and the player must
            // tap again.
            if (!gotResponse && Time.time - requestTime > MaxWaitRequestSec)
            {
                Debugger.LogWarning("获取服务端回调超时,关闭界面!");
                ExitOnError();
            }

            if (gotResponse)
            {
                var rewards = RewardResponseHandler.GetTempChestContent();
                if (rewards.Count > 0)
                {
                    ExitPage();
                    // "handle" is read with TryGetValue and passed on to the next page rather than
                    // invoked here, so the follow-up page decides when the caller is notified.
                    var callback = Param.TryGetValue("handle", out var raw) ? (Action)raw : null;
                    PageMgr.ShowTipPage("PopPage_ChestInclude",
                        PageParam.Hash("rewardContent", rewards, "extraRewards", RewardResponseHandler.TempExtraRewards, "handle", callback, "isChest", true));
                    
                }
                else
                {
                    ExitOnError();
                }
            }
        }

        public void OnTapSkip()
        {
            if (!gotResponse && Time.time - requestTime > MaxWaitRequestSec)
            {
                Debugger.LogWarning("获取服务端回调超时,关闭界面!");
                ExitOnError();
            }

            if (gotResponse)
            {
                var rewards = RewardResponseHandler.GetTempChestContent();
                // Unlike OnTapChest, which passes the extra rewards under their own key, the skip
                // path merges them into the same list before showing the balance page.
                if (RewardResponseHandler.TempExtraRewards != null)
                {
                    rewards.AddRange(RewardResponseHandler.TempExtraRewards);
                }

                if (rewards.Count > 0)
                {
                    ExitPage();
                    var callback = Param.TryGetValue("handle", out var raw) ? (Action)raw : null;
                    PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", rewards, "handle", callback, "isChest", true));
                }
                else
                {
                    ExitOnError();
                }
            }
            // Skipping before a response, while still inside the window, also leaves through the
            // error path and runs the "handle" callback.
            if (!gotResponse && Time.time - requestTime <= MaxWaitRequestSec)
            {
                ExitOnError();
            }
            ExitPage();

        }

        /// <summary>
        /// The caller's "handle" callback is invoked before hiding, when one was passed, so the
        /// caller learns that the flow ended without a reward page.
        /// </summary>
        private void ExitOnError()
        {
            var callback = Param.TryGetValue("handle", out var raw) ? (Action)raw : null;
            callback?.Invoke();
            ExitPage();
        }

        private void ExitPage()
        {
            Hide(false);
            

        }

        [Header("位置动画参数")] [SerializeField] public Vector2DOTweenData position = new Vector2DOTweenData();
        [Header("跳跃高度")] public float jumpPower = 100;
        [Header("旋转参数")] [SerializeField] public Vector3DOTweenData rotation = new Vector3DOTweenData();
        [Header("Alpha参数")] [SerializeField] public FloatDoTweenData alpha = new FloatDoTweenData();
        [Header("Scale参数")] [SerializeField] public Vector3DOTweenData scale = new Vector3DOTweenData();
        public Image chestImage;

        /// <summary>
        /// Three tweens start together: a single-jump move from position.StartValue to EndValue
        /// whose completion starts the rotation, a fade, and a scale. Each one is restarted, so
        /// replaying from the inspector resets it to its start values.
        /// </summary>
        [InspectorButton(InspectorDiplayMode.PlayModeOnly, "测试动画")]
        public void OpenChest()
        {
            chestImage.rectTransform.anchoredPosition = position.StartValue;
            chestImage.rectTransform
                .DOJumpAnchorPos(position.EndValue, jumpPower, 1, position.Duration, true)
                .OnStepComplete(() =>
                {
                    chestImage.transform
                        .DOLocalRotate(rotation.EndValue, rotation.Duration, RotateMode.Fast)
                        .ChangeStartValue(rotation.StartValue)
                        .SetEase(rotation.AnimationCurve).Restart();
                }).SetEase(position.AnimationCurve).Restart();


            // The current colour is copied and only its alpha is overridden, so the fade keeps the
            // image's RGB and starts from alpha.StartValue.
            Color setColor = chestImage.color;
            setColor.a = alpha.StartValue;
            chestImage
                .DOFade(alpha.EndValue, alpha.Duration)
                .ChangeStartValue(setColor)
                .SetEase(alpha.AnimationCurve)
                .Restart();

            chestImage.rectTransform
                .DOScale(scale.EndValue, scale.Duration)
                .ChangeStartValue(scale.StartValue)
                .SetEase(scale.AnimationCurve)
                .Restart()
                ;
        }
    }
}
