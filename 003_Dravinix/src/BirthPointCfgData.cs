/*
 * Loads spawn configuration from a JSON text and answers position queries for players, AI and PVP
 * revival. Load fills two point arrays and keyed player and AI entries, and every query then reads
 * that state. The PD array is the one chosen whenever the terrain is TerrainName.AntiAir_L. AI
 * spawns take the nearest configured point beyond a minimum distance from a base position and push
 * it out by a random radius. PVP revival rolls points around the first enemy and keeps one far
 * enough from the second. Queries assume Load has already filled the lists they read.
 */
namespace Dravinix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    public class BirthPointCfgData : TextCfgData
    {
        /// <summary>
        /// Points from the "points" object, in its enumeration order; left as it was when that
        /// object is absent.
        /// </summary>
        private Vector3[] _birthPointList;

        /// <summary>
        /// Same layout from "pdPoints"; used instead of the list above whenever an isPD flag is
        /// true.
        /// </summary>
        private Vector3[] _birthPointList_PD;

        /// <summary>
        /// Fixed spawn spots; GetPVPRevivePoint returns entry 0 when it gets no enemy positions.
        /// </summary>
        private readonly Vector3[] _pvpInitPoints = new Vector3[]
        {
            new Vector3(2000, 2000, -2000),
            new Vector3(-2000, 2000, 2000),
            new Vector3(2000, 2000, 2000),
            new Vector3(-2000, 2000, -2000),
            new Vector3(0, 2000, 0),
            new Vector3(0, 2000, 2000)
        };

        /// <summary>
        /// Player entries keyed as "pvp_" or "com_" plus a terrain name, as built by
        /// GetPlayerBirthPoint(gameMode, terrain).
        /// </summary>
        private Dictionary<string, PlayerBirthPoint> _playerDic = new Dictionary<string, PlayerBirthPoint>();
        /// <summary>
        /// AI entries keyed by a mode group such as "pvp", "duel", "sweep", "airRaid" or "com"; see
        /// GetAIBirthPoint(gameMode).
        /// </summary>
        private Dictionary<string, AIBirthPoint> _aiDic = new Dictionary<string, AIBirthPoint>();

        public Vector3 GetPVPInitPoint(int index)
        {
            // Out-of-range indices, including negative ones, get (0, 2000, 0), which equals entry
            // 4.
            return index >= 0 && index < _pvpInitPoints.Length
                ? _pvpInitPoints[index]
                : new Vector3(0, 2000, 0);
        }

        public override string ConfigFileName
        {
            get
            {
                return "birthPoints";
            }
        }

        protected override void Load(string txt)
        {
            Dictionary<string, object> jsonObj = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;

            // One write cursor serves both arrays, so it is reset before the PD pass.
            int index = 0;
            if (jsonObj != null)
            {
                object points;
                if (jsonObj.TryGetValue("points", out points))
                {
                    var dic = points as Dictionary<string, object>;
                    if (dic != null)
                    {
                        // The loop writes exactly dic.Count entries, one per cursor slot.
                        _birthPointList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_birthPointList, dic.Count);
                        foreach (KeyValuePair<string, object> point in dic)
                        {
                            // Only the value is parsed; keys are ignored, so the array order is
                            // the dictionary's enumeration order.
                            var pos = DataUtil.ParseVector3(point.Value.ToString());
                            _birthPointList[index++] = pos;
                        }
                    }
                }

                // Without this reset the PD pass would start writing at the normal list's count
                // and run past its array.
                index = 0;
                object pdPoints;
                if (jsonObj.TryGetValue("pdPoints", out pdPoints))
                {
                    var dic = pdPoints as Dictionary<string, object>;
                    if (dic != null)
                    {
                        _birthPointList_PD = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_birthPointList_PD, dic.Count);
                        foreach (KeyValuePair<string, object> point in dic)
                        {
                            var pos = DataUtil.ParseVector3(point.Value.ToString());
                            _birthPointList_PD[index++] = pos;
                        }
                    }
                }
            }

            // Unlike the point arrays, the player and AI tables are cleared even when the text
            // fails to parse, so such a reload leaves them empty.
            _playerDic.Clear();
            if (jsonObj != null && jsonObj.ContainsKey("player"))
            {
                var playerJson = jsonObj["player"] as Dictionary<string, object>;
                // Each entry must be an object with point, minR, maxR and euler; a missing field
                // throws from the indexer.
                foreach (KeyValuePair<string, object> pair in playerJson)
                {
                    var bp = new PlayerBirthPoint();
                    _playerDic[pair.Key] = bp;
                    Dictionary<string, object> info = pair.Value as Dictionary<string, object>;
                    bp.point = DataUtil.ParseVector3(info["point"].ToString());
                    bp.minR = int.Parse(info["minR"].ToString());
                    bp.maxR = int.Parse(info["maxR"].ToString());
                    // The euler field is stored as angle and returned by GetPlayerAngle.
                    bp.angle = DataUtil.ParseVector3(info["euler"].ToString());
                }
            }

            _aiDic.Clear();
            if (jsonObj != null && jsonObj.ContainsKey("ai"))
            {
                var aiJson = jsonObj["ai"] as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> pair in aiJson)
                {
                    var bp = new AIBirthPoint();
                    _aiDic[pair.Key] = bp;
                    Dictionary<string, object> info = pair.Value as Dictionary<string, object>;
                    // Each entry must carry minDis, minR, maxR, useSec and randomY.
                    bp.minDis = float.Parse(info["minDis"].ToString());
                    bp.minR = int.Parse(info["minR"].ToString());
                    bp.maxR = int.Parse(info["maxR"].ToString());
                    // The flags are stored as ints: exactly 1 means true, and any other number
                    // means false.
                    bp.useSec = int.Parse(info["useSec"].ToString()) == 1;
                    bp.randomY = int.Parse(info["randomY"].ToString()) == 1;
                }
            }
        }

        /// <summary>
        /// First configured point of the chosen list; the fallback when no nearby candidate or
        /// player entry exists.
        /// </summary>
        private Vector3 GetDefaultPoint(bool isPD)
        {
            return isPD ? _birthPointList_PD[0] : _birthPointList[0];
        }

        public Vector3 GetRandomPoint(bool isPD)
        {
            // Uniform pick from the whole chosen list.
            return isPD ? _birthPointList_PD[UnityEngine.Random.Range(0, _birthPointList_PD.Length)] : _birthPointList[UnityEngine.Random.Range(0, _birthPointList.Length)];
        }

        public Vector3 GetCfgBirthPoint(int idx, bool isPD)
        {
            // Clamps instead of failing: with 4 points, idx 10 becomes 3 and idx -1 becomes 0.
            idx = Mathf.Clamp(idx, 0, (isPD ? _birthPointList_PD.Length : _birthPointList.Length) - 1);
            return isPD ? _birthPointList_PD[idx] : _birthPointList[idx];
        }

        public Vector3 GetClosetPostion(Vector3 position, float distance, bool isPD)
        {
            return GetNearbyPosition(position, distance, 0, isPD);
        }

        public Vector3 GetSecondClosetPostion(Vector3 position, float distance, bool isPD)
        {
            return GetNearbyPosition(position, distance, 1, isPD);
        }

        /// <summary>
        /// Picks the idx-th sorted candidate, else the last (farthest) one, else the default point.
        /// Example: two candidates and idx 1 gives the second; one candidate and idx 1 gives that
        /// one.
        /// </summary>
        public Vector3 GetNearbyPosition(Vector3 position, float distance, int idx, bool isPD)
        {
            var points = GetNearbyPositionList(position, distance, isPD);
            if (points.Count > idx)
            {
                return points[idx];
            }
            else if (points.Count > 0)
            {
                return points[points.Count - 1];
            }
            else
            {
                return GetDefaultPoint(isPD);
            }
        }

        public List<Vector3> GetNearbyPositionList(Vector3 position, float distance, bool isPD)
        {
            // Squared once so the loop can compare against sqrMagnitude directly; distance 100
            // becomes 10000.
            distance *= distance;
            var points = isPD ? _birthPointList_PD : _birthPointList;
            int count = points.Length;
            var posAndDises = new List<PosAndDis>(count);
            for (int i = 0; i < count; i++)
            {
                float distanceSqrt = (points[i] - position).sqrMagnitude;
                // Keeps only points strictly farther than distance. With a limit of 10000, a point
                // 50 units away (2500) is dropped and one 200 units away (40000) is kept.
                if (distanceSqrt > distance)
                {
                    posAndDises.Add(new PosAndDis(points[i], distanceSqrt));
                }
            }

            // Ascending by squared distance, so index 0 is the closest point outside the radius.
            posAndDises.Sort((x, y) => x.distance == y.distance ? 0 : (x.distance > y.distance ? 1 : -1));
            var result = new List<Vector3>(posAndDises.Count);
            for (int i = 0; i < posAndDises.Count; i++)
            {
                result.Add(posAndDises[i].position);
            }

            return result;
        }

        /// <summary>
        /// Returns num points: distinct points in shuffled order first, then random picks that may
        /// repeat once every point is used. With 3 points and num 5, three distinct points come
        /// first, then two repeats.
        /// </summary>
        public List<Vector3> GetRandomBirthPoints(int num, bool isPD)
        {
            var list = new List<Vector3>();
            Vector3[] points = isPD ? _birthPointList_PD : _birthPointList;
            int[] ramdomIdx = new int[points.Length];
            for (int i = 0; i < ramdomIdx.Length; i++)
            {
                ramdomIdx[i] = i;
            }

            // Each slot is swapped with a random slot to shuffle the index order.
            for (int i = 0; i < ramdomIdx.Length; i++)
            {
                var randomPos = UnityEngine.Random.Range(0, ramdomIdx.Length);
                var temp = ramdomIdx[i];
                ramdomIdx[i] = ramdomIdx[randomPos];
                ramdomIdx[randomPos] = temp;
            }

            for (int i = 0; i < num; i++)
            {
                if (i < ramdomIdx.Length)
                {
                    list.Add(points[ramdomIdx[i]]);
                }
                else
                {
                    list.Add(points[ramdomIdx[UnityEngine.Random.Range(0, ramdomIdx.Length)]]);
                }
            }

            return list;
        }

        public PlayerBirthPoint GetPlayerBirthPoint(string key)
        {
            PlayerBirthPoint bp;
            if (!_playerDic.TryGetValue(key, out bp))
            {
                return null;
            }

            return bp;
        }

        public AIBirthPoint GetAIBirthPoint(string key)
        {
            AIBirthPoint bp = null;
            if (!_aiDic.TryGetValue(key, out bp))
            {
                return null;
            }

            return bp;
        }

        /// <summary>
        /// Sort record for GetNearbyPositionList; distance holds the squared distance, not the
        /// plain one.
        /// </summary>
        public struct PosAndDis
        {
            public readonly Vector3 position;

            public readonly float distance;

            public PosAndDis(Vector3 position, float distance)
            {
                this.position = position;
                this.distance = distance;
            }
        }

        #region Player

        public PlayerBirthPoint GetPlayerBirthPoint(Dravinix.Base.EF5.GameMode gameMode, TerrainName terrain)
        {
            string key;

            // PVP-only, infinite-battle and TIMELESS_BATTLE modes share the pvp_ entries, and all
            // other modes read com_ ones. Example: a PVP-only mode on AntiAir_L looks up
            // "pvp_AntiAir_L".
            if (Dravinix.Base.EF5.GameModeHelper.IsOnlyPVPMode(gameMode) || Dravinix.Base.EF5.GameModeHelper.IsInfiniteBattleMode(gameMode) || Dravinix.Base.EF5.GameMode.TIMELESS_BATTLE == gameMode)
            {
                key = "pvp_" + terrain.ToString();
            }
            else
            {
                key = "com_" + terrain.ToString();
            }

            return GetPlayerBirthPoint(key);
        }

        public AIBirthPoint GetAIBirthPoint(Dravinix.Base.EF5.GameMode gameMode)
        {
            string key;

            // PVP, PVP_RealTime and PVP_STIME share "pvp"; any mode not listed here falls to
            // "com".
            switch (gameMode)
            {
                case Dravinix.Base.EF5.GameMode.PVP:
                case Dravinix.Base.EF5.GameMode.PVP_RealTime:
                case Dravinix.Base.EF5.GameMode.PVP_STIME:
                    key = "pvp";
                    break;
                case Dravinix.Base.EF5.GameMode.Map_Duel:
                    key = "duel";
                    break;
                case Dravinix.Base.EF5.GameMode.TourBattle_R:
                    key = "sweep";
                    break;
                case Dravinix.Base.EF5.GameMode.Map_AirRaid:
                    key = "airRaid";
                    break;
                default:
                    key = "com";
                    break;
            }

            return GetAIBirthPoint(key);
        }

        public Vector3 GetPlayerPoint(Dravinix.Base.EF5.GameMode gameMode, TerrainName terrain)
        {
            var bp = GetPlayerBirthPoint(gameMode, terrain);
            if (bp == null)
            {
                // On a missing entry this logs and returns the first configured point, taken from
                // the PD list for AntiAir_L.
                global::UnityEngine.Debug.LogError(gameMode.ToString() + "   " + terrain.ToString() + " 数据错误");
                return GetDefaultPoint(terrain == TerrainName.AntiAir_L);
            }
            else
            {
                return bp.GetRandomPoint();
            }
        }

        public Vector3 GetPlayerAngle(Dravinix.Base.EF5.GameMode gameMode, TerrainName terrain)
        {
            var bp = GetPlayerBirthPoint(gameMode, terrain);
            if (bp == null)
            {
                global::UnityEngine.Debug.LogError(gameMode.ToString() + "   " + terrain.ToString() + " 数据错误");
                // No entry means no rotation.
                return Vector3.zero;
            }
            else
            {
                return bp.angle;
            }
        }

        #endregion

        #region AI

        /// <summary>
        /// This overload takes an explicit search distance; the overload below uses the entry's
        /// minDis instead.
        /// </summary>
        public Vector3 GetAIPoint(Vector3 basePosition, Dravinix.Base.EF5.GameMode gameMode, TerrainName terrain, int distance, int idxInWave)
        {
            var bp = GetAIBirthPoint(gameMode);
            if (bp == null)
            {
                global::UnityEngine.Debug.LogError(gameMode.ToString() + " 数据错误");
                // With no AI entry it logs and returns a random configured point instead.
                return GetRandomPoint(terrain == TerrainName.AntiAir_L);
            }
            else
            {
                return GetPoint(bp, basePosition, distance, idxInWave, terrain == TerrainName.AntiAir_L);
            }
        }

        public Vector3 GetAIPoint(Vector3 basePosition, Dravinix.Base.EF5.GameMode gameMode, TerrainName terrain, int idxInWave)
        {
            var bp = GetAIBirthPoint(gameMode);
            var isPD = terrain == TerrainName.AntiAir_L;
            if (bp == null)
            {
                global::UnityEngine.Debug.LogError(gameMode.ToString() + " 数据错误");
                return GetRandomPoint(isPD);
            }
            else
            {
                return GetPoint(bp, basePosition, idxInWave, isPD);
            }
        }

        private Vector3 GetPoint(AIBirthPoint info, Vector3 basePoint, int idxInWave, bool isPD)
        {
            return GetPoint(info, basePoint, info.minDis, idxInWave, isPD);
        }

        /// <summary>
        /// Finds a configured point beyond distance from basePoint, then offsets it by a random
        /// radius drawn from minR and maxR.
        /// </summary>
        private Vector3 GetPoint(AIBirthPoint info, Vector3 basePoint, float distance, int idxInWave, bool isPD)
        {
            Vector3 result;
            // With useSec, every third unit after the first (idxInWave 3, 6, 9 and so on) takes
            // the second closest candidate; 0, 1, 2, 4 and 5 take the closest.
            if (info.useSec && idxInWave % 3 == 0 && idxInWave > 0)
            {
                result = GetSecondClosetPostion(basePoint, distance, isPD);
            }
            else
            {
                result = GetClosetPostion(basePoint, distance, isPD);
            }

            float r = UnityEngine.Random.Range(info.minR, info.maxR);
            // randomY spreads the offset in 3D; otherwise it stays in the X-Z plane and keeps the
            // point's height.
            if (info.randomY)
            {
                Vector3 pos = UnityEngine.Random.insideUnitSphere;
                // Normalizing discards the random length, so the offset length is exactly r.
                pos = pos.normalized * r;
                result += new Vector3(pos.x, pos.y, pos.z);
            }
            else
            {
                Vector2 pos = UnityEngine.Random.insideUnitCircle;
                pos = pos.normalized * r;
                result += new Vector3(pos.x, 0, pos.y);
            }

            return result;
        }

        #endregion

        #region PVP

        /// <summary>
        /// When enemies are given, this needs a "pvp_"+terrain player entry and a "pvp" AI entry,
        /// because both lookups are used directly.
        /// </summary>
        public Vector3 GetPVPRevivePoint(TerrainName terrain, Camp camp, List<Vector3> enemyPositions)
        {
            string playerKey = "pvp_" + terrain.ToString();
            var playerBp = GetPlayerBirthPoint(playerKey);

            if (enemyPositions.Count > 0)
            {
                Vector3 enemy1 = enemyPositions[0];
                // With a single enemy, it is both the circle centre and the point to keep away
                // from.
                Vector3 enemy2 = enemy1;

                if (enemyPositions.Count > 1)
                {
                    enemy2 = enemyPositions[1];
                }

                // Every candidate takes the player entry's height, so the distance test below
                // compares points at that same height.
                enemy2.y = playerBp.point.y;
                float maxDistance = -1;
                int CONST_TRY_TIME = 10;
                int tryTime = 0;
                AIBirthPoint bp = GetAIBirthPoint("pvp");
                var minR = bp.minR;
                var maxR = bp.maxR;
                var minDis = bp.minDis;
                var result = new Vector3(0, 2000, 0);
                // Up to 10 tries: the first candidate farther than minDis from enemy2 wins;
                // otherwise the farthest one seen is kept. maxDistance starts at -1, so the first
                // try always sets result. Example: with one enemy, minR 300 and minDis 200, each
                // candidate is at least 300 units horizontally from that enemy, so the first try
                // is accepted.
                while (tryTime < CONST_TRY_TIME)
                {
                    tryTime++;
                    var r = UnityEngine.Random.Range(minR, maxR);
                    Vector2 pos = UnityEngine.Random.insideUnitCircle;
                    pos = pos.normalized * r;
                    var point = enemy1 + new Vector3(pos.x, 0, pos.y);
                    point.y = enemy2.y;
                    var currentDistance = Vector3.SqrMagnitude(point - enemy2);

                    if (currentDistance > minDis * minDis)
                    {
                        result = point;
                        break;
                    }
                    else
                    {
                        if (currentDistance > maxDistance)
                        {
                            result = point;
                            maxDistance = currentDistance;
                        }
                    }
                }

                // A result beyond 7200 on X or Z is replaced by the nearest configured point
                // beyond minDis from enemy2, taken from the PD list for AntiAir_L.
                if (Mathf.Abs(result.x) > 7200f ||
                    Mathf.Abs(result.z) > 7200f)
                {
                    result = GetClosetPostion(enemy2, minDis, terrain == TerrainName.AntiAir_L);
                }

                return result;
            }
            else
            {
                // With no enemies, the first fixed PVP spot is used.
                return _pvpInitPoints[0];
            }
        }
        #endregion

        /// <summary>
        /// Logs every point of both lists, so both must already be loaded.
        /// </summary>
        public void DataTest()
        {
            for (int i = 0; i < _birthPointList.Length; i++)
            {
                UnityEngine.Debug.Log(_birthPointList[i]);
            }

            for (int i = 0; i < _birthPointList_PD.Length; i++)
            {
                UnityEngine.Debug.Log(string.Format("PD: {0}", _birthPointList_PD[i]));
            }
        }
    }
}
