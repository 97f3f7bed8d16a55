/*
 * Keeps a singleton store of string keys mapped to values, each with a lifetime in seconds
 * measured against Unity's Time.time. Set creates or overwrites an entry and restarts its clock.
 * IsKeyActive checks whether a key is still within its lifetime. GetValue returns whatever is
 * stored, expired or not. Update calls GC once more than five seconds have passed since the last
 * sweep, and GC removes expired entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix {

    // 简易的 Key Value 存储器
    public class KVRepLite : MonoSingletonAC<KVRepLite> {

        /// <summary>
        /// Seconds between sweeps of expired entries triggered from Update.
        /// </summary>
        private static float GC_INTERVAL = 5f;

        private float lastGCTime;

        class KVInfo {
            public object value;
            public float setTime;
            public float sustain;

            /// <summary>
            /// Example: set at Time.time 10 with sustain 3 stays active while Time.time is below
            /// 13.
            /// </summary>
            public bool IsActive {
                get {
                    // sustain为负表示永久存活
                    if (sustain < 0f)
                        return true;
                    
                    // 设置时间起，超过存活时间表示为临时过期
                    if (Time.time - setTime < sustain)
                        return true;
                    return false;
                }
            }
        }

        protected override void Construct()
        {
            this.lastGCTime = Time.time;
            this.gameObject.name = "KVRepLite";
        }

        protected override void Release()
        {
        }

        /// <summary>
        /// Returns false without creating the singleton when none exists, whereas SetKeyValue
        /// always goes through Inst.
        /// </summary>
        public static bool IsKeyActive(string key) {
            if (!MonoSingletonAC<KVRepLite>.Exist())
                return false;
            return MonoSingletonAC<KVRepLite>.Inst.IsActive(key);
        }

        public static void SetKeyValue(string key, object value, float sustain) {
            MonoSingletonAC<KVRepLite>.Inst.Set(key, value, sustain);
        }

        private Dictionary<string, KVInfo> keyValueDic = new Dictionary<string, KVInfo>();

        /// <summary>
        /// An existing entry is reused, so setting a key again replaces its value and restarts its
        /// timer with the new sustain.
        /// </summary>
        public void Set(string key, object value, float sustain) {
            KVInfo kVInfo = null;
            keyValueDic.TryGetValue(key, out kVInfo);
            if (kVInfo == null) {
                kVInfo = new KVInfo();
                keyValueDic[key] = kVInfo;
            }
            kVInfo.value = value;
            kVInfo.setTime = Time.time;
            kVInfo.sustain = sustain;
        }

        private bool IsActive(string key) {
            KVInfo kVInfo = null;
            if (keyValueDic.TryGetValue(key, out kVInfo) && kVInfo != null)
                return kVInfo.IsActive;
            return false;
        }

        /// <summary>
        /// Does not check IsActive, so an expired value is still returned until GC removes the
        /// entry.
        /// </summary>
        public object GetValue(string key) {
            KVInfo kVInfo = null;
            if (keyValueDic.TryGetValue(key, out kVInfo) && kVInfo != null)
                return kVInfo.value;
            return null;
        }

        public void GC() {
            // Expired keys are collected first because removing from a Dictionary while
            // enumerating it throws.
            List<string> keyToDel = new List<string>();
            foreach (var item in keyValueDic) {
                if (!item.Value.IsActive)
                    keyToDel.Add(item.Key);
            }
            for (int i = 0; i < keyToDel.Count; i++) {
                keyValueDic.Remove(keyToDel[i]);
            }
            this.lastGCTime = Time.time;
        }

        public void Clear() {
            keyValueDic.Clear();
        }

        /// <summary>
        /// The strict comparison means a sweep runs on the first frame after more than 5 seconds
        /// have passed.
        /// </summary>
        void Update() {
            if (Time.time - lastGCTime > GC_INTERVAL)
                GC();
        }

    }
}
