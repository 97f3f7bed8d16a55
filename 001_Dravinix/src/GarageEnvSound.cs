using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    /// <summary>
    /// Loops the garage ambience clips on this object and, while CanPlayBirdSound allows it, plays
    /// random bird calls.
    /// </summary>
    public class GarageEnvSound : MonoSingleton<GarageEnvSound>
    {
        #region fields
        public string[] envSoundArr = { "GarageEnv" };

        Dictionary<string, AudioSource> audioDic = new Dictionary<string, AudioSource>();

        string[] birdSoundArr = { "BirdSound1", "BirdSound3", "BirdSound4" };

        //环境声音参数
        public float soundFadeTime = 0.5f;

        /// <summary>
        /// Only the x, y and z values are used, as three discrete choices picked at random. No
        /// values in between are chosen.
        /// </summary>
        [Header("间隔时间随机")]
        public Vector3 birdSoundIntervalRange = new Vector3(10, 15, 20);

        [Header("开始播放的延迟时间随机")]
        public Vector2 birdSoundBeginDelayRange = new Vector2(10f, 15f);

        /// <summary>
        /// Two discrete scale choices, not a min and max pair, so the order of the values does not
        /// matter.
        /// </summary>
        [Header("音量系数随机")]
        public Vector2 birdSoundVolumeScaleRange = new Vector2(1.0f, 0.5f);

        /// <summary>
        /// Starts at 0, so the ambience is silent until SetEnvVolumeScale raises it.
        /// </summary>
        float uiVolumeScale;

        float nextPlayTime;

        bool preCanplay;

        AudioSource birdSource;
        #endregion

        #region method

        #region override
        protected override void Construct()
        {
            InitSoundClip();
        }

        protected override void Release()
        { }

        protected virtual string[] GetEnvSoundClipArr()
        {
            return envSoundArr;
        }
        #endregion

        #region init
        void InitSoundClip()
        {
            var soundArr = GetEnvSoundClipArr();

            bool isMute = !BGMController.SoundOn;

            foreach (string i in soundArr)
            {
                AudioClip clip = UnitsAudioHelper.GetAudioClip(i, false);
                AudioSource audio = this.gameObject.AddComponent<AudioSource>();
                audio.clip = clip;
                audio.playOnAwake = false;
                audio.loop = true;
                audio.mute = isMute;
                audio.Play();

                audioDic[i] = audio;

                // Runs once per clip. Sources added later are simply covered by the next call.
                RefreshVolume();
            }
        }
        #endregion

        #region function
        public void SetEnvVolumeScale(float targetVolumeScale)
        {
            // The string form is required so the coroutine started by name can be stopped by name,
            // which lets a new target replace a fade in progress.
            StopCoroutine("FadeVolumeScale");
            StartCoroutine("FadeVolumeScale", targetVolumeScale);
        }

        IEnumerator FadeVolumeScale(float targetVolumeScale)
        {
            var startTime = Time.time;
            float needTime = soundFadeTime;

            float start = uiVolumeScale;
            while (Time.time - startTime < needTime)
            {
                var rate = (Time.time - startTime) / needTime;
                uiVolumeScale = Mathf.Lerp(start, targetVolumeScale, rate);
                RefreshVolume();
                yield return null;
            }
            // Snaps to the target after the loop so the final value is exact.
            uiVolumeScale = targetVolumeScale;
            RefreshVolume();
        }

        void RefreshVolume()
        {
            foreach (var kvp in audioDic)
            {
                AudioSource audioSource = kvp.Value;
                if (audioSource != null)
                {
                    var audioVolume = UnitsAudioHelper.GetAudioVolume(kvp.Key);
                    audioSource.volume = audioVolume * uiVolumeScale;
                }
            }
        }

        public void TurnSound(bool mute)
        {
            // Covers every AudioSource on this object, including the bird source.
            foreach (var tempSource in this.GetComponents<AudioSource>())
            {
                tempSource.mute = mute;
            }
        }

        void LateUpdate()
        {
            if (BGMController.CanPlayBirdSound != null && BGMController.CanPlayBirdSound())
            {
                if (!preCanplay)
                {
                    // On the first frame birds become allowed, the first call waits one of the two
                    // delay values, 10 or 15 s by default.
                    nextPlayTime = Time.time + birdSoundBeginDelayRange[UnityEngine.Random.Range(0, 2)];
                    preCanplay = true;
                }

                // A new call only starts once the previous one has ended and the timer has passed.
                // The interval is counted from when a call starts.
                if (!IsPlayingBirdSound() && nextPlayTime < Time.time)
                {
                    PlayBirdSound();

                    int intervalIndex = UnityEngine.Random.Range(0, 3);
                    float interval = birdSoundIntervalRange[intervalIndex];
                    nextPlayTime = Time.time + interval;
                }
            }
            else
            {
                preCanplay = false;
            }
        }

        void PlayBirdSound()
        {
            // With sound off, no call plays, but the timer is still re-armed by the caller.
            if (!BGMController.SoundOn)
            {
                return;
            }

            if (!birdSource)
            {
                birdSource = this.gameObject.AddComponent<AudioSource>();
                birdSource.playOnAwake = false;
                birdSource.loop = false;
                // Created unmuted. TurnSound mutes it later along with the other sources.
                birdSource.mute = false;
            }

            int soundIndex = UnityEngine.Random.Range(0, 3);
            string soundName = birdSoundArr[soundIndex];
            float audioVolume = UnitsAudioHelper.GetAudioVolume(soundName);

            birdSource.clip = UnitsAudioHelper.GetAudioClip(soundName, false);
            birdSource.volume = audioVolume * birdSoundVolumeScaleRange[UnityEngine.Random.Range(0, 2)];//浮动一下音量
            birdSource.Play();
        }

        bool IsPlayingBirdSound()
        {
            return birdSource && birdSource.isPlaying;
        }
        #endregion
        #endregion
    }
}
