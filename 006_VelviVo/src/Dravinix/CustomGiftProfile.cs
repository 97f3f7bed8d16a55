/*
 * Stores one custom gift's id, the chosen reward index for each slot of each gift, and each gift's
 * purchase count, all loaded from server data. The getters return 0 for indices past the end of
 * their lists. CheckAllSlot finds the first of three slots still marked -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class CustomGiftProfile: IProfile
    {
        private int _id;

        private List<List<int>> _rwdIdxList = new List<List<int>>();
        private List<int> _buyCntList = new List<int>();

        public void LoadProfile(Dictionary<string, object> content)
        {
            try
            {
                // Only _id is reset up front, so null content leaves the previous lists in place.
                _id = 0;

                if (content != null)
                {
                    _id = DataUtil.TryGetInt(content, "id", 0);

                    _rwdIdxList = new List<List<int>>();
                    // Each "rwd" element is a list of numbers parsed through ToString and
                    // int.Parse. Any failure is swallowed silently and leaves a partially built
                    // list.
                    var rwdIdxListAll = DataUtil.TryGetList(content, "rwd");

                    foreach (var rwdIdxItem in rwdIdxListAll)
                    {
                        var rwdIdxIList = rwdIdxItem as List<object>;
                        List<int> list = new List<int>();
                        foreach (var idx in rwdIdxIList)
                        {
                            list.Add(int.Parse(idx.ToString()));
                        }
                        _rwdIdxList.Add(list);
                    }

                    _buyCntList = DataUtil.TryGetIntList(content, "buy");
                }
            }
            catch (Exception)
            {
            }
        }

        public int GetBuyCnt(int idx)
        {
            if (idx >= _buyCntList.Count)
                return 0;
            return _buyCntList[idx];
        }

        public int GetRwdIdx(int giftIdx, int slotIdx)
        {
            if (giftIdx >= _rwdIdxList.Count)
                return 0;
            var rwds = _rwdIdxList[giftIdx];
            if (slotIdx >= rwds.Count)
                return 0;
            return rwds[slotIdx];
        }

        /// <summary>
        /// Reads slots 0 to 2 of the gift, so the gift needs at least three slots. Example: [4, -1,
        /// -1] returns false with firstEmptySlot 1.
        /// </summary>
        public bool CheckAllSlot(int giftIdx, out int firstEmptySlot)
        {
            var rwds = _rwdIdxList[giftIdx];
            for (int i = 0; i < 3; i++)
            {
                if (rwds[i] == -1)
                {
                    firstEmptySlot = i;
                    return false;
                }
            }

            firstEmptySlot = -1;
            return true;
        }
    }
}
