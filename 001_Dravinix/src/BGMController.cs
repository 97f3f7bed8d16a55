using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    using GameMode = Dravinix.Base.EF5.GameMode;

    [RequireComponent(typeof(AudioSource))]
    public class BGMController : MonoSingleton<BGMController>
    {
        public const string MainMenuMusic = "MainMenuMusic";
        public const string InGameMusic = "InGameMusic";
        public const string InGameMusic_1v1 = "InGameMusic_1v1";
        public const string InGameMusic_2v2 = "InGameMusic_2v2";
        public const string InGameMusic_boss = "InGameMusic_boss";
        public const string InGameMusic_dare = "InGameMusic_dare";
        public const string InGameMusic_endless = "InGameMusic_endless";
        public const string InGameMusic_Territory = "InGameMusic_Territory";
        public const string InGameMusic_Airbase = "InGameMusic_Airbase";
        public static Func<bool> CanPlayBirdSound = null;

        /// <summary>
        /// An absent key counts as on, so a fresh install starts with music enabled.
        /// </summary>
        public static bool MusicOn
        {
            get
            {
                return !PlayerPrefs.HasKey("MusicOn") || PlayerPrefs.GetInt("MusicOn") > 0;
            }
            set
            {
                PlayerPrefs.SetInt("MusicOn", value ? 1 : 0);

                // Broadcast without requiring a listener, so setting this before the controller
                // exists does not fail. The mute is applied when the next track starts.
                Messenger<bool>.Broadcast("SwitchMusic", value, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }

        public static bool SoundOn
        {
            get
            {
                return !PlayerPrefs.HasKey("SoundOn") || PlayerPrefs.GetInt("SoundOn") > 0;
            }
            set
            {
                PlayerPrefs.SetInt("SoundOn", value ? 1 : 0);

                // The garage ambience is muted only if it already exists. A later instance reads
                // the setting when it builds its sources.
                if (MonoSingleton<GarageEnvSound>.Exist())
                {
                    MonoSingleton<GarageEnvSound>.Inst.TurnSound(!value);
                }
            }
        }

        #region MonoSingleton
        protected override void Construct()
        {
            Messenger<bool>.AddListener("SwitchMusic", OnSwitchMusic);
        }

        protected override void Release()
        {
            Messenger<bool>.RemoveListener("SwitchMusic", OnSwitchMusic);
        }
        #endregion

        #region MonoSingleton2
        void OnSwitchMusic(bool val)
        {
            audioSource.mute = !val;
        }
        #endregion

        AudioSource audioSource = null;

        void Start()
        {
            audioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Modes without a case, including the dare and endless modes, fall back to the generic
        /// in-game track.
        /// </summary>
        [ContextMenu("播放音乐")]
        public void PlayInGameMusic(GameMode mode)
        {
            string musicName = InGameMusic;

            switch (mode)
            {
                case GameMode.GM_TEST1V1:
                    musicName = InGameMusic_1v1;
                    break;
                case GameMode.GM_TEST2V2:
                case GameMode.GM_TEST2V2_DARE:
                    musicName = InGameMusic_2v2;
                    break;
                case GameMode.GM_TEST_BOSS:
                    musicName = InGameMusic_boss;
                    break;
                case GameMode.GM_EMPIRE_SCRAMBLE:
                    musicName = InGameMusic_Territory;
                    break;
                case GameMode.GM_PLANET_DRONE_BATTLE:
                    musicName = InGameMusic_Airbase;
                    break;
            }

            PlayMusic(musicName);
        }

        public void PlayMusic(string name)
        {
            // Re-applies the saved mute on every track change, so a switch missed while no
            // listener was present still takes effect.
            bool musicOn = MusicOn;
            OnSwitchMusic(musicOn);

            // Cancels any running fade, otherwise it would keep driving the new track's volume
            // toward zero.
            StopAllCoroutines();
            audioSource.clip = UnitsAudioHelper.GetAudioClip(name, false);
            audioSource.volume = UnitsAudioHelper.GetAudioVolume(name);
            audioSource.loop = true;
            audioSource.Play();
        }

        public void PlayMainMenuMusic()
        {
            PlayMusic(BGMController.MainMenuMusic);
        }

        public void PlayAirbaseMusic()
        {
            PlayMusic("MyAirbaseEnv");
        }

        /// <summary>
        /// Ducks to 60% of the main menu's configured volume whatever track is playing. For
        /// example, a configured volume of 0.5 becomes 0.3.
        /// </summary>
        public void DecreaseMainMenuVolume()
        {
            if (audioSource != null)
            {
                audioSource.volume = UnitsAudioHelper.GetAudioVolume(MainMenuMusic) * 0.6f;
            }
        }

        public void RecoverMainMenuVolume()
        {
            if (audioSource != null)
            {
                audioSource.volume = UnitsAudioHelper.GetAudioVolume(MainMenuMusic);
            }
        }

        [ContextMenu("淡出音乐")]
        public void FadeOut()
        {
            StopAllCoroutines();
            StartCoroutine(FadeOut_enum());
        }

        IEnumerator FadeOut_enum()
        {
            // Uses real time, so the fade still finishes when Time.timeScale is 0. It lasts 1.5 s.
            // At 0.75 s a start volume of 0.8 has dropped to 0.4.
            var startTime = Time.realtimeSinceStartup;
            float needTime = 1.5f; //淡出时间

            float startVom = audioSource.volume;

            while (Time.realtimeSinceStartup - startTime < needTime)
            {
                var rate = (Time.realtimeSinceStartup - startTime) / needTime;
                audioSource.volume = Mathf.Lerp(startVom, 0, rate);
                yield return null;
            }

            // Forces exact silence, because the last frame inside the loop stops short of rate 1.
            // Playback continues at zero volume.
            audioSource.volume = 0;
        }
    }
}
