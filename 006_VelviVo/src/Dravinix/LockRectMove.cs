/*
 * Plays a lock-on animation for a ring of arrow images. StartMove stores the target distance and
 * builds one path for the first arrow, ending at its starting local position. It rotates copies of
 * that path evenly around the z axis for the other arrows, then runs a coroutine. For the given
 * time, every arrow travels its path while all of them shrink from double to normal scale and fade
 * in. Afterwards they flash red to white and back, and a shorter distance gives a longer path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace Dravinix
{
    public class LockRectMove : MonoBehaviour
    {
        public enum RadarPathType
        {
            Curve,
            Straight,
        }

        /// <summary>
        /// Distance range used by CalcCurveRadius and CalcStraightLen; their 2400 divisor equals
        /// MaxDis - MinDis.
        /// </summary>
        private const float MaxDis = 2500f;
        private const float MinDis = 100f;

        private const float MaxRadius = 70f;
        private const float MinRadius = 20f;

        private readonly Vector3 _orgScale = Vector2.one;

        public GameObject[] ArrowObjs;

        /// <summary>
        /// Both path sizes are recomputed from _distance on each StartMove.
        /// </summary>
        private float _curveRadius = 30f;
        private float _distance = 0;
        private Vector3 _fixedPos;
        private float _moveTime = 0;
        private float _straightLen = 100f;
        private MovePath[] _movePaths;

        private Image[] _sprites;

        public float MaxStraightLen = 300;
        public float MinStraightLen = 100;
        public int PointCnt = 8;
        public RadarPathType PathType = RadarPathType.Curve;

        private class MovePath
        {
            public Vector3[] PathPoints;
        }


        private void Awake()
        {
            // The first arrow's starting local position becomes the end point of the template
            // path. With no arrows, _sprites stays null.
            if (ArrowObjs.Length > 0)
            {
                _fixedPos = ArrowObjs[0].transform.localPosition;
                _sprites = new Image[ArrowObjs.Length];
                for (var i = 0; i < _sprites.Length; i++)
                {
                    _sprites[i] = ArrowObjs[i].GetComponent<Image>();
                }
            }
        }

        /// <summary>
        /// Order matters: CalcPoints must build _movePaths before ResetAllPosition reads them.
        /// StopAllCoroutines cancels any running lock animation. The coroutine is started only when
        /// the object is active in the hierarchy, because Unity cannot start a coroutine on an
        /// inactive object.
        /// </summary>
        public void StartMove(float distance, float time)
        {
            _distance = distance;
            CalcPoints();
            SetColor(Color.red);
            SetScale(_orgScale * 2);
            _moveTime = time;

            StopAllCoroutines();

            ResetAllPosition();

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Move());
            }
        }


        /// <summary>
        /// 锁定时的表现：箭头由大缩小并向目标靠近，之后红白闪烁
        /// </summary>
        /// <returns></returns>
        private IEnumerator Move()
        {
            var startTime = Time.time;

            //放大箭头时间段
            var beginScale = _orgScale * 2;
            var col = Color.red;
            var a = 0f;

            //靠近目标时间段
            float startPercent = 0;
            float offset = 1 - startPercent;
            while (Time.time - startTime < _moveTime)
            {
                // p rises linearly from 0 to 1 over _moveTime and drives scale, position along
                // each path and alpha together. Alpha uses p*2, so the arrows are fully opaque
                // halfway through; p = 0.25 gives alpha 0.5.
                var p = startPercent + offset * (Time.time - startTime) / _moveTime;
                p = Mathf.Clamp01(p);

                //箭头的放大与缩小 与图片中红色箭头向里靠近有关
                SetScale(Vector2.Lerp(beginScale, _orgScale, p));
                for (var i = 0; i < ArrowObjs.Length; i++)
                {
                    //箭头的放大与缩小 与图片中红色箭头向里靠近有关
                    SetPosByTime(ArrowObjs[i], _movePaths[i].PathPoints, p);
                }

                //图片中1/4位置为锁定中箭头
                a = Mathf.Lerp(0f, 1f, p * 2);
                col.a = a;
                SetColor(col);

                yield return null;
            }

            SetScale(_orgScale);

            startTime = Time.time;

            //锁定完成，红色坐标闪烁颜色
            var halfColorTime = 0.33f * 0.5f;
            var passTime = 0f;
            while (passTime < halfColorTime)
            {
                passTime += Time.deltaTime;
                passTime = Mathf.Clamp(passTime, 0f, halfColorTime);
                var cp = passTime / halfColorTime;
                col = Color.Lerp(Color.red, Color.white, cp);
                SetColor(col);

                yield return null;
            }

            passTime = 0f;
            while (passTime < halfColorTime)
            {
                passTime += Time.deltaTime;
                passTime = Mathf.Clamp(passTime, 0f, halfColorTime);
                var cp = passTime / halfColorTime;
                col = Color.Lerp(Color.white, Color.red, cp);
                SetColor(col);

                yield return null;
            }
        }

        private void SetColor(Color col)
        {
            foreach (var t in _sprites)
            {
                t.color = col;
            }
        }

        private void SetScale(Vector3 scale)
        {
            foreach (var t in ArrowObjs)
            {
                t.transform.localScale = scale;
            }
        }

        private Vector3 RotatePos(Vector3 orgPos, float angle)
        {
            var quaternion = Quaternion.Euler(new Vector3(0, 0, angle));
            return quaternion * orgPos;
        }

        /// <summary>
        /// Rotates every point of the template path about the z axis through the local origin.
        /// </summary>
        private Vector3[] CopyPath(Vector3[] standarPathPoints, float angle)
        {
            var path = new Vector3[standarPathPoints.Length];
            for (var i = 0; i < standarPathPoints.Length; i++)
            {
                path[i] = RotatePos(standarPathPoints[i], angle);
            }

            return path;
        }

        private void SetPosByTime(GameObject obj, Vector3[] path, float percent)
        {
            // iTween.PointOnPath places the arrow on a smooth curve through the points, with 0 at
            // the first point and 1 at the last.
            obj.transform.localPosition = iTween.PointOnPath(path, percent);
        }

        private void ResetPos(GameObject obj, Vector3[] path)
        {
            if (path == null || path.Length == 0)
            {
                return;
            }

            // Moves the arrow to its path's last point, which for both path types is the resting
            // position.
            obj.transform.localPosition = path[path.Length - 1];
        }

        private void ResetAllPosition()
        {
            for (var i = 0; i < ArrowObjs.Length; i++)
            {
                ResetPos(ArrowObjs[i], _movePaths[i].PathPoints);
            }
        }

        private void CalcPoints()
        {
            if (ArrowObjs.Length < 1)
            {
                return;
            }

            _movePaths = new MovePath[ArrowObjs.Length];

            for (var i = 0; i < ArrowObjs.Length; i++)
            {
                _movePaths[i] = new MovePath();
            }

            //一个角度一个点，将第一个点生成出来
            GeneratePathPoints(_fixedPos, out _movePaths[0].PathPoints);

            //getOtherPath
            var angle = 360f / _movePaths.Length;
            for (var i = 1; i < _movePaths.Length; i++)
            {
                _movePaths[i].PathPoints = CopyPath(_movePaths[0].PathPoints, angle * i);
            }
        }

        /// <summary>
        /// 计算路径点
        /// </summary>
        /// <param name="fixedPoint"></param>
        private void GeneratePathPoints(Vector3 fixedPoint, out Vector3[] pathPoints)
        {
            if (PathType == RadarPathType.Curve)
            {
                GenerateCurvePathPoints(fixedPoint, out pathPoints);
            }
            else
            {
                GenerateStraightCurvePathPoints(fixedPoint, out pathPoints);
            }
        }

        /// <summary>
        /// Samples the involute of a circle, x = r(cos t + t sin t) and y = r(sin t - t cos t), at
        /// 30-degree steps. Each point is shifted so the first sample lands on fixedPoint. The
        /// array is filled in reverse, so the path starts at the outermost sample and ends at
        /// fixedPoint.
        /// </summary>
        private void GenerateCurvePathPoints(Vector3 fixedPoint, out Vector3[] pathPoints)
        {
            CalcCurveRadius();

            //定八个点
            var subCoordinateAngLes = new[] {30f, 60, 90, 120, 150, 180, 210, 240, 270, 300, 330};
            // PointCnt is capped at the 11 available angles, and the cap is written back to the
            // field.
            if (PointCnt > subCoordinateAngLes.Length)
            {
                PointCnt = subCoordinateAngLes.Length;
            }

            pathPoints = new Vector3[PointCnt];
            var fixePos = Vector3.zero;
            var calcFixedPos = false;

            for (var i = 0; i < PointCnt; i++)
            {
                var angleRad = subCoordinateAngLes[i] * Mathf.Deg2Rad;
                var py = _curveRadius * (Mathf.Cos(angleRad) + angleRad * Mathf.Sin(angleRad));
                var px = _curveRadius * (Mathf.Sin(angleRad) - angleRad * Mathf.Cos(angleRad));
                var tpos = new Vector3(py, px, 0);

                if (!calcFixedPos)
                {
                    calcFixedPos = true;
                    fixePos = tpos;
                }

                pathPoints[PointCnt - i - 1] = fixedPoint + tpos - fixePos;
            }
        }

        private void GenerateStraightCurvePathPoints(Vector3 fixedPoint, out Vector3[] pathPoints)
        {
            CalcStraightLen();
            pathPoints = new Vector3[2];
            // The path starts _straightLen further out, on the line from the local origin through
            // fixedPoint, and ends at fixedPoint. A zero fixedPoint normalizes to zero, so both
            // points coincide.
            pathPoints[0] = fixedPoint + fixedPoint.normalized * _straightLen;
            pathPoints[1] = fixedPoint;
        }

        /// <summary>
        /// Maps distance linearly: above 2500 gives MinStraightLen, below 100 gives MaxStraightLen,
        /// and values in between are interpolated. With the defaults 100 and 300, a distance of
        /// 1300 gives 100 + 200 * 1200 / 2400 = 200.
        /// </summary>
        private void CalcStraightLen()
        {
            if (_distance > MaxDis)
            {
                _straightLen = MinStraightLen;
            }
            else if (_distance < MinDis)
            {
                _straightLen = MaxStraightLen;
            }
            else
            {
                _straightLen = MinStraightLen + (MaxStraightLen - MinStraightLen) * (MaxDis - _distance) / 2400;
            }
        }

        /// <summary>
        /// Same mapping for the curve radius, between 20 and 70: a distance of 1300 gives 20 + 50 *
        /// 1200 / 2400 = 45.
        /// </summary>
        private void CalcCurveRadius()
        {
            if (_distance > MaxDis)
            {
                _curveRadius = MinRadius;
            }
            else if (_distance < MinDis)
            {
                _curveRadius = MaxRadius;
            }
            else
            {
                _curveRadius = MinRadius + (MaxRadius - MinRadius) * (MaxDis - _distance) / 2400;
            }
        }
    }
}
