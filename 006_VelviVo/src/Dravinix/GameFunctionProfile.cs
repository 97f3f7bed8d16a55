/*
 * Reads a server JSON string of feature switches, mostly channel lists stored as strings, and
 * answers whether each feature is on for GameConfig.ChannelId. The channel rules differ.
 * channelBeOpen and LanviRoBeOpen use substring matching with "~channel" exclusions and a "*"
 * wildcard. The voucher, account binding and IAP-closed checks split on commas and need an exact
 * match. The review-mode checks also require the server's Version to equal GameConfig.Version, and
 * the review gift helpers filter the server's offer-set ids against IAP product config.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class GameFunctionProfile : IProfile
    {
        public string TK2Url;

        private List<int> ReviewOfferSetsByServer = new List<int>();

        // 逗号隔列
        private string WorkOrderByServer;
        private string PilotAllianceByServer;
        private string VGRecommendTK2ByServer;
        private string VGRecommendRTSByServer;
        private string FreeDiamondByServer;

        private string ReviewVersionByServer;
        private string ReviewChannelsByServer;
        private string VoucherChannelsByServer;
        private string AccountBindingChannelsByServer;
        private string IapClosedChannelsByServer;
        private string LanviRoChannelsByServer;

        public void LoadProfile(string value)
        {
            var dic = Json.Deserialize(value) as Dictionary<string, object>;
            // When parsing fails, only these five switch strings are cleared. Review, voucher,
            // binding, IAP and LanviRo settings and TK2Url keep their previous values.
            if (dic == null)
            {
                VGRecommendTK2ByServer = "";
                VGRecommendRTSByServer = "";
                WorkOrderByServer = "";
                FreeDiamondByServer = "";
                PilotAllianceByServer = "";
                return;
            }

            // An absent key leaves the old value, and a non-string value becomes null through
            // "as".
            if (dic.ContainsKey("DravinixGameRecommend"))
            {
                VGRecommendTK2ByServer = dic["DravinixGameRecommend"] as string;
            }            
            
            if (dic.ContainsKey("DravinixGameRecommendRTS"))
            {
                VGRecommendRTSByServer = dic["DravinixGameRecommendRTS"] as string;
            }

            if (dic.ContainsKey("WorkOrder"))
            {
                WorkOrderByServer = dic["WorkOrder"] as string;
            }

            if (dic.ContainsKey("TK2Url"))
            {
                TK2Url = dic["TK2Url"] as string;
            }

            if (dic.ContainsKey("PilotAlliance"))
            {
                PilotAllianceByServer = dic["PilotAlliance"] as string;
            }

            if (dic.ContainsKey("FreeDiamond"))
            {
                FreeDiamondByServer = dic["FreeDiamond"] as string;
            }
            if(dic.ContainsKey("Version")) 
            {
                // 游戏版本
                ReviewVersionByServer = dic["Version"] as string; 
            }
            if(dic.ContainsKey("ReviewChannels"))
            {
                // 本地评价渠道
                ReviewChannelsByServer = dic["ReviewChannels"] as string; 
            }
            if(dic.ContainsKey("ReviewIAP"))
            {
                // 展示套餐
                ReviewOfferSetsByServer.Clear();
                // The list is cleared only when ReviewIAP is present. Non-numeric entries are
                // skipped and duplicates dropped: for example, "101,abc,101,102" becomes [101,
                // 102].
                string ReviewGiftKeyString = dic["ReviewIAP"] as string; 
                if(ReviewGiftKeyString != null)
                {
                    string[] keys = ReviewGiftKeyString.Split(',');
                    foreach(var str in keys)
                    {
                        if(int.TryParse(str, out var k))
                        {
                            if(!ReviewOfferSetsByServer.Contains(k))
                                ReviewOfferSetsByServer.Add(k);
                        }
                    }
                }
            }

            if (dic.ContainsKey("VoucherChannels"))
            {
                VoucherChannelsByServer = dic["VoucherChannels"] as string;
            }

            if (dic.ContainsKey("AccountBinding"))
            {
                AccountBindingChannelsByServer = dic["AccountBinding"] as string;
            }

            if (dic.TryGetValue("IAPClosedChannels", out var IAPClosedChannels))
            {
                // A direct cast, unlike the "as" used elsewhere, so a non-string value throws
                // InvalidCastException.
                IapClosedChannelsByServer = (string)IAPClosedChannels;
            }

            if (dic.TryGetValue("LanviRoChannels", out var lanviRoChannels))
            {
                LanviRoChannelsByServer = lanviRoChannels as string;
            }
        }

        [FunctionSwitch("特惠船坞?")]
        public bool VGRecommendTK2ChannelBeOpen()
        {
            return channelBeOpen(VGRecommendTK2ByServer);
        }
        [FunctionSwitch("合作联盟推荐-RTS界面是否开放")]
        public bool VGRecommendRTSChannelBeOpen()
        {
            return channelBeOpen(VGRecommendRTSByServer);
        } 

        [FunctionSwitch("社交-工单交流")]
        public bool WorkOrderChannelBeOpen()
        {
            return channelBeOpen(WorkOrderByServer);
        }
        
        [FunctionSwitch("社交-找伙伴入口是否开放")]
        public bool PilotAllianceByServerChannelBeOpen()
        {
            return channelBeOpen(PilotAllianceByServer);
        }
        
        [FunctionSwitch("免费钻石?")]
        public bool FreeDiamondByServerChannelBeOpen()
        {
            return channelBeOpen(FreeDiamondByServer);
        }

        /// <summary>
        /// Rules apply in order: an excluded "~channel" entry wins, then any "*", then a substring
        /// match. For example, with channel "abc", "*,~abc" gives false and "xyz,abc" gives true.
        /// Because matching is by substring, a listed name that contains the channel id also
        /// matches.
        /// </summary>
        private bool channelBeOpen(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            str = str.ToLower();
            var channel = GameConfig.ChannelId.ToLower();
            if (str.Contains("~" + channel))
            {
                return false;
            }

            // A "*" anywhere in the string enables every channel not excluded above.
            if (str == "*" || str.Contains("*"))
                return true;
            
            return str.Contains(channel);
        }
        
        #region 审核过包展示礼品包
        /// <summary>
        /// 检查审核过包是否展示该套餐
        /// </summary>
        /// <param name="primaryKey">套餐ID</param>
        public bool ShowOfferSetInReview(int primaryKey)
        {
            // Uses the same conditions as IsInReview, plus membership of the given offer set.
            if(string.IsNullOrEmpty(ReviewVersionByServer)||string.IsNullOrEmpty(ReviewChannelsByServer)||ReviewOfferSetsByServer.Count==0)
            {
                return false;
            }
            if( ReviewVersionByServer != GameConfig.Version)
            {
                return false;
            }
            if(ReviewChannelsByServer != "*"&&!ReviewChannelsByServer.ToLower().Contains(GameConfig.ChannelId.ToLower()))
            {
                return false;
            }
            if(!ReviewOfferSetsByServer.Contains(primaryKey))
            {
                return false;
            }
            return true;
        }

        public List<int> GetReviewGiftsByType(IAPType type)
        {
            // Returns null outside review mode, not an empty list.
            if(!IsInReview()) { return null; }
            return GetIAPKeysByType(type);      
        }

        public List<int> GetReviewEquipGifts()
        {
            var result = GetReviewGiftsByType(IAPType.Equip_Gift);
            if (result == null) return null;
            // The list comes fresh from GetIAPKeysByType, so removing the newbie equip key does
            // not change the server list.
            result.Remove(ProfileMgr.IAPRecordProfile.newbieEquipPrimaryKey);
            return result;
        }

        /// <summary>
        /// 获取应用内购买中需要屏蔽的礼包 (仅审核过包模式下生效)
        /// </summary>
        /// <returns></returns>
        public List<int> GetReviewsNotInStore()
        {           
            if(!IsInReview()) { return new List<int>(); }
            // Returns the internal list itself, not a copy.
            return ReviewOfferSetsByServer;
        }

        private bool IsInReview()
        {
            if (string.IsNullOrEmpty(ReviewVersionByServer) || string.IsNullOrEmpty(ReviewChannelsByServer) || ReviewOfferSetsByServer.Count == 0)
            {
                return false;
            }

            if (ReviewVersionByServer != GameConfig.Version)
            {
                return false;
            }
            if (ReviewChannelsByServer != "*" && !ReviewChannelsByServer.ToLower().Contains(GameConfig.ChannelId.ToLower()))
            {
                return false;
            }
            return true;
        }

        private List<int> GetIAPKeysByType(IAPType type)
        {
            var keys_N = new List<int>();
            var keys = CfgDataCollection.GetIAPProductCfgData()
                                            .GetIAPProductList(type)
                                            .Select(a => a.PrimaryKey)
                                            .ToList();
            // The result keeps the server list's order, limited to keys that exist for this IAP
            // type in config.
            foreach(var k in ReviewOfferSetsByServer)
            {
                if(keys.Contains(k))
                {
                    keys_N.Add(k);
                }
            }

            return keys_N;
        }
        #endregion
        
        public bool IsVoucherOpen()
        {
            if (VoucherChannelsByServer.IsNullOrWhiteSpace())
            {
                return false;
            }

            if (VoucherChannelsByServer.Equals("*"))
            {
                return true;
            }

            // Matching is exact after splitting on commas, with no trimming, so in "a, b" the
            // entry " b" does not match channel "b".
            return VoucherChannelsByServer.ToLower().Split(',').Contains(GameConfig.ChannelId.ToLower());
        }

        /// <summary>
        /// 帐号绑定
        /// </summary>
        /// <returns></returns>
        public bool IsAccountBindingOpen()
        {
            if (AccountBindingChannelsByServer.IsNullOrWhiteSpace())
            {
                return false;
            }
            
            // Unlike IsVoucherOpen, there is no "*" wildcard here; the channel must be listed.
            return AccountBindingChannelsByServer.ToLower().Split(',').Contains(GameConfig.ChannelId.ToLower());
        }

        /// <summary>
        /// IAP是否关闭
        /// </summary>
        public bool IsIapClosed()
        {
            if (IapClosedChannelsByServer.IsNullOrWhiteSpace())
            {
                return false;
            }

            // A listed channel means IAP is closed for it.
            return IapClosedChannelsByServer.ToLower().Split(',').Contains(GameConfig.ChannelId.ToLower());
        }

        /// <summary>
        /// 账号ID
        /// </summary>
        /// <returns></returns>
        public bool LanviRoBeOpen()
        {
            if (LanviRoChannelsByServer.IsNullOrWhiteSpace())
            {
                return false;
            }

            var str = LanviRoChannelsByServer.ToLower();
            var channel = GameConfig.ChannelId.ToLower();
            // Follows the same rules as channelBeOpen: the exclusion is checked first, then any
            // "*", then a substring match.
            if (str.Contains($"~{channel}"))
            {
                return false;
            }

            if (str == "*" || str.Contains("*"))
            {
                return true;
            }
            
            return str.Contains(channel);
        }
    }
}
