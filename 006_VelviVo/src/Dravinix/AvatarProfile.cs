/*
 * Tracks which avatars the player owns by parsing a JSON list in which a bare id is permanent and
 * an id:timestamp entry expires at that server timestamp. Ownership checks combine that list with
 * avatar config, a fixed id range for some accounts, and default types. TryRefreshAvatar watches
 * the count of live time-limited avatars and asks the server to refresh when it drops.
 * GetNewAvatarCnt works apart from the loaded state, comparing the OwnAvatar JSON strings of
 * UserProfile and LocalUserProfile to count avatars gained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AvatarProfile : JsonProfile, IProfile
    {
        public string Data { get; set; }

        private readonly List<string> _permanentAvatarList = new();
        private readonly Dictionary<string, int> _timeLimitedAvatarDic = new();

        /// <summary>
        /// Both collections are cleared first and Data keeps the raw text; a parse error is logged
        /// and leaves whatever was added before it. Example: ["12","30:5000"] makes 12 permanent
        /// and 30 valid until timestamp 5000, and a later entry for the same id overwrites the
        /// earlier expiry.
        /// </summary>
        protected override void Load(string content)
        {
            _permanentAvatarList.Clear();
            _timeLimitedAvatarDic.Clear();
            Data = content;
            try
            {
                var list = (Json.Deserialize(content) as List<object>);
                if (list == null)
                {
                    return;
                }

                foreach (var item in list)
                {
                    var strings = item.ToString().Split(':');
                    string avatarId = strings[0];
                    if (strings.Length == 1)
                    {
                        if (!_permanentAvatarList.Contains(avatarId))
                        {
                            _permanentAvatarList.Add(avatarId);
                        }
                    }
                    else
                    {
                        _timeLimitedAvatarDic[avatarId] = int.Parse(strings[1]);
                    }
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("头像存档解析错误: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Unknown and time-limited avatars cannot be bought here; the request is sent only for one
        /// not yet owned, and local state waits for the next Load.
        /// </summary>
        public void PurchaseAvatar(string id)
        {
            var info = CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(id);
            if (info == null || info.isTimeLimited)
            {
                return;
            }

            if (!IsOwn(id))
            {
                Client.BlockedRequest("ProfileLogic:PurchaseAvatar", id);
            }
        }

        /// <summary>
        /// Time-limited avatars are owned only while unexpired; others are owned if listed, then if
        /// the id is 8 to 45 and IsUserCreateFromVersion160 is false, then if the type is Default.
        /// A non-numeric id that is not in the list makes int.Parse throw.
        /// </summary>
        public bool IsOwn(string id)
        {
            var info = CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(id);
            if (info == null)
            {
                return false;
            }

            if (info.isTimeLimited)
            {
                return GetRemainSeconds(id) > 0;
            }

            if (_permanentAvatarList.Contains(id))
            {
                return true;
            }

            var idInt = int.Parse(id);

            if (idInt >= 8 && idInt <= 45 && !ProfileMgr.GameEtcProfile.IsUserCreateFromVersion160)
            {
                return true;
            }

            return info.type == AvatarType.Default;
        }

        /// <summary>
        /// Negative once expired, and 0 when the id has no time-limited entry.
        /// </summary>
        public double GetRemainSeconds(string id)
        {
            if (_timeLimitedAvatarDic.TryGetValue(id, out var expire))
            {
                return expire - TimeManager.Inst.ServerTimestamp;
            }

            return 0;
        }

        /// <summary>
        /// Live time-limited count seen by the previous TryRefreshAvatar call; it starts at 0.
        /// </summary>
        private int _timeLimitAvatarCnt;

        public UniTask<JsonRPCResult> RefreshAvatar()
        {
            return Client.BlockedRequest("ProfileLogic:RefreshAvatar");
        }

        /// <summary>
        /// A drop from the last count means something expired, so a refresh is sent without
        /// awaiting. Example: previous 2 and now 1 sends a refresh and returns false; a count of 0
        /// returns true.
        /// </summary>
        public bool TryRefreshAvatar()
        {
            var cnt = ProfileMgr.AvatarProfile.GetTimeLimitAvatarCnt();
            if (cnt < _timeLimitAvatarCnt)
            {
                ProfileMgr.AvatarProfile.RefreshAvatar();
            }

            _timeLimitAvatarCnt = cnt;

            return cnt == 0;
        }
        
        /// <summary>
        /// Counts entries whose expiry is at or after the current server timestamp.
        /// </summary>
        public int GetTimeLimitAvatarCnt()
        {
            return _timeLimitedAvatarDic.Count(kv => kv.Value >= TimeManager.Inst.ServerTimestamp);
        }

        public IEnumerable<string> GetAvatarList()
        {
            var result = from kv in _timeLimitedAvatarDic
                where kv.Value >= TimeManager.Inst.ServerTimestamp
                select kv.Key;
            // Permanent ids plus unexpired limited ids; Union already drops duplicates.
            return _permanentAvatarList.Union(result).Distinct();
        }

        /// <summary>
        /// 获取本次更新新增加的头像数量
        /// </summary>
        public int GetNewAvatarCnt(out string firstAvatar, out bool isChange)
        {    
            // newList comes from UserProfile and serverList from LocalUserProfile; equal strings
            // return 0 with isChange false, and the current avatar and types other than Activity
            // and Default2 are never counted.
            firstAvatar = null;
            string json1= Singleton<UserProfile>.Inst.OwnAvatar;
            string json2= ProfileMgr.LocalUserProfile.OwnAvatar;
            isChange=(json2!=json1);
            if(json2==json1)
                return 0;
            if (Json.Deserialize(json1) is not List<object> newList)
            {
                return 0;
            }
            newList.Sort();
            var serverList = Json.Deserialize(json2) as List<object>;

            int newCnt = 0;
            foreach (string item in newList)
            {
                var strings = item.ToString().Split(':');
                string avatarId = strings[0];
                if (avatarId == Singleton<UserProfile>.Inst.UserAvatar)
                {
                    continue;
                }
                var avatarType = CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(avatarId).type;
                if (avatarType != AvatarType.Activity && avatarType != AvatarType.Default2)
                {
                    continue;
                }
                // A permanent entry counts when the other list lacks that exact string, and
                // firstAvatar keeps the whole entry.
                if (strings.Length == 1)
                {
                    if (serverList == null || !serverList.Contains(item))
                    {
                        newCnt++;
                        if (firstAvatar == null)
                        {
                            firstAvatar = item;
                        }
                    }
                    continue;
                }

                string match = strings[0] + ":";
                int timeout = int.Parse(strings[1]);
                double now=TimeManager.Inst.ServerTimestamp;
                // With no other list, any unexpired limited entry counts, and firstAvatar gets
                // just the id.
                if (serverList == null)
                {
                    if (timeout > now)
                    {
                        if (firstAvatar == null)
                        {
                            firstAvatar = strings[0];
                        }
                        newCnt++;
                    }
                    continue;
                }

                // An unexpired entry whose id has no entry in the other list counts as new.
                if (timeout > now && !serverList.Any(t => ((string) t).StartsWith(match)))
                {
                    if (firstAvatar == null)
                    {
                        firstAvatar = strings[0];
                    }
                    newCnt++;
                    continue;
                }

                // With a matching id, only the first match is checked; it counts if the old expiry
                // had passed and the new one has not. Example: old 30:100, new 30:500 and now 200
                // counts, while an old 30:300 would not.
                foreach (var time in serverList)
                {
                    if (((string) time).StartsWith(match))
                    {
                        int ot = int.Parse(((string)time).Split(':')[1]);
                        if (!(ot <= now && now < timeout))
                        {
                            break;
                        }
                        if (firstAvatar == null)
                        {
                            firstAvatar = strings[0];
                        }
                        newCnt++;
                        break;
                    }
                }
            }

            return newCnt;
        }
    }
}
