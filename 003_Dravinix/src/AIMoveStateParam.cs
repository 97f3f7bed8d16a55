/*
 * Describes one AI movement state: the height, distance and area limits in which it may be used,
 * plus the speed, agility, rotation and timing settings applied while it runs. The three IsInValid
 * checks are independent and each tests one limit only, so a caller wanting a state valid for a
 * position must combine them. The DIS_FLAG and TREND constants give named values for disFlag and
 * trend.
 */
using UnityEngine;

namespace Dravinix
{
    public class AIMoveStateParam
    {
        public AIMoveStateType msType;
        public float minHeight;
        public float maxHeight;
        public float minDis;
        public float maxDis;
        public int[] area;
        public float speedScale;
        public float agilityScale;
        public int disFlag;
        public int trend;
        public int rotFlag;
        public int relFlag;
        public float[] sustains;
        public Vector3 rotAtFwd = Vector3.zero;
        public Vector3 rotAtBak = Vector3.zero;
        public AIMoveStateType symStateType;
        public bool keepTrend;
        public int dirFlag;

        public const int DIS_FLAG_NEAR = 1;
        public const int DIS_FLAG_MID = 2;
        public const int DIS_FLAG_FAR = 3;

        public const int TREND_DEF = 0;
        public const int TREND_NEAR = -1;
        public const int TREND_FAR = 1;

        /// <summary>
        /// Compares its argument against minDis and maxDis squared, so it expects a squared
        /// distance, and both bounds are inclusive. A squared bound that comes out infinite is
        /// replaced by float.MinValue or float.MaxValue so it effectively stops limiting. Example:
        /// minDis 10 and maxDis 50 accept 100 through 2500.
        /// </summary>
        public bool IsInValidDis(float sqrtDis)
        {
            var min = minDis * minDis;
            var max = maxDis * maxDis;
            min = float.IsInfinity(min) ? float.MinValue : min;
            max = float.IsInfinity(max) ? float.MaxValue : max;

            if (sqrtDis < min || sqrtDis > max)
            {
                return false;
            }
            return true;
        }

        public bool IsInValidArea(int _area)
        {
            var isInArea = false;
            // An _area of 0 or a null area array matches every state; otherwise a 0 entry acts as
            // a wildcard and any other entry must equal _area exactly, while an empty array
            // matches nothing.
            if (_area == 0 || area == null)
            {
                return true;
            }
            for (int i = 0; i < area.Length; i++)
            {
                int val = area[i];
                if (val == 0 || val == _area)
                {
                    isInArea = true;
                    break;
                }
            }
            return isInArea;
        }

        public bool IsInValidHeight(float currentY)
        {
            if (currentY < minHeight || currentY > maxHeight)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return
                $"[AIMoveStateParam: msType={msType}, minHeight={minHeight}, maxHeight={maxHeight}, minDis={minDis}, maxDis={maxDis}, area={area}, speedScale={speedScale}, agilityScale={agilityScale}, disFlag={disFlag}, trend={trend}, rotFlag={rotFlag}, relFlag={relFlag}, rotAtFwd={rotAtFwd}, rotAtBak={rotAtBak}, sustains={sustains}, symStateType={symStateType}, keepTrend={keepTrend}, dirFlag={dirFlag}]";
        }
    }
}
