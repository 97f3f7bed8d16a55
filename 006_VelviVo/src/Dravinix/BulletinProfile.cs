/*
 * Records which bulletins the player has checked and filters the active bulletins for display.
 * LoadProfile replaces the list of checked ids from server data. CheckBulletin adds an id, stores
 * in local prefs the moment the bulletin should stop showing, and notifies the server.
 * GetAllNeedDisplayBulletin reads that stored moment back and drops checked bulletins whose hide
 * delay has passed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Dravinix
{
    public class BulletinProfile : IProfile
    {
        private List<int> _allCheckedBulletin = new List<int>();

        public void LoadProfile(List<object> content)
        {
            _allCheckedBulletin.Clear();
            try
            {
                if (content != null)
                {
                    foreach (var item in content)
                    {
                        // Convert.ToInt32 accepts the boxed numbers from the parsed list. If an
                        // item fails to convert, loading stops silently and the ids added before
                        // it are kept.
                        _allCheckedBulletin.Add(System.Convert.ToInt32(item));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 公告是否已经检查过
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsBulletinChecked(int id)
        {
            return _allCheckedBulletin.Contains(id);
        }

        /// <summary>
        /// 得到所有需要显示公告
        /// </summary>
        /// <returns></returns>
        public List<BulletinCfgItem> GetAllNeedDisplayBulletin()
        {
            DateTime curTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            string channelId = Dravinix.GameFramework.GameConfig.ChannelId;

            List<BulletinCfgItem> actives = CfgDataCollection.GetBulletinCfgData().GetAllActiveBulletin(curTime, channelId);
            var retList = new List<BulletinCfgItem>();
            foreach (var item in actives)
            {
                // A bulletin is kept unless all of these hold: it is checked, its hideAfterCheck
                // is positive, and its stored hide time has passed or was never stored.
                var isHide = false;

                //公告是否符合隐藏条件
                if (IsBulletinChecked(item.id) && item.hideAfterCheck > 0)
                {
                    //隐藏比较
                    string key = "Bulletin_"+item.id.ToString();
                    if (ProfileMgr.LocalUserProfile.Prefs.HasKey(key))
                    {
                        var cd = ProfileMgr.LocalUserProfile.Prefs.GetFloat(key, 0);
                        // The pref holds seconds since UNIX_START, written by CheckBulletin as the
                        // check time plus hideAfterCheck.
                        DateTime checkTime = TimeManager.UNIX_START.AddSeconds(cd);
                        if (curTime > checkTime)
                        {
                            isHide = true;//超过检查时间的公告隐藏
                        }
                    }
                    else
                    {
                        isHide = true;//没有存储检查点的公告默认隐藏
                    }
                }

                if (!isHide)
                {
                    retList.Add(item);
                }
            }
            return retList;
        }

        /// <summary>
        /// 检查公告，需要保存到本地
        /// </summary>
        /// <param name="id"></param>
        public void CheckBulletin(int id)
        {
            if (_allCheckedBulletin.Contains(id))
            {
                return;
            }

            var cfgItem = CfgDataCollection.GetBulletinCfgData().GetBulletinCfgItem(id);
            if (cfgItem == null)
            {
                return;
            }

            // For example, a bulletin checked at time T with hideAfterCheck 3600 stores T+3600. It
            // then keeps showing for one more hour before GetAllNeedDisplayBulletin hides it.
            var cd = (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime - TimeManager.UNIX_START).TotalSeconds + cfgItem.hideAfterCheck;
            string key = "Bulletin_" + cfgItem.id.ToString();
            ProfileMgr.LocalUserProfile.Prefs.SetFloat(key, (float)cd);

            // Adding the id here makes a repeated call stop at the duplicate check. The server
            // request's result is not waited on.
            _allCheckedBulletin.Add(id);

            Client.BlockedRequest("OALogic:CheckBulletin", id);
        }
    }
}
