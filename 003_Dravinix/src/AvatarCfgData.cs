/*
 * Parses a JSON object whose values are pipe-separated strings into AvatarInfo records keyed by
 * their first field, then answers lookups and filtered lists from that map. Load must run before
 * any other method, because _avatarData stays null until it does. Whether an avatar is offered
 * depends on IsValid, which compares its start time with TimeManager's trusted client time and its
 * region with the current China-region setting. The list returned by the parameterless
 * GetAllAvatarInfo is built once and reused, while the per-type overload filters again on every
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using Dravinix;
using Dravinix.MiniJSON;
using Assert = UnityEngine.Assertions.Assert;

namespace Dravinix
{
public class AvatarCfgData : TextCfgData
{
    private Dictionary<string, AvatarInfo> _avatarData;

    public string DefaultAvatar { get { return "1"; } }

    public override string ConfigFileName
    {
        get { return "avatarData"; }
    }

    protected override void Load(string txt)
    {
        Dictionary<string, object> dict = Json.Deserialize(txt) as Dictionary<string, object>;
        _avatarData = new Dictionary<string, AvatarInfo>(dict.Count);

        foreach (var item in dict)
        {
            // Keys equal to "id" in any letter case are skipped and never parsed as avatars.
            if (item.Key.ToLower() == "id")
            {
                continue;
            }
            // Field order is id, type name, order, price, VIP flag, time-limited flag, tag, start
            // time and region, so a value with fewer than nine fields throws
            // IndexOutOfRangeException.
            var subItems = item.Value.ToString().Split('|');

            var key = subItems[0];
            AvatarInfo info = new AvatarInfo();
            info.id = key;
            info.type = (AvatarType) Enum.Parse(typeof (AvatarType), subItems[1]);
            var ord = subItems[2];
            // An empty order field becomes 999.
            info.ord = string.IsNullOrEmpty(ord) ? 999 : int.Parse(ord);
            info.price = string.IsNullOrEmpty(subItems[3]) ? null : CfgDataUtils.ParseResCost(subItems[3], ':');

            // The VIP and time-limited fields are integers turned into booleans by the IsTrue
            // extension.
            info.requireVip = int.Parse(subItems[4]).IsTrue();
            info.isTimeLimited = int.Parse(subItems[5]).IsTrue();
            info.tag = subItems[6];
            // An empty start time leaves default(DateTime), which IsValid treats as having no
            // start limit.
            info.startTime = string.IsNullOrEmpty(subItems[7]) ? default(DateTime) : DateTime.Parse(subItems[7]);
            info.region = subItems[8];
            // The map key is the id from the value string, not the JSON key, and a repeated id
            // makes Add throw ArgumentException.
            _avatarData.Add(key, info);
        }
    }

    private List<AvatarInfo> _allAvatars { get; set; }

    public List<AvatarInfo> GetAllAvatarInfo()
    {
        // Filled on the first call only, so which avatars pass IsValid is fixed at that moment and
        // not re-checked later.
        if (_allAvatars == null)
        {
            _allAvatars = new List<AvatarInfo>(_avatarData.Count);
            foreach (KeyValuePair<string, AvatarInfo> kvp in _avatarData)
            {
                if (IsValid(kvp.Value))
                {
                    _allAvatars.Add(kvp.Value);
                }
            }
        }
        return _allAvatars;
    }

    public bool IsValid(AvatarInfo info)
    {
        // Invalid if a start time is set and still in the future, or if a region is set and its
        // being "China" disagrees with IsChinaRegion; for example region "China" outside the China
        // region fails, and an empty region always passes the region check.
        return !
            (info.startTime != default(DateTime) && MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime < info.startTime ||
             !string.IsNullOrEmpty(info.region) && GameConfigExtensions.IsChinaRegion() != (info.region == "China"));
    }


    /// <summary>
    /// Builds a new list on every call, so time and region are checked afresh each time.
    /// </summary>
    public List<AvatarInfo> GetAllAvatarInfo(AvatarType avatarType)
    {
        List<AvatarInfo> list = new List<AvatarInfo>();
        foreach (KeyValuePair<string, AvatarInfo> kvp in _avatarData)
        {
            AvatarInfo item = kvp.Value;
            if (item.type == avatarType && IsValid(kvp.Value))
            {
                list.Add(item);
            }
        }
        return list;
    }

    public AvatarInfo GetAvatarInfo(string id)
    {
        AvatarInfo info;
        if (_avatarData.TryGetValue(id, out info))
        {
            return info;
        }
        return null;
    }

    public ResCost GetPrice(string id)
    {
        AvatarInfo item;
        if (_avatarData.TryGetValue(id, out item))
        {
            return item.price;
        }
        // An unknown id yields ResHelper.EmptyRes, while a known avatar with an empty price field
        // yields null.
        return ResHelper.EmptyRes;
    }

    public bool IsRequireVip(string id)
    {
        // An unknown id makes GetAvatarInfo return null, so this line throws
        // NullReferenceException.
        return GetAvatarInfo(id).requireVip;
    }
}
}
