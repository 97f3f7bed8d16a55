/*
 * Weighted and uniform random selection built on UnityEngine.Random. The weighted methods build
 * running totals of the weights, draw r between 0 and the total, and pick the first index whose
 * running total exceeds r. Each item's chance is therefore its weight divided by the sum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 随机工具类
    /// </summary>
    public class RandomUtils
    {
        /// <summary>
        /// 从待选列表中根据概率随机选择指定个数的转换列表
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="waitForChoose">待选列表</param>
        /// <param name="prob">概率列表</param>
        /// <param name="chooseCnt">选择个数</param>
        /// <param name="repeat">是否重复选择</param>
        /// <returns></returns>
        public static List<T> RandomChoose<T>(IList<T> waitForChoose, IList<float> prob, int chooseCnt, bool repeat = true)
        {
            List<T> results = new List<T>();
            if (waitForChoose == null || prob == null)
            {
                UnityEngine.Debug.LogError("invalid args!");
                return results;
            }
            // Invalid input is logged and returns an empty list, unlike Choose<T>, which throws.
            if (waitForChoose.Count == 0 || waitForChoose.Count != prob.Count)
            {
                UnityEngine.Debug.LogError("invalid args!");
                return results;
            }

            bool[] gotten = new bool[prob.Count];
            float[] walk = new float[prob.Count];
            float sum = 0;
            for (int i = 0; i < prob.Count; ++i)
            {
                sum += prob[i];
                walk[i] = sum;
                gotten[i] = false;
            }
            // Without repeats there cannot be more picks than items, so the count is capped.
            if (!repeat && chooseCnt > waitForChoose.Count)
            {
                chooseCnt = waitForChoose.Count;
                UnityEngine.Debug.LogWarning("chooseCnt is too big!");
            }
            // Example with weights [1, 3]: the total is 4, r = 0.5 picks index 0, and r = 2 picks
            // index 1.
            for (int idx = 0; idx < chooseCnt; ++idx)
            {
                float r = UnityEngine.Random.Range(0f, sum);
                for (int i = 0; i < walk.Length; ++i)
                {
                    // walk is rebuilt after removal, so later rolls use totals over the remaining
                    // items only.
                    if (!gotten[i] && r < walk[i])
                    {
                        if (!repeat)
                        {
                            gotten[i] = true;
                            // Without repeats the chosen weight leaves the pool. With [1, 3] and
                            // index 0 taken, the totals become [0, 3], so every later roll lands
                            // on index 1.
                            sum -= prob[i];
                            float acc = 0;
                            for (int j = 0; j < walk.Length; ++j)
                            {
                                if (!gotten[j])
                                    acc += prob[j];
                                walk[j] = acc;
                            }
                            sum = acc;
                        }
                        results.Add(waitForChoose[i]);
                        break;
                    }
                }
            }
            return results;
        }
        public static bool Choose(float prob)
        {
            // The probability is clamped to 0..1 first, and both ends return without a draw.
            prob = Mathf.Clamp01(prob);
            if (prob >= 1f)
                return true;
            if (prob == 0f)
                return false;

            float[] probs = new float[]
            {
                prob,
                1 - prob
            };
            float r = UnityEngine.Random.value;
            for (int i = 0; i < probs.Length; ++i)
            {
                // Two slots, prob and 1 - prob. With prob 0.3, r = 0.2 returns true, while r = 0.5
                // falls into the second slot and returns false.
                if (r < probs[i])
                {
                    if (i == 0)
                        return true;
                    return false;
                }
                r -= probs[i];
            }

            return true;
        }

        public static int Choose(float[] probs)
        {
            float sum = 0;
            foreach (float prob in probs)
            {
                sum += prob;
            }
            // Scaling r by the sum means the weights need not add up to 1. With [1, 1, 2] and r =
            // 2.5, subtracting 1 twice leaves 0.5, which is below 2, so index 2 is returned.
            float r = UnityEngine.Random.value * sum;
            for (int i = 0; i < probs.Length; ++i)
            {
                if (r < probs[i])
                {
                    return i;
                }
                r -= probs[i];
            }

            // Reached when r is not below any remaining weight, for example when r equals the sum;
            // an empty array gives -1.
            return probs.Length - 1;
        }

        public static T AvgRandomChoose<T>(IList<T> gos)
        {
            // The integer Range excludes the upper bound, so each index from 0 to Count - 1 is
            // equally likely.
            int idx = UnityEngine.Random.Range(0, gos.Count);
            return gos[idx];
        }

        public static T Choose<T>(IList<T> gos, IList<float> prob)
        {
            if (gos == null || prob == null)
            {
                throw new Exception("invalid args!");
            }
            if (gos.Count == 0 || gos.Count != prob.Count)
            {
                throw new Exception("invalid args!");
            }

            bool[] gotten = new bool[prob.Count];
            float[] walk = new float[prob.Count];
            float sum = 0;
            for (int i = 0; i < prob.Count; ++i)
            {
                sum += prob[i];
                walk[i] = sum;
                gotten[i] = false;
            }
            float r = UnityEngine.Random.Range(0f, sum);
            for (int i = 0; i < walk.Length; ++i)
            {
                if (!gotten[i] && r < walk[i])
                {
                    return gos[i];
                }
            }

            // Reached when r is not below any running total, for instance when every weight is 0.
            throw new Exception("nothing choose");
        }


    }
}
