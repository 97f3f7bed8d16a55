/*
 * Loads festival plane purchase packs, each tied to a product id, a plane code and a time window.
 * It decides which pack to push now and whether a plane may be pushed. Load builds both the pack
 * list and endDic, which records one end time per plane. GetCurrentPushPack checks the pack list
 * against the trusted client time, while IsAddPushPlaneList checks endDic against server time in
 * the player's timezone.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class FestivalPlaneIapPackItem
    {
        public int productId;
        public string plane;
        public int bp;
        public string extra;
        public float scale;
        public DateTime startTime;
        public DateTime endTime;

        public override string ToString()
        {
            return CfgDataUtils.ToSimpleString(this);
        }
    }

    public class FestivalPlaneIapPackData : TextCfgData
    {
        private List<FestivalPlaneIapPackItem> dataList =
            new List<FestivalPlaneIapPackItem>();

        /// <summary>
        /// Plane code to the end time of the first pack for that plane in file order. Later packs
        /// for the same plane do not replace it, and Load does not clear this map.
        /// </summary>
        private Dictionary<string, DateTime> endDic = new Dictionary<string, DateTime>();

        public override string ConfigFileName
        {
            get { return "festivalPlaneIapPack"; }
        }

        protected override void Load(string txt)
        {
            dataList.Clear();

            var dicList = Json.Deserialize(txt) as List<object>;
            foreach (var dicObj in dicList)
            {
                var itemDic = dicObj as Dictionary<string, object>;
                FestivalPlaneIapPackItem item = new FestivalPlaneIapPackItem();
                item.productId = DataUtil.TryGetInt(itemDic, "productId");
                item.plane = DataUtil.TryGetString(itemDic, "plane");
                item.bp = DataUtil.TryGetInt(itemDic, "bp");
                item.extra = DataUtil.TryGetString(itemDic, "extra");
                item.scale = DataUtil.TryGetFloat(itemDic, "scale");

                // "date" must parse as a date, and "sustain" gives the duration in hours.
                item.startTime = DateTime.Parse(DataUtil.TryGetString(itemDic, "date"));
                item.endTime = item.startTime.AddHours(DataUtil.TryGetFloat(itemDic, "sustain"));

                if (!endDic.ContainsKey(item.plane))
                {
                    endDic[item.plane] = item.endTime;
                }

                dataList.Add(item);
            }
        }

        /// <summary>
        /// Returns the first pack whose window strictly contains dateTime, in file order, or null
        /// when none does.
        /// </summary>
        public FestivalPlaneIapPackItem GetActiveFestivalPlaneIapPackItem(DateTime dateTime)
        {
            FestivalPlaneIapPackItem result = null;
            foreach (var festivalPlaneIapPackItem in dataList)
            {
                if (dateTime > festivalPlaneIapPackItem.startTime &&
                    dateTime < festivalPlaneIapPackItem.endTime)
                {
                    result = festivalPlaneIapPackItem;
                    break;
                }
            }

            return result;
        }

        //检查是否需要推送相应礼包
        public FestivalPlaneIapPackItem GetCurrentPushPack()
        {
            var serverTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;

            return GetActiveFestivalPlaneIapPackItem(serverTime);
        }

        /// <summary>
        /// 检查是否允许该机型推送
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public bool IsAddPushPlaneList(string planeCode)
        {
            // Planes with no pack are always allowed.
            if (!endDic.ContainsKey(planeCode))
            {
                return true;
            }

            var serverDt = TimeUtil.GetDateTimeAtZone(MonoSingleton<TimeManager>.Inst.ServerTime,
                TimeManager.PlayerTimezone);

            var dt = endDic[planeCode];

            // TimeSpan.Days counts whole days only, so a pack that ended 2 days 23 hours ago gives
            // 2 and blocks the plane. From 3 full days after the recorded end the plane is allowed
            // again. A negative span, while the pack is still running, also blocks it.
            return serverDt.Subtract(dt).Days >= 3;
        }

        public FestivalPlaneIapPackItem GetFirstPackContainsKey(int primaryKey)
        {
            // List.Find returns null when no pack has this product id.
            var iapPackItem = dataList.Find(item => item.productId.Equals(primaryKey));
            return iapPackItem;
        }
    }
}
