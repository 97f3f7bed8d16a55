/*
 * Keeps the player's current plane offer and decides which plane to offer next. Load restores the
 * current and next plane codes, the last push time and per-category plane lists (C, B, A, S, plus
 * system lists under "SC" to "SS") from JSON, and drops codes the plane config rejects.
 * UpdatePushPlaneStatus sets HasPushPlane from a 12-hour window and, once that window has passed,
 * picks a new plane. A scheduled pick walks the categories starting from the current plane's
 * category and prefers planes missing from the matching system list; a manual pick chooses at
 * random among unlocked planes that are not in the player lists. The chosen plane is sent to the
 * server, with one request in flight at a time.
 */
using Cysharp.Threading.Tasks;
using GA;
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PushPlaneProfile : JsonProfile
    {
        /// <summary>
        /// Filled from "nextPlaneCode"; Load falls back to the current code when that key is absent
        /// or empty. A scheduled refresh moves PushPlaneCode to this value before it chooses the
        /// starting category.
        /// </summary>
        private string _nextPushPlaneCode = string.Empty;

        /// <summary>
        /// Planes pushed but not bought, one list per category, loaded from keys "C", "B", "A" and
        /// "S". Manual refresh excludes them, and GetPushPlaneState counts them.
        /// </summary>
        private List<string> _pushedDontBuyedPlanesC = new List<string>();
        private List<string> _pushedDontBuyedPlanesB = new List<string>();
        private List<string> _pushedDontBuyedPlanesA = new List<string>();
        private List<string> _pushedDontBuyedPlanesS = new List<string>();

        /// <summary>
        /// System-side pushed lists. A scheduled refresh compares the candidates of each category
        /// against these lists, not against the player lists above.
        /// </summary>
        private List<string> _systemPushedDontBuyedPlanesC = new List<string>();
        private List<string> _systemPushedDontBuyedPlanesB = new List<string>();
        private List<string> _systemPushedDontBuyedPlanesA = new List<string>();
        private List<string> _systemPushedDontBuyedPlanesS = new List<string>();

        /// <summary>
        /// Unlocked candidates per category. GetCurrentUnlockedPushPlane refills them on each
        /// GetPushPlaneState or FreshPushPlane call, so they are empty until one of those runs.
        /// </summary>
        private List<string> _canPushPlanesC = new List<string>();
        private List<string> _canPushPlanesB = new List<string>();
        private List<string> _canPushPlanesA = new List<string>();
        private List<string> _canPushPlanesS = new List<string>();
        /// <summary>
        /// Answers IsPushPlaneBuyed. It is replaced only when "alreadyBuyPlanes" is present in the
        /// record; otherwise it keeps its earlier contents.
        /// </summary>
        private List<string> _alreadyBuyPlanes = new List<string>();

        /// <summary>
        /// Server timestamp in seconds of the last push, compared with ServerTimestamp. It is 0
        /// when the key is absent, so the window counts as long expired.
        /// </summary>
        private double _pushPlaneTime = 0;

        /// <summary>
        /// Added to the candidate count when IsFullPushPlane is worked out.
        /// </summary>
        private int _pushBuyPlaneCnt = 0;
        /// <summary>
        /// 43200 seconds, which is 12 hours.
        /// </summary>
        private const double FreshGap = 12 * 60 * 60;

        public bool HasPushPlane { get; private set; }
        public string PushPlaneCode { get; private set; }
        public int FreeRefreshCnt;

        /// <summary>
        /// Set when the last refresh found no plane, which stops TryFreshPushPlane from retrying.
        /// Only a later refresh that finds a plane clears it, and ManualFresh does not check it.
        /// </summary>
        private bool _allPushPlanePurchased = false;
        /// <summary>
        /// Guard for the single in-flight refresh request. It is set in FreshPushPlaneToServer and
        /// cleared in FreshPushPlaneSuc.
        /// </summary>
        private bool _isFreshing = false;

        public PushPlaneProfile()
        {
            PushPlaneCode = string.Empty;
            HasPushPlane = false;
        }

        protected override void Load(string json)
        {
            Dictionary<string, object> obj = Json.Deserialize(json) as Dictionary<string, object>;
            if (obj != null)
            {
                PushPlaneCode = DataUtil.TryGetString(obj, "code", string.Empty);
                // The key must exist and hold non-empty text; otherwise the current code is used
                // as the next code.
                _nextPushPlaneCode = (obj.ContainsKey("nextPlaneCode") && !string.IsNullOrEmpty(obj["nextPlaneCode"].ToString()))
                    ? obj["nextPlaneCode"].ToString() : PushPlaneCode;
                FreeRefreshCnt = DataUtil.TryGetInt(obj, "freeRefreshCnt", 0);

                var planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
                if (!planeEtcInfoCfgData.IsValidPlane(PushPlaneCode))
                {
                    PushPlaneCode = string.Empty;
                }

                _pushPlaneTime = DataUtil.TryGetDouble(obj, "time", 0);
                _pushBuyPlaneCnt = DataUtil.TryGetInt(obj, "pushBuyPlaneCnt", 0);

                // parsg info
                ParsePushedDontBuyedPlanes(_pushedDontBuyedPlanesC, obj, "C");
                ParsePushedDontBuyedPlanes(_pushedDontBuyedPlanesB, obj, "B");
                ParsePushedDontBuyedPlanes(_pushedDontBuyedPlanesA, obj, "A");
                ParsePushedDontBuyedPlanes(_pushedDontBuyedPlanesS, obj, "S");

                // System lists use the category letter with an S prefix.
                ParsePushedDontBuyedPlanes(_systemPushedDontBuyedPlanesC, obj, "SC");
                ParsePushedDontBuyedPlanes(_systemPushedDontBuyedPlanesB, obj, "SB");
                ParsePushedDontBuyedPlanes(_systemPushedDontBuyedPlanesA, obj, "SA");
                ParsePushedDontBuyedPlanes(_systemPushedDontBuyedPlanesS, obj, "SS");
                
                // Checking the key first skips the warning ParsePushedDontBuyedPlanes would log.
                // It also means a missing key leaves the list uncleared.
                if (obj.ContainsKey("alreadyBuyPlanes"))
                {
                    ParsePushedDontBuyedPlanes(_alreadyBuyPlanes, obj, "alreadyBuyPlanes");
                }
            }
        }

        /// <summary>
        /// Clears the target first, so a missing key or a non-array value leaves it empty after a
        /// warning. Each element is turned into a string and kept only if the plane config accepts
        /// it. Duplicates are kept.
        /// </summary>
        private void ParsePushedDontBuyedPlanes(List<string> planes, Dictionary<string, object> dict, string catKey)
        {
            planes.Clear();
            if (!dict.ContainsKey(catKey))
            {
                UnityEngine.Debug.LogWarning("解析错误,键不存在:" + catKey);
                return;
            }
            List<object> list = dict[catKey] as List<object>;
            if (list == null)
            {
                UnityEngine.Debug.LogWarning("解析错误,类型不匹配:" + catKey + "  => " + dict[catKey]);
                return;
            }
            var planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
            foreach (object obj in list)
            {
                var planeCode = obj.ToString();
                if (planeEtcInfoCfgData.IsValidPlane(planeCode))
                {
                    planes.Add(planeCode);
                }
            }
        }

        public bool IsPushPlaneBuyed(string planeCode)
        {
            return _alreadyBuyPlanes.Contains(planeCode);
        }

        public void UpdatePushPlaneStatus()
        {
            // True only while a code exists and the window is still open. For example, a push at T
            // checked at T+3600 leaves 39600 seconds, so the flag is true. The flag is set before
            // TryFreshPushPlane runs, so it reflects the state before any refresh request.
            if (!string.IsNullOrEmpty(PushPlaneCode) && GetPushPlaneLeftTime() > 0)
            {
                HasPushPlane = true;
            }
            else
            {
                HasPushPlane = false;
            }
            TryFreshPushPlane();
        }

        private void TryFreshPushPlane()
        {
            // All three conditions must hold: the window has elapsed, the last refresh did find a
            // plane, and no request is pending.
            if (TimeCanPushPlane() && !_allPushPlanePurchased && !_isFreshing)
            {
                FreshPushPlane(false);
            }
        }

        public void ManualFresh()
        {
            // Ignores the time window and the exhausted flag. It is still blocked by the in-flight
            // guard in FreshPushPlaneToServer.
            FreshPushPlane(true);
        }

        public bool TimeCanPushPlane()
        {
            // Example: last push at 1000 and now 44200 gives a difference of 43200, which is at
            // least FreshGap, so this returns true.
            return MonoSingleton<TimeManager>.Inst.ServerTimestamp - _pushPlaneTime >= FreshGap;
        }

        public double GetPushPlaneLeftTime()
        {
            // Clamped at zero, so the result is 0 exactly when TimeCanPushPlane returns true.
            double result = _pushPlaneTime + FreshGap - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            if (result < 0)
            {
                result = 0;
            }
            return result;
        }

        public bool IsOnlyPushPlane { get; private set; }
        public bool IsFullPushPlane { get; private set; }

        /// <summary>
        /// Refills the candidate lists and then derives two flags from the counts. Example for
        /// IsFullPushPlane: 3 candidates, 1 bought and 4 pushed gives 4 &lt;= 4, which is true.
        /// </summary>
        public void GetPushPlaneState()
        {
            CfgDataCollection.GetPlaneEtcInfoCfgData().GetCurrentUnlockedPushPlane(Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(),
                _canPushPlanesC, _canPushPlanesB, _canPushPlanesA, _canPushPlanesS,
                ProfileMgr.PlaneProfile.IsPlaneOwned, ProfileMgr.PlaneProfile.IsAddSpecialPlaneToPushList, 
                ProfileMgr.GameEtcProfile.IsSelledPlane, ProfileMgr.MapBuildingProfile.IsKilledBoss);

            int canPushCount = _canPushPlanesC.Count + _canPushPlanesB.Count + _canPushPlanesA.Count + _canPushPlanesS.Count;
            int pushedDontBuyedCount = _pushedDontBuyedPlanesC.Count + _pushedDontBuyedPlanesB.Count + _pushedDontBuyedPlanesA.Count + _pushedDontBuyedPlanesS.Count;
            IsOnlyPushPlane = canPushCount == 1 && pushedDontBuyedCount == 1;
            IsFullPushPlane = (canPushCount + _pushBuyPlaneCnt) <= pushedDontBuyedCount;
        }
        
        /// <summary>
        /// Builds a new list in C, B, A, S order, so callers can change it without touching the
        /// profile's lists.
        /// </summary>
        public List<string> GetPushedDontBuyedPlanes()
        {
            List<string> list = new List<string>();
            list.AddRange(_pushedDontBuyedPlanesC);
            list.AddRange(_pushedDontBuyedPlanesB);
            list.AddRange(_pushedDontBuyedPlanesA);
            list.AddRange(_pushedDontBuyedPlanesS);
            return list;
        }

        public List<string> GetCanPushPlanes()
        {
            List<string> list = new List<string>();
            list.AddRange(_canPushPlanesC);
            list.AddRange(_canPushPlanesB);
            list.AddRange(_canPushPlanesA);
            list.AddRange(_canPushPlanesS);
            return list;
        }

        private void FreshPushPlane(bool isManual)
        {
            // Candidates are recomputed first so the choice reflects the current level, season
            // medal, ownership and sold or boss state.
            CfgDataCollection.GetPlaneEtcInfoCfgData().GetCurrentUnlockedPushPlane(Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(),
                    _canPushPlanesC, _canPushPlanesB, _canPushPlanesA, _canPushPlanesS,
                    ProfileMgr.PlaneProfile.IsPlaneOwned, ProfileMgr.PlaneProfile.IsAddSpecialPlaneToPushList,
                    ProfileMgr.GameEtcProfile.IsSelledPlane, ProfileMgr.MapBuildingProfile.IsKilledBoss);

            // With no current plane the category stays at -1 and no config lookup is made.
            PlaneCategory category = (PlaneCategory)(-1);
            if (!string.IsNullOrEmpty(PushPlaneCode))
            {
                // A scheduled refresh moves to the next code when one is set; a manual refresh
                // keeps the current code. The category of the resulting code decides where the
                // search starts.
                PushPlaneCode = isManual || string.IsNullOrEmpty(_nextPushPlaneCode) ? PushPlaneCode : _nextPushPlaneCode;
                category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(PushPlaneCode);
            }

            bool needClearPushedCategory = false;
            
            string planecode;
            if(!isManual)
            {
                // Each branch rotates the same cycle C, B, A, S so the search starts at the
                // current category. For example, Super_A searches A, S, C, then B.
                switch (category)
                {
                    case PlaneCategory.Normal_B:
                        planecode = GetPushPlane(_canPushPlanesB, _canPushPlanesA, _canPushPlanesS, _canPushPlanesC, _systemPushedDontBuyedPlanesB, _systemPushedDontBuyedPlanesA, _systemPushedDontBuyedPlanesS, _systemPushedDontBuyedPlanesC, ref needClearPushedCategory);
                        break;
                    case PlaneCategory.Super_A:
                        planecode = GetPushPlane(_canPushPlanesA, _canPushPlanesS, _canPushPlanesC, _canPushPlanesB, _systemPushedDontBuyedPlanesA, _systemPushedDontBuyedPlanesS, _systemPushedDontBuyedPlanesC, _systemPushedDontBuyedPlanesB, ref needClearPushedCategory);
                        break;
                    case PlaneCategory.Ultra_S:
                        planecode = GetPushPlane(_canPushPlanesS, _canPushPlanesC, _canPushPlanesB, _canPushPlanesA, _systemPushedDontBuyedPlanesS, _systemPushedDontBuyedPlanesC, _systemPushedDontBuyedPlanesB, _systemPushedDontBuyedPlanesA, ref needClearPushedCategory);
                        break;
                    default:
                        planecode = GetPushPlane(_canPushPlanesC, _canPushPlanesB, _canPushPlanesA, _canPushPlanesS, _systemPushedDontBuyedPlanesC, _systemPushedDontBuyedPlanesB, _systemPushedDontBuyedPlanesA, _systemPushedDontBuyedPlanesS, ref needClearPushedCategory);
                        break;
                }
            }
            else
            {
                // A manual pick ignores category order, so needClearPushedCategory stays false.
                planecode = GetManualPushPlaneCode();
            }
            
            // Empty means no candidate in any category for a scheduled pick, or every candidate
            // already pushed for a manual pick.
            if (string.IsNullOrEmpty(planecode))
            {
                _allPushPlanePurchased = true;
            }
            else
            {
                _allPushPlanePurchased = false;
                // The category sent is the chosen plane's own. It can differ from the starting
                // category when the search wrapped around.
                FreshPushPlaneToServer(planecode, CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planecode), needClearPushedCategory, isManual);
            }
        }

        private string GetManualPushPlaneCode()
        {
            var canPushPlanes = GetCanPushPlanes();
            var pushedDontBuyedPlanes = GetPushedDontBuyedPlanes();

            // Except keeps the order of canPushPlanes and yields each code once.
            var diffPlanes = canPushPlanes.Except(pushedDontBuyedPlanes).ToList();
            if (diffPlanes != null && diffPlanes.Count > 0)
            {
                Random random = new Random();
                return diffPlanes[random.Next(diffPlanes.Count)];
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first candidate not yet pushed. If all candidates were pushed, it returns
        /// the first candidate and raises the clear flag. It returns empty only when there are no
        /// candidates. Example: candidates [p1,p2] with pushed [p1] gives p2; with pushed [p1,p2]
        /// it gives p1 and the flag is true.
        /// </summary>
        private string CalcCurCategoryPushPlane(List<string> canPushList, List<string> pushedList, ref bool needClearPushedCategory)
        {
            string str = string.Empty;
            if (canPushList != null && canPushList.Count > 0)
            {
                if (pushedList != null && pushedList.Count > 0)
                {
                    var list = canPushList.Except(pushedList).ToList();
                    if (list.Count > 0)
                    {
                        str = list[0];
                    }
                    else
                    {
                        str = canPushList[0];
                        needClearPushedCategory = true;
                    }
                }
                else
                {
                    str = canPushList[0];
                }
            }
            return str;
        }

        private string GetPushPlane(List<string> canPushCate1, List<string> canPushCate2, 
            List<string> canPushCate3, List<string> canPushCate4,
            List<string> pushedCate1, List<string> pushedCate2, List<string> pushedCate3, List<string> pushedCate4, ref bool needClearPushedCategory)
        {
            // Reset first so the flag comes only from the category that produced the plane. An
            // empty result never sets it, and later categories are tried only after an empty
            // result.
            needClearPushedCategory = false;
            string str = CalcCurCategoryPushPlane(canPushCate1, pushedCate1, ref needClearPushedCategory);
            if (string.IsNullOrEmpty(str))
            {
                str = CalcCurCategoryPushPlane(canPushCate2, pushedCate2, ref needClearPushedCategory);
            }
            if (string.IsNullOrEmpty(str))
            {
                str = CalcCurCategoryPushPlane(canPushCate3, pushedCate3, ref needClearPushedCategory);
            }
            if (string.IsNullOrEmpty(str))
            {
                str = CalcCurCategoryPushPlane(canPushCate4, pushedCate4, ref needClearPushedCategory);
            }
            return str;
        }

        private void FreshPushPlaneToServer(string planecode, PlaneCategory category, bool needClearPushedCategory, bool isManual = false)
        {
            // Only one refresh request may be in flight. _isFreshing is cleared when the request
            // ends, whether it succeeded or failed.
            if (_isFreshing)
            {
                return;
            }
            // "1" means the chosen plane came from a category whose candidates had all been pushed
            // already; otherwise it is "0".
            string pMode = needClearPushedCategory ? "1" : "0";
            _isFreshing = true;
            // The two requests differ only in the RPC name; both send the code, the category name
            // and the mode.
            if (isManual)
            {
                Client.BlockedRequest("PlaneLogic:ManualFreshPushPlane", new object[] { planecode, category.ToString(), pMode })
                    .OnRequestCompleted(t => { FreshPushPlaneSuc(); });
            }
            else
            {
                Client.BlockedRequest("PlaneLogic:FreshPushPlane", new object[] { planecode, category.ToString(), pMode })
                    .OnRequestCompleted(t => { FreshPushPlaneSuc(); });
            }
        }

        /// <summary>
        /// Only releases the guard; the new plane code is not applied to this object here.
        /// </summary>
        private void FreshPushPlaneSuc()
        {
            _isFreshing = false;
        }
    }
}
