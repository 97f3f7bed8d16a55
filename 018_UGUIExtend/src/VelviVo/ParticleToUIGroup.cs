/*
 * Plays, stops and queries a set of particle effects held in two serialized arrays. Play, Stop and
 * StopSmoothly act on ptuArray when it has entries and fall back to psArray only when ptuArray is
 * empty, skipping null entries either way. IsPlaying and ActiveParticleSystemAutoPlay look only at
 * psArray, whatever ptuArray holds.
 */
using UnityEngine;

namespace VelviVo
{
    /// <summary>
    /// 可以是ParticleSystem也可以是UGUI的ParticleMesh
    /// </summary>
    [ExecuteInEditMode]
    public class ParticleToUIGroup : MonoBehaviour
    {
        [InspectorReadOnly(InspectorDiplayMode.ShowEvenOnCSharp)]
        public ParticleToUI[] ptuArray = new ParticleToUI[0];
        [InspectorReadOnly(InspectorDiplayMode.ShowEvenOnCSharp)]
        public ParticleSystem[] psArray = new ParticleSystem[0];

        public bool IsPlaying
        {
            // Returns true as soon as one system in psArray is playing; an empty array gives
            // false, and ParticleToUI entries are never consulted.
            get
            {
                bool isPlaying = false;
                foreach (ParticleSystem ps in psArray)
                {
                    if (ps.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
                return isPlaying;
            }
        }

        public bool IgnoreRectContain = false;

        /// <summary>
        /// activeParticleSystemAutoPlay
        /// </summary>
        /// <param name="active"></param>
        public void ActiveParticleSystemAutoPlay(bool active)
        {
            foreach (var ps in psArray)
            {
                if (ps)
                {
                    // MainModule is a view onto the system, so setting playOnAwake on this local
                    // copy changes the system itself.
                    ParticleSystem.MainModule mainModule = ps.main;
                    mainModule.playOnAwake = active;
                }
            }
        }

        /// <summary>
        /// 播放粒子系统并持续恒定发射
        /// </summary>
        public void Play()
        {
            // A non-empty ptuArray wins: psArray is then left untouched, even if it has entries.
            if (ptuArray.Length != 0)
            {
                foreach (var ptu in ptuArray)
                {
                    if (ptu)
                    {
                        ptu.Play();
                    }
                }
            }
            else
            {
                if (psArray.Length != 0)
                {
                    foreach (var ps in psArray)
                    {
                        if (ps)
                        {
                            // Same reset as ParticleToUI.Play, but Play(false) starts only this
                            // system and not its children.
                            ps.time = 0.0f;
                            ps.Simulate(0.0f, false, false, true);
                            ps.Play(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 停止粒子效果并清除渲染
        /// </summary>
        public void Stop()
        {
            if (ptuArray.Length != 0)
            {
                foreach (var ptu in ptuArray)
                {
                    if (ptu)
                    {
                        ptu.Stop();
                    }
                }
            }
            else
            {
                if (psArray.Length != 0)
                {
                    foreach (var ps in psArray)
                    {
                        if (ps)
                        {
                            // Clears alive particles at once, for this system only.
                            ps.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 以缓慢关闭方式停止粒子发射，粒子消散后清除渲染
        /// </summary>
        public void StopSmoothly()
        {
            if (ptuArray.Length != 0)
            {
                foreach (var ptu in ptuArray)
                {
                    if (ptu)
                    {
                        // ptu.StopSmoothly uses its default of including children, while the
                        // psArray path below stops each system without its children.
                        ptu.StopSmoothly();
                    }
                }
            }
            else
            {
                if (psArray.Length != 0)
                {
                    foreach (var ps in psArray)
                    {
                        if (ps)
                        {
                            // Emission stops and alive particles live out their lifetime.
                            ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                        }
                    }
                }
            }
        }
    }
}
