/*
 * Resolves audio ids to clip names and volumes from a JSON config and plays them, with every
 * id-based play and stop call gated on BGMController.SoundOn. LoadAudioConfigData fills two static
 * dictionaries keyed by a plain id or by id plus a SoundType suffix. Positional and attached
 * sounds go through AudioManager.Inst, which returns an int play id used for stopping. UI sounds
 * are loaded through AudioLoader and played one-shot on the active AudioListener, and both loader
 * delegates must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public class UnitsAudioHelper
    {
        /// <summary>
        /// Both dictionaries share keys: the name dictionary holds the first comma field and the
        /// volume dictionary the second.
        /// </summary>
        private static Dictionary<string, string> audioNameDic = new Dictionary<string, string>();
        private static Dictionary<string, float> audioVolumeDic = new Dictionary<string, float>();
        private static AudioClip buttonClickAudioClip;
        public static Func<string, AudioClip> AudioLoader;
        public static Func<string> AudioConfigLoader;

        public static void LoadAudioConfigData()
        {
            // Clearing first means a reload drops ids that the new config no longer contains.
            audioNameDic.Clear();
            audioVolumeDic.Clear();
            // The config must deserialize to a JSON object, and each value is read through its
            // string form.
            IDictionary list = MiniJSON.Json.Deserialize(AudioConfigLoader()) as IDictionary;

            foreach (DictionaryEntry pair in list)
            {
                string id = pair.Key.ToString();
                // For a value "clipA,0.5" the name is "clipA" and the volume 0.5; fields after the
                // second are ignored.
                string[] xx = pair.Value.ToString().Split(',');
                audioNameDic[id] = xx[0];
                if (xx.Length > 1)
                {
                    // float.Parse uses the invariant culture and throws on malformed text, which
                    // stops loading the remaining entries.
                    audioVolumeDic[id] = float.Parse(xx[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    // A value with no comma, such as "clipA", gets full volume 1.
                    audioVolumeDic[id] = 1;
                }
            }
        }

        public static string GetAudioPath(string id)
        {
            return GetAudioName(id);
        }

        public static string GetAudioPath(string id, SoundType soundType)
        {
            return GetAudioName(id, soundType);
        }

        public static string GetAudioName(string id, SoundType soundType)
        {
            // Enum ToString gives the member name, so id "tank" with SoundType.fire looks up
            // "tank_fire".
            string key = id + "_" + soundType.ToString();
            string name;
            audioNameDic.TryGetValue(key, out name);
            return name;
        }

        public static string GetAudioName(string id)
        {
            string name;
            audioNameDic.TryGetValue(id, out name);
            return name;
        }

        public static float GetAudioVolume(string id, SoundType soundType)
        {
            string key = id + "_" + soundType.ToString();
            float volume;
            if (!audioVolumeDic.TryGetValue(key, out volume))
            {
                volume = 1;
            }
            return volume;
        }

        public static float GetAudioVolume(string id)
        {
            float volume;
            if (!audioVolumeDic.TryGetValue(id, out volume))
            {
                volume = 1;
            }
            return volume;
        }


        /// <summary>
        /// Returns AudioManager's play id, or -1 when sound is off or the config has no clip for
        /// this unit and sound type.
        /// </summary>
        public static int PlayClip(string unitCode, Vector3 pos, SoundType soundType)
        {
            if (!BGMController.SoundOn)
            {
                return -1;
            }

            string clipId = GetAudioName(unitCode, soundType);

            // A config name of "none" explicitly silences that unit's sound type.
            if (clipId == null || clipId == "none")
            {
                return -1;
            }

            float volume = GetAudioVolume(unitCode, soundType);
            return AudioManager.Inst.PlayClip(clipId, pos, volume);
        }

        // 根據 id 獲取 AudioClip
        public static AudioClip GetAudioClip(string clipId, bool isEnglish = false)
        {
            string audioPath = GetAudioPath(clipId);
            // The suffix goes onto the resolved path, so only the loaded asset changes; PlayUIClip
            // still takes the volume from the unsuffixed id.
            if (isEnglish) audioPath += "_EN";
            return AudioLoader(audioPath);
        }

        /// <summary>
        /// Holds whatever the last PlayUIClip returned. PlaySound hands back the listener's shared
        /// AudioSource, so stopping it also stops other one-shots played on that source.
        /// </summary>
        private static AudioSource currentUISource;

        // 播放 UI 音樂
        public static AudioSource PlayUIClip(string clipId, bool isEnglish = false)
        {
            if (!BGMController.SoundOn)
            {
                return null;
            }

            float volume = GetAudioVolume(clipId);
            // PlaySound returns null when the clip is missing, the scaled volume is at most 0.01
            // or no listener is usable, and that null replaces the stored source.
            currentUISource = PlaySound(GetAudioClip(clipId, isEnglish), volume);
            return currentUISource;
        }

        public static void StopCurrentUIClip()
        {
            if (currentUISource != null) currentUISource.Stop();
        }

        //在pos位置處創建AudioSource，播放指定id的音效
        public static int PlayClip(string clipId, Vector3 pos)
        {
            if (!BGMController.SoundOn)
            {
                return -1;
            }

            float volume = GetAudioVolume(clipId);
            string path = GetAudioPath(clipId);
            // AudioManager receives the config's clip name rather than the id, with that id's
            // volume.
            return AudioManager.Inst.PlayClip(path, pos, volume);
        }

        //將AudioSource掛到target上，播放指定id的音效（掛到GameObject上的音效會隨著GameObject的移動而移動）
        public static int PlayClip(string clipId, Transform target)
        {
            if (!BGMController.SoundOn)
            {
                return -1;
            }

            float volume = GetAudioVolume(clipId);
            string path = GetAudioPath(clipId);
            return AudioManager.Inst.PlayClip(path, target, volume);
        }

        //停止播放指定id的音效，如果播放指定id的音效的AudioSource存在，就會停止這個AudioSource的播放
        public static void StopClip(int playID)
        {
            // While sound is off the request is skipped, so sounds begun before it was turned off
            // are not stopped here.
            if (BGMController.SoundOn)
            {
                AudioManager.Inst.StopClip(playID);
            }
        }

        // 停止播放所有當前音效
        public static void StopAllClips()
        {
            if (BGMController.SoundOn)
            {
                AudioManager.Inst.StopAllClips();
            }
        }

        /// <summary>
        /// The first non-null clip is cached, so later calls return it whatever clipId they pass; a
        /// null result is retried next time.
        /// </summary>
        public static AudioClip GetButtonAudioClip(string clipId)
        {
            if(buttonClickAudioClip == null)
            {
                buttonClickAudioClip = GetAudioClip(clipId);
            }
            return buttonClickAudioClip;
        }

        //獲取指定id的音效的AudioSource
        public static List<MyBaseAudioSource> GetAudioSourceList(List<int> playIDList)
        {
            return AudioManager.Inst.GetAudioSourceList(playIDList);
        }

        public static void SetGarageEnvVolumeScale(float volumeScale)
        {
            if (GarageEnvSound.Exist())
                GarageEnvSound.Inst.SetEnvVolumeScale(volumeScale);
        }

        #region OLD
        /// <summary>
        /// Global sound volume multiplier.
        /// </summary>
        static bool mLoaded = false;
        /// <summary>
        /// mGlobalVolume is read lazily from PlayerPrefs under "Sound", default 1, on first get;
        /// mLoaded records that the in-memory value is current.
        /// </summary>
        static float mGlobalVolume = 1f;

        public static float soundVolume
        {
            get
            {
                if (!mLoaded)
                {
                    mLoaded = true;
                    mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
                }
                return mGlobalVolume;
            }
            set
            {
                // Setting the same value writes nothing, and before the first get that also leaves
                // mLoaded false, so the next get reloads the stored value.
                if (mGlobalVolume != value)
                {
                    mLoaded = true;
                    mGlobalVolume = value;
                    PlayerPrefs.SetFloat("Sound", value);
                }
            }
        }

        /// <summary>
        /// Whether the behaviour exists, is enabled and its game object is active in the hierarchy.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        [System.Diagnostics.DebuggerStepThrough]
        static public bool GetActive(Behaviour mb)
        {
            // Unity's implicit bool on Object is false for null and for destroyed objects, so this
            // also rejects destroyed components.
            return mb && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Whether the game object exists and is active in the hierarchy.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        [System.Diagnostics.DebuggerStepThrough]
        static public bool GetActive(GameObject go)
        {
            return go && go.activeInHierarchy;
        }

        /// <summary>
        /// Cached across calls and looked up again only when it is gone or inactive.
        /// </summary>
        static AudioListener mListener;

        /// <summary>
        /// Convenience function for playing a sound.
        /// </summary>
        static public AudioSource PlaySound(AudioClip clip)
        {
            return PlaySound(clip, 1f, 1f);
        }

        /// <summary>
        /// Convenience function for playing a sound.
        /// </summary>
        static public AudioSource PlaySound(AudioClip clip, float volume)
        {
            return PlaySound(clip, volume, 1f);
        }

        /// <summary>
        /// Convenience function for playing a sound.
        /// </summary>
        public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
        {
            // The global multiplier scales every call: 0.5 requested with soundVolume 0.5 plays at
            // 0.25, while 0.5 with soundVolume 0.01 gives 0.005, which is under the threshold and
            // plays nothing.
            volume *= soundVolume;

            if (clip != null && volume > 0.01f)
            {
                // The mListener is usually attached to the camera
                if (mListener == null || !GetActive(mListener))
                {
                    AudioListener[] listeners = GameObject.FindObjectsOfType(typeof(AudioListener)) as AudioListener[];

                    if (listeners != null)
                    {
                        for (int i = 0; i < listeners.Length; ++i)
                        {
                            if (GetActive(listeners[i]))
                            {
                                mListener = listeners[i];
                                break;
                            }
                        }
                    }

                    // With no active listener anywhere, one is added to the main camera, or else
                    // to any camera found.
                    if (mListener == null)
                    {
                        Camera cam = Camera.main;

                        if (cam == null)
                        {
                            cam = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
                        }

                        // If we found a camera, attach an AudioListener to it
                        if (cam != null)
                            mListener = cam.gameObject.AddComponent<AudioListener>();
                    }
                }

                // If we aren't in the scene or not active, then there is nothing to do
                if (mListener != null && mListener.enabled && GetActive(mListener.gameObject))
                {
                    // Create an audio source that will be used to play the sound
                    AudioSource source = mListener.GetComponent<AudioSource>();
                    // The AudioSource lives on the listener's object and is created once, then
                    // reused for every later call.
                    if (source == null) source = mListener.gameObject.AddComponent<AudioSource>();

                    // Actually play the clip
                    source.pitch = pitch;
                    // PlayOneShot lets clips overlap on that single source instead of replacing
                    // the one already playing.
                    source.PlayOneShot(clip, volume);
                    return source;
                }
            }

            return null;
        }
        #endregion

    }
}
