/*
 * Parses mark entries written as id/referenceIds into a dictionary keyed by id. It then gives each
 * mark listed in UIMark.ConstMark one other entry whose reference list names it, stored as that
 * mark's parent. GetAllMarkParent walks those parent links breadth-first through a queue field
 * shared across calls, and ContainsChild checks only a mark's own reference list. Load must run
 * before any lookup, and ids must be unique because Dictionary.Add throws on a duplicate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// Holds one mark entry. The parent field is filled only by MarkMiscCfg.Load, so it stays null
    /// for marks outside ConstMark and for marks that no other entry references.
    /// </summary>
    public class MarkMiscCfgItem
    {
        public int id;
        public int[] referenceIds;
        public List<MarkMiscCfgItem> parent;

        public MarkMiscCfgItem()
        {
        }

        /// <summary>
        /// The string must contain a slash: "12/3,4" gives id 12 and referenceIds [3,4], "12/"
        /// leaves referenceIds null, and a string with no slash throws on strs[1].
        /// </summary>
        public MarkMiscCfgItem(string info)
        {
            string[] strs = info.Split('/');
            id = int.Parse(strs[0]);
            if (!string.IsNullOrEmpty(strs[1]))
            {
                referenceIds = strs[1].Split(',').Select(int.Parse).ToArray();
            }
        }
    }

    public class MarkMiscCfg : TextCfgData
    {
        private string _configFileName;

        public override string ConfigFileName
        {
            get { return "markMisc"; }
        }

        private readonly Dictionary<int, MarkMiscCfgItem> _markDic = new Dictionary<int, MarkMiscCfgItem>();

        protected override void Load(string cfgDataContent)
        {
            // The root must be a JSON array whose elements turn into id/refs strings through
            // ToString.
            var lst = Json.Deserialize(cfgDataContent) as List<object>;
            foreach (var cfgItem in lst)
            {
                var markMisc = new MarkMiscCfgItem(cfgItem.ToString());
                _markDic.Add(markMisc.id, markMisc);
            }

            // Only ids present in the ConstMark enum get a parent link, and every other entry
            // keeps parent null.
            foreach (int markId in System.Enum.GetValues(typeof(UIMark.ConstMark)))
            {
                _markDic.TryGetValue(markId, out var markCfg);
                if (markCfg != null)
                {
                    foreach (var keyValuePair in _markDic)
                    {
                        // The key check skips self-references, so a mark is never its own parent.
                        if (keyValuePair.Value.referenceIds != null &&
                            keyValuePair.Value.referenceIds.Contains(markId) &&
                            keyValuePair.Key != markId)
                        {
                            if (markCfg.parent == null)
                            {
                                markCfg.parent = new List<MarkMiscCfgItem>();
                            }

                            markCfg.parent.Add(keyValuePair.Value);
                            // The loop stops at the first referrer in dictionary order, so parent
                            // holds at most one item after Load.
                            break;
                        }
                    }
                }
            }
        }

        public MarkMiscCfgItem GetMarkMisc(int markId)
        {
            _markDic.TryGetValue(markId, out var itemcfg);
            return itemcfg;
        }

        /// <summary>
        /// 查下所有的父节点（不重复）
        /// </summary>
        public List<int> GetAllMarkParent(int markId)
        {
            List<int> retList = new List<int>();

            // A mark with no parent gives null here, not an empty list.
            if (_markDic.TryGetValue(markId, out var markCfg) == false || markCfg.parent == null)
            {
                return null;
            }

            // Each parent's own parents are queued until the queue runs dry. For example, if 5's
            // parent is 3 and 3's parent is 1, then GetAllMarkParent(5) returns [3, 1].
            while (markCfg != null)
            {
                if (markCfg.parent != null)
                {
                    foreach (var mcfg in markCfg.parent)
                    {
                        markId = mcfg.id;
                        // A repeated id means the parent links loop back on themselves. The queue
                        // is cleared because it is a field that the next call reuses.
                        if (retList.Contains(markId))
                        {
                            Debug.LogError("出现死循环数据填充错误:" + markId);
                            parentQueue.Clear();
                            return null;
                        }

                        retList.Add(markId);
                        parentQueue.Enqueue(mcfg);
                    }
                }

                if (parentQueue.Count > 0)
                {
                    markCfg = parentQueue.Dequeue();
                }
                else
                {
                    break;
                }
            }

            return retList;
        }

        /// <summary>
        /// Scratch queue for GetAllMarkParent, which leaves it empty on both of its non-null and
        /// cycle returns.
        /// </summary>
        private Queue<MarkMiscCfgItem> parentQueue = new Queue<MarkMiscCfgItem>(20);

        /// <summary>
        /// Returns true only when childId appears in markId's own referenceIds, and false when the
        /// mark is unknown or has no references.
        /// </summary>
        public bool ContainsChild(int markId, int childId)
        {
            _markDic.TryGetValue(markId, out var cfgItem);
            return cfgItem != null && cfgItem.referenceIds != null && cfgItem.referenceIds.Contains(childId);
        }
    }
}
