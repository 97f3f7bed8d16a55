/*
 * Describes per-season airbase tech trees. Each season is read lazily from its own file the first
 * time GetConfig asks for it, and then cached. AirbaseSeasonTechConfig turns each JSON node into
 * an AirbaseTechNodeConfig, gives it running indexes per facility group and per buff, and indexes
 * it by facility id. Node ids encode grid positions: the right neighbour is one tens step up and
 * the bottom neighbour is the next id.
 */
#pragma warning disable 414
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// One node of a season tech tree, parsed from its JSON fields. FacilityTechIndex and BuffIndex
    /// are not set here; the owning season config assigns them.
    /// </summary>
    public class AirbaseTechNodeConfig
    {
        public int Id { get; set; }

        public AirbaseTechNodeConfig(int id, Dictionary<string, object> dataDic)
        {
            Id = id;
            var nearNodesStr = DataUtil.TryGetString(dataDic, "nearNodes", "");
            // nearNodes is a comma-separated id list; an absent or empty value gives an empty
            // list.
            NearNodes = string.IsNullOrEmpty(nearNodesStr)
                        ? new List<int>()
                        : nearNodesStr.Split(',').Select(int.Parse).ToList();
            // Id must already be assigned, because both neighbour ids are derived from it.
            // Example: for node 23, the bottom is 24 and the right is 33.
            HasNodeBottom = NearNodes.Contains(GetBottomNodeId());
            HasNodeRight = NearNodes.Contains(GetRightNodeId());
            NeedNodeId = DataUtil.TryGetInt(dataDic, "needNodeId", 0);
            NeedNodeLevel = DataUtil.TryGetInt(dataDic, "needNodeLevel", 0);
            Type = (AirbaseTechNodeType)DataUtil.TryGetInt(dataDic, "type", 0);
            TechNeed = DataUtil.TryGetInt(dataDic, "techNeed", 0);
            // One required tech-point value per level, comma-separated and indexed by level;
            // MaxLevel is the array length.
            TechPointNeed = DataUtil.TryGetString(dataDic, "techPointNeed", "").Split(',').Select(int.Parse).ToArray();
            FacilityConfigId = DataUtil.TryGetInt(dataDic, "facilityId", 0);
            MinFacilityLevel = DataUtil.TryGetInt(dataDic, "minFacilityLevel", 0);
            MaxFacilityLevel = DataUtil.TryGetInt(dataDic, "maxFacilityLevel", 0);
            Number = DataUtil.TryGetInt(dataDic, "number", 0);
        }

        public List<int> NearNodes { get; set; }
        public bool HasNodeRight { get; set; }
        public bool HasNodeBottom { get; set; }
        public int NeedNodeId { get; set; }
        public int NeedNodeLevel { get; set; }
        public AirbaseTechNodeType Type { get; set; }
        public int FacilityConfigId { get; set; }
        public int FacilityTechIndex { get; set; }
        public int BuffIndex { get; set; }
        public int MinFacilityLevel { get; set; }
        public int MaxFacilityLevel { get; set; }
        public int TechNeed { get; set; }
        public int[] TechPointNeed { get; set; }
        public int MaxLevel => TechPointNeed.Length;
        public int Number { get; private set; }

        public int GetRightNodeId()
        {
            // Example: Id 23 gives (2 + 1) * 10 + 3 = 33. Id 123 gives 13 * 10 + 3 = 133.
            return ((Id / 10) + 1) * 10 + Id % 10;
        }

        public int GetBottomNodeId()
        {
            return Id + 1;
        }

        public int GetTechPointNeed(int nodeLevel)
        {
            // A level at or past the array length falls back to the first value. Example: with [5,
            // 10, 20], level 1 gives 10 and level 3 gives 5.
            return nodeLevel >= TechPointNeed.Length ? TechPointNeed[0] : TechPointNeed[nodeLevel];
        }
    }

    /// <summary>
    /// Holds every node of one season, plus lookups by facility id.
    /// </summary>
    public class AirbaseSeasonTechConfig
    {
        public AirbaseSeasonTechConfig(int seasonId, Dictionary<string, object> dataDic)
        {
            SeasonId = seasonId;

            var facilityIndex = new Dictionary<int, int>();
            var buffIndex = new Dictionary<int, int>();
            // A null dictionary (for example, an unparsable file) yields a season with no nodes.
            if (dataDic != null)
            {
                foreach (var keyPairValue in dataDic)
                {
                    var techId = int.Parse(keyPairValue.Key);
                    var techDic = (Dictionary<string, object>)keyPairValue.Value;
                    var techConfig = new AirbaseTechNodeConfig(techId, techDic);
                    // The level-1 facility config is fetched for every node, including nodes with
                    // FacilityConfigId 0. Only its BuffId is used below.
                    var facilityConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(techConfig.FacilityConfigId, 1);
                    int nowIndex;
                    // Facilities are grouped by FacilityConfigId / 100, and each node receives the
                    // running count within its group in enumeration order. Example: 1201 and 1205
                    // both fall in group 12 and get indexes 0 and 1.
                    facilityIndex.TryGetValue(techConfig.FacilityConfigId / 100, out nowIndex);
                    techConfig.FacilityTechIndex = nowIndex;
                    facilityIndex[techConfig.FacilityConfigId / 100] = nowIndex + 1;

                    // Only Buff nodes take a BuffIndex, counted separately for each facility
                    // BuffId.
                    if (techConfig.Type == AirbaseTechNodeType.Buff)
                    {
                        int buffNowIndex;
                        buffIndex.TryGetValue(facilityConfig.BuffId, out buffNowIndex);
                        techConfig.BuffIndex = buffNowIndex;
                        buffIndex[facilityConfig.BuffId] = buffNowIndex + 1;
                    }

                    Nodes[techId] = techConfig;

                    // Nodes with a FacilityConfigId of 0 or below stay in Nodes but are not
                    // indexed by facility.
                    if (techConfig.FacilityConfigId > 0)
                    {
                        List<AirbaseTechNodeConfig> list;
                        if (!RelevantNodes.TryGetValue(techConfig.FacilityConfigId, out list))
                        {
                            RelevantNodes[techConfig.FacilityConfigId] = list = new List<AirbaseTechNodeConfig>();
                        }

                        list.Add(techConfig);
                        Facilities.Add(techConfig.FacilityConfigId);
                    }
                }
            }
        }

        private HashSet<int> Facilities { get; } = new HashSet<int>();

        public int SeasonId { get; set; }
        public Dictionary<int, AirbaseTechNodeConfig> Nodes { get; } = new Dictionary<int, AirbaseTechNodeConfig>();
        public Dictionary<int, List<AirbaseTechNodeConfig>> RelevantNodes { get; } = new Dictionary<int, List<AirbaseTechNodeConfig>>();

        public AirbaseTechNodeConfig GetTechNode(int id)
        {
            // Returns null for an unknown id.
            Nodes.TryGetValue(id, out var d);
            return d;
        }

        public bool HasFacility(int facilityCfgId)
        {
            return Facilities.Contains(facilityCfgId);
        }

        public List<AirbaseTechNodeConfig> GetRelevantNodes(int facilityCfgId)
        {
            // For a known facility, the stored list itself is returned. For an unknown one, a
            // fresh empty list is returned that belongs to nothing.
            return RelevantNodes.TryGetValue(facilityCfgId, out var nodes) ? nodes : new List<AirbaseTechNodeConfig>();
        }

        public AirbaseTechNodeConfig GetBuildRelevantNode(int facilityCfgId)
        {
            if (RelevantNodes.TryGetValue(facilityCfgId, out var nodes))
            {
                foreach (var techNode in nodes)
                {
                    // The first node in insertion order with MinFacilityLevel 1 wins.
                    if (techNode.MinFacilityLevel == 1)
                    {
                        return techNode;
                    }
                }
            }

            return null;
        }
    }

    public class AirbaseSeasonTechCfgData : TextCfgData
    {
        private readonly Dictionary<int, AirbaseSeasonTechConfig> _dataDic = new Dictionary<int, AirbaseSeasonTechConfig>();

        /// <summary>
        /// There is no single file for this data; IsRelativeToFile matches every file whose name
        /// starts with the season prefix.
        /// </summary>
        public override string ConfigFileName => string.Empty;

        public override bool IsRelativeToFile(string fileName)
        {
            return fileName.StartsWith("airbaseSeasonTech");
        }

        /// <summary>
        /// Nothing is parsed here; GetConfig loads each season on demand.
        /// </summary>
        protected override void Load(string data)
        {
        }

        private AirbaseSeasonTechConfig LoadSeason(int seasonId)
        {
            // Example: season 3 is read from "airbaseSeasonTech_3".
            var content = ConfigDataHelper.ReadFileContent($"airbaseSeasonTech_{seasonId}", false);
            var dicData = Json.Deserialize<Dictionary<string, object>>(content);
            return new AirbaseSeasonTechConfig(seasonId, dicData);
        }

        /// <summary>
        /// Caches each season after its first load, so later calls reuse the same object.
        /// </summary>
        public AirbaseSeasonTechConfig GetConfig(int seasonId)
        {
            if (_dataDic.TryGetValue(seasonId, out var config))
            {
                return config;
            }

            config = LoadSeason(seasonId);
            _dataDic[seasonId] = config;
            return config;
        }

        public int GetFacilityNumber(int seasonId, int facilityId)
        {
            var nodes = GetConfig(seasonId).Nodes;
            if (nodes == null)
            {
                return 0;
            }
            // Returns the Number of the first node for that facility, or 0 if no node matches.
            foreach (var keyPairValue in nodes)
            {
                var node = keyPairValue.Value;
                if (node.FacilityConfigId == facilityId)
                {
                    return node.Number;
                }
            }

            return 0;
        }
    }
}
