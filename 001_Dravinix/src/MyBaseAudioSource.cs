using System;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public class MyBaseAudioSource : MonoBehaviour
    {
        public AudioSource audioSource;
        AudioClip clip;


        Transform target = null;
        Transform myTransform;


        /// <summary>
        /// Being active means the source is currently playing. A paused or finished source counts
        /// as free for reuse.
        /// </summary>
        public bool IsActive { get { return audioSource.isPlaying; } }
        public int PlayID { get; private set; }

        /// <summary>
        /// Custom rolloff from 0 to MAX_DIS, which is 5000 units.
        /// </summary>
        const float MinDis = 0;//最小听音距离
        const float MaxDis = AudioManager.MAX_DIS;//最大听音距离

        #region inite
        void Awake()
        {
            myTransform = transform;
        }

        void Update()
        {
            // Follows the target every frame. A destroyed target compares equal to null, so the
            // source stays where it was last placed.
            if (target != null)
            {
                myTransform.position = target.position;
            }
        }

        public void Init(string _clipPath, AudioClip _clip)
        {
            clip = _clip;

            AudioSource tmpamSource = this.gameObject.AddComponent<AudioSource>();
            tmpamSource.loop = false;
            tmpamSource.clip = clip;

            tmpamSource.rolloffMode = AudioRolloffMode.Custom;
            tmpamSource.minDistance = MinDis;
            tmpamSource.maxDistance = MaxDis;

            audioSource = tmpamSource;

            RefreshPlayID();
        }
        #endregion

        #region Clip
        /// <summary>
        /// Clears any follow target so that the fixed position is not overwritten on the next
        /// Update.
        /// </summary>
        public int PlayClip(float _volume, Vector3 _pos)
        {
            target = null;

            this.transform.position = _pos;
            audioSource.volume = _volume;
            audioSource.playOnAwake = false;
            audioSource.Play();

            RefreshPlayID();

            return PlayID;
        }

        public int PlayClip(float _volume, Transform _target)
        {
            target = _target;

            audioSource.volume = _volume;
            audioSource.playOnAwake = false;
            audioSource.Play();

            RefreshPlayID();

            return PlayID;
        }

        public void Stop()
        {
            audioSource.Stop();
        } 
        #endregion

        /// <summary>
        /// A fresh random id on each play. Collisions between sources are possible, and StopClip
        /// would stop only the first match.
        /// </summary>
        void RefreshPlayID()
        {
            PlayID = UnityEngine.Random.Range(1, Int32.MaxValue - 1);
        }

        #region temp
        string GetClipName(string _clipPath)
        {
            int index = _clipPath.LastIndexOf('/');
            return _clipPath.Substring(index + 1);
        }
        #endregion
    }
}
