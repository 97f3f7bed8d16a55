using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    /// <summary>
    /// Pools short positional clips per clip path, at most three sources each, and hands back a
    /// play id so a caller can stop or look up a sound later.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public const int MAX_DIS = 5000;
        const int SameFightingClipMaxCnt = 3;

        #region 变量
        /// <summary>
        /// Clip cache keyed by path. A failed load is cached too, so the loader is not retried for
        /// that path.
        /// </summary>
        Hashtable audioClip_ht;

        Dictionary<string, List<MyBaseAudioSource>> interruptibleAudioSourcePool;
        /// <summary>
        /// Per clip path, the index of the last source reused once the pool is full. Drives
        /// round-robin stealing.
        /// </summary>
        Dictionary<string, int> lastPlayIndexDic;

        Dictionary<string, MyBaseAudioSource> guiAudioSourcePool;
        #endregion

        protected override void Construct()
        {
            name = GetType().ToString();
            // Kept across scene loads, so the clip cache and pools outlive each scene.
            DontDestroyOnLoad(gameObject);

            // Audio config is loaded once here, before any clip is fetched through the helper.
            UnitsAudioHelper.LoadAudioConfigData();

            audioClip_ht = new Hashtable();
            interruptibleAudioSourcePool = new Dictionary<string, List<MyBaseAudioSource>>();
            lastPlayIndexDic = new Dictionary<string, int>();

            guiAudioSourcePool = new Dictionary<string, MyBaseAudioSource>();
        }

        protected override void Release()
        {
            audioClip_ht.Clear();
            audioClip_ht = null;

            foreach(var tmpList in interruptibleAudioSourcePool.Values)
            {
                tmpList.Clear();
            }
            interruptibleAudioSourcePool.Clear();
            interruptibleAudioSourcePool = null;

            lastPlayIndexDic.Clear();
            lastPlayIndexDic = null;

            guiAudioSourcePool.Clear();
            guiAudioSourcePool = null;
        }

        #region Camera
        /// <summary>
        /// 提供方法获取当前在用的camera
        /// </summary>
        public static Func<Camera> GetCurrentCamera;

        /// <summary>
        /// Keeps the manager, the parent of every pooled source, at the current camera so that
        /// listener-relative positions stay valid.
        /// </summary>
        void Update()
        {
            if (GetCurrentCamera != null)
            {
                transform.position = GetCurrentCamera().transform.position; 
            }
        }

        public void BindCamera(Transform _camTrans)
        {
            transform.parent = _camTrans;
        }
        #endregion

        #region Clip
        AudioClip GetAudioClip(string _clipPath)
        {
            AudioClip clip;
            if (audioClip_ht.Contains(_clipPath))
            {
                clip = audioClip_ht[_clipPath] as AudioClip;
            }
            else
            {
                clip = UnitsAudioHelper.AudioLoader(_clipPath);
                audioClip_ht[_clipPath] = clip;
            }

            return clip;
        }
        #endregion

        #region GUI Clip
        /// <summary>
        /// Goes through the fighting pool, so GUI clips share the three-source limit and the
        /// stealing rules. Requires Camera.main to exist.
        /// </summary>
        public void PlayeGUIClip(string _clipPath)
        {
            MyBaseAudioSource tempSource = GetInterruptibleAudioSource(_clipPath);
            if (null != tempSource)
            {
                Vector3 pos = Camera.main.transform.position;
                float volume = 1.0f;
                tempSource.PlayClip(volume, pos);
            }
        }

        //获取GUI声音
        MyBaseAudioSource GetGUIAudioSource(string _clipPath)
        {
            if (null == _clipPath)
            {
                return null;
            }

            MyBaseAudioSource sourceObj;
            if (!guiAudioSourcePool.TryGetValue(_clipPath, out sourceObj))
            {
                GameObject go = new GameObject() { name = _clipPath, transform = { parent = this.transform } };
                MyBaseAudioSource tmpAudioSource = go.AddComponent<MyBaseAudioSource>();
                AudioClip clip = GetAudioClip(_clipPath);
                tmpAudioSource.Init(_clipPath, clip);

                sourceObj = tmpAudioSource;
                guiAudioSourcePool[_clipPath] = sourceObj;
            }

            return sourceObj;
        }
        #endregion

        #region clip
        int PlayClipInterruptible(string _clipPath, Vector3 pos, float _volume)
        {
            MyBaseAudioSource tempSource = GetInterruptibleAudioSource(_clipPath);
            if (null != tempSource)
            {
                return tempSource.PlayClip(_volume, pos);
            }

            return -1;
        }

        int PlayClipInterruptible(string _clipPath, Transform _target, float _volume)
        {
            MyBaseAudioSource tempSource = GetInterruptibleAudioSource(_clipPath);
            if (null != tempSource)
            {
                return tempSource.PlayClip(_volume, _target);
            }
            return -1;
        }

        /// <summary>
        /// Returns a free source if there is one. Otherwise it grows the pool up to three, and
        /// after that it interrupts an existing one. Returns null only for a null path.
        /// </summary>
        MyBaseAudioSource GetInterruptibleAudioSource(string _clipPath)
        {
            if (null == _clipPath)
            {
                return null;
            }

            List<MyBaseAudioSource> audioSourceList = null;
            if (!interruptibleAudioSourcePool.TryGetValue(_clipPath, out audioSourceList))
            {
                audioSourceList = new List<MyBaseAudioSource>();
                interruptibleAudioSourcePool[_clipPath] = audioSourceList;
            }

            MyBaseAudioSource audioSource = null;
            for (int i = 0; i < audioSourceList.Count; i++)
            {
                if (!audioSourceList[i].IsActive)
                {
                    audioSource = audioSourceList[i];
                    break;
                }
            }

            //可插队的
            if (audioSource == null)
            {
                if (audioSourceList.Count < SameFightingClipMaxCnt)
                {
                    GameObject go = new GameObject() { name = _clipPath + "_breakable", transform = { parent = this.transform } };
                    MyBaseAudioSource tmpAudioSource = go.AddComponent<MyBaseAudioSource>();
                    AudioClip clip = GetAudioClip(_clipPath);
                    tmpAudioSource.Init(_clipPath, clip);
                    audioSourceList.Add(tmpAudioSource);

                    audioSource = tmpAudioSource;
                }
                else
                {
                    // Round-robin over the full pool. With three sources and a stored index of 2,
                    // the next pick wraps to 0. The first steal for a path starts at index 1
                    // because the missing entry reads as 0.
                    int playIndex = 0;
                    lastPlayIndexDic.TryGetValue(_clipPath, out playIndex);
                    playIndex++;
                    if (playIndex >= audioSourceList.Count)
                    {
                        playIndex = 0;
                    }
                    lastPlayIndexDic[_clipPath] = playIndex;

                    // The chosen source is still playing. Playing it again cuts its current sound
                    // and gives it a new play id, so the old id no longer matches anything.
                    audioSource = audioSourceList[playIndex];
                }
            }

            return audioSource;
        }
        #endregion

        #region 播放音频
        //播放，返回playid
        public int PlayClip(string _clipPath, Vector3 _pos, float _volume)
        {
            return PlayClipInterruptible(_clipPath, _pos, _volume);
        }

        public int PlayClip(string _clipPath, Transform _target, float _volume)
        {
            return PlayClipInterruptible(_clipPath, _target, _volume);
        }
        #endregion

        #region 关闭音频
        //停止所有的音频
        public void StopAllClips()
        {
            foreach(var tmpList in interruptibleAudioSourcePool.Values)
            {
                foreach(var tmpSource in tmpList)
                {
                    if (tmpSource.IsActive)
                    {
                        tmpSource.Stop();
                    }
                }
            }
        }

        //根据id关闭音频
        public void StopClip(int playID)
        {
            bool hasStop = false;
            foreach (var tmpList in interruptibleAudioSourcePool.Values)
            {
                foreach (var tmpSource in tmpList)
                {
                    if (tmpSource.PlayID == playID)
                    {
                        if (tmpSource.IsActive)
                        {
                            tmpSource.Stop();
                        }

                        hasStop = true;
                        break;
                    }
                }

                if (hasStop)
                {
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Only sources whose current id is in the list are returned. Ids that were overwritten by
        /// stealing are silently dropped.
        /// </summary>
        public List<MyBaseAudioSource> GetAudioSourceList(List<int> playIDList)
        {
            List<MyBaseAudioSource> resPlayList = new List<MyBaseAudioSource>();

            foreach (var tmpList in interruptibleAudioSourcePool.Values)
            {
                foreach (var tmpSource in tmpList)
                {
                    if (playIDList.Contains(tmpSource.PlayID))
                    {
                        resPlayList.Add(tmpSource);
                    }
                }
            }

            return resPlayList;
        }
    }
}
