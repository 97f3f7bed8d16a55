/*
 * Builds the list of active plane character entries from parsed data and orders it. Load replaces
 * the list's contents with one item per dictionary, and the total time of each item comes from the
 * character config looked up by its id. Sort places the player's own entries first.
 */
using System;
using System.Collections.Generic;
using Dravinix;

[Serializable]
public class PlaneCharProperty
{
    public List<PlaneCharPropertyItem> ActivatePlaneChars;

    public PlaneCharProperty()
    {
        ActivatePlaneChars = new List<PlaneCharPropertyItem>();
    }
    public void Load(List<object> chars)
    {
        ActivatePlaneChars.Clear();
        foreach (var item in chars)
        {
            var ch = item as Dictionary<string, object>;
            var planeCharItem = new PlaneCharPropertyItem();
            planeCharItem.CharFullTypeId = ch.Get<string>("id");
            // The keys add, add2 and et are read with the indexer and must be present, because
            // Dictionary's indexer throws KeyNotFoundException on a missing key.
            planeCharItem.Char01Addition = Convert.ToSingle(ch["add"]);
            planeCharItem.Char02Addition = Convert.ToSingle(ch["add2"]);
            var charCfg = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(planeCharItem.CharFullTypeId);
            planeCharItem.TotalTime = charCfg.Time;
            planeCharItem.EndTime = Convert.ToInt32(ch["et"]);
            planeCharItem.IgnoreTime = ch.Get<bool>("it", false);
            planeCharItem.PlaneHashCode = ch.Get<byte>("phc");
            planeCharItem.MeetCnt = ch.Get<int>("mcnt", 0);
            planeCharItem.Active = ch.Get<bool>("at", false);
            planeCharItem.Disabled = ch.Get<bool>("dis", false);
            
            this.ActivatePlaneChars.Add(planeCharItem);
        }
    }

    public void Sort(string planeCode, byte playerHashCode)
    {
        var planeCharProfile = ProfileMgr.PlaneCharacterProfile.GetPlaneChar(planeCode);
        ActivatePlaneChars.Sort((left, right) =>
        {
            // The player's own entries are ordered by slot id.
            if (left.PlaneHashCode == right.PlaneHashCode && left.PlaneHashCode == playerHashCode)
            {
                var sloat = ProfileMgr.PlaneCharacterProfile.GetSloatIdByFullTypeId(planeCode, left.CharFullTypeId) - ProfileMgr.PlaneCharacterProfile.GetSloatIdByFullTypeId(planeCode, right.CharFullTypeId);
                return sloat;
            }
            else if (left.PlaneHashCode != playerHashCode && right.PlaneHashCode != playerHashCode)
            {
                // Both bytes are promoted to int, so the difference can be negative without
                // wrapping. For example, with player 3, hashes [5, 3, 1] sort to [3, 1, 5].
                return left.PlaneHashCode - right.PlaneHashCode;
            }
            else if (left.PlaneHashCode == playerHashCode)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });
    }
}
