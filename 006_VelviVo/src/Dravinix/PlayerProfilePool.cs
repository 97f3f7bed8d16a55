/*
 * Caches other players' profiles by id and opens the profile popup for them. A cached entry
 * younger than UpdateInterval is shown straight away. Otherwise the player's info is requested
 * from the server, then merged into the existing entry or a new one, stamped with the server time,
 * and shown. Construct must run before UpdatePlayerInfo, because it fills the property list used
 * to copy values. _fromPage is shared between the request and its callback, so the most recent
 * ShowPlayerInfo call decides where the page opens.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dravinix
{
    using VelviVo;

    public class PlayerProfilePool : MonoSingletonAC<PlayerProfilePool>
    {
        /// <summary>
        /// Compared against TimeManager.ServerTime. For example, an entry stamped at 1000 is reused
        /// until ServerTime reaches 1300.
        /// </summary>
        public static int UpdateInterval = 300; //玩家的信息上回终端后的刷新间隔

        /// <summary>
        /// Lookup is a linear scan by id. Nothing in this class removes entries.
        /// </summary>
        private List<PlayerProfile>  pools = new List<PlayerProfile> ();

        PropertyInfo[] _propertyInfos;

        private int GetIndex(int id)
        {
            for (int i = 0; i < pools.Count; i++)
            {
                if (pools[i].id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        private string _fromPage;
        public void ShowPlayerInfo(int id, string fromPage)
        {
            // The user's own id always opens the own-profile popup, with no request and no change
            // to _fromPage.
            if (id == Singleton<UserProfile>.Inst.id)
            {
                PageMgr.ShowPopPage("PopPage_Profile");
                return;
            }
            _fromPage = fromPage;
            var index = GetIndex (id);
            if (index >= 0)
            {
                PlayerProfile profile = pools[index];
                if (profile.UpdateTime + UpdateInterval > TimeManager.Inst.ServerTime)
                {
                    ShowPage(profile);
                    return;
                }
            }
            // 请求玩家信息
            Client.BlockedRequest("GetPlayerInfo", id)
                .OnRequestSuccess(
                    (task)=>{
						// The player data is under "#result". A reply without it shows nothing.
						object playerInfo = task.ContainsKey("#result") ? task["#result"] : null;
						if (playerInfo != null)
						{
							UpdatePlayerInfo(playerInfo);
						}
                    });
        }

        public void UpdatePlayerInfo(object obj)
        {
            var info = obj as Dictionary<string,object>;
            if (info != null && info.ContainsKey("id"))
            {
                // The id goes through ToString and int.Parse, so both numeric and numeric-string
                // ids work.
                int id = int.Parse(info["id"].ToString());

                PlayerProfile profile;
                int index = GetIndex(id);
                if (index >= 0)
                {
                    profile = pools[index];
                }
                else
                {
                    profile = new PlayerProfile();
                    pools.Add(profile);
                }

                // Only public properties whose name appears as a key are set. The value is
                // converted to the property's type first, and properties without a matching key
                // keep their earlier values.
                foreach (PropertyInfo item in _propertyInfos)
                {
                    if (info.ContainsKey(item.Name))
                    {
                        item.SetValue(profile, DictHelper.ReadType(info[item.Name], item.PropertyType), null);
                    }
                }
                profile.UpdateTime = TimeManager.Inst.ServerTime;
                ShowPage(profile);
            }
        }

        private void ShowPage(PlayerProfile profile)
        {
            var page = PageMgr.ShowPopTabPage(_fromPage, "Profile_Person"
                                              , PageParam.Hash("PlayerProfile", profile));
            // The page scale is reset to one each time it is shown.
            if (page != null) page.transform.localScale = UnityEngine.Vector3.one;
        }

        protected override void Construct()
        {
            name = "PlayerProfilePool";
            UnityEngine.Object.DontDestroyOnLoad(gameObject);

            // Cached once, so each update reuses the same reflection data.
            _propertyInfos = typeof(PlayerProfile).GetProperties();
        }

        protected override void Release()
        {
        }
    }
}
