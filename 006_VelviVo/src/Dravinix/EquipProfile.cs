/*
 * Keeps the player's equipment state: a list of spare equipment indexes and, per plane code, the
 * list of active equipment indexes, both filled from JSON records. Both loaders drop any index
 * that EquipmentRecordIndexDetail.DissectToDetail marks invalid, so the queries can dissect stored
 * indexes again without further checks. The queries filter these lists by equipment type, by code
 * prefix or by a running strengthen timer in the timing profile. The request methods only send
 * blocked RPCs and do not change the local lists. A helper picks which equipment type the
 * laboratory should suggest from the player's resources.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class EquipProfile: IProfile
    {
        /// <summary>
        /// Spare-slot equipment indexes for every type together; GetSpareEquipList filters them by
        /// type.
        /// </summary>
        private List<string> _spareEquipList           = new List<string>();
        /// <summary>
        /// Plane code to that plane's active equipment indexes; lists are created on demand by
        /// GetAllActiveEquipments.
        /// </summary>
        private Dictionary<string, List<string>> _activeEquipments = new Dictionary<string, List<string>>();

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes the profile's state.
        /// </summary>
        public List<string> SpareEquipList
        {
            get { return _spareEquipList; }
        }

        /// <summary>
        /// 从服务器加载已激活装备数据
        /// </summary>
        /// <param name="txtRecord"></param>
        public void LoadActiveEquipmentsRecord(string txtRecord)
        {
            // Clearing first means empty text, text that is not a JSON object, or an early
            // exception all leave no active equipment.
            _activeEquipments.Clear();
            try
            {
                if (!string.IsNullOrEmpty(txtRecord))
                {
                    Dictionary<string, object> dict = Json.Deserialize(txtRecord) as Dictionary<string, object>;
                    if (dict != null)
                    {
                        foreach (var itemPair in dict)
                        {
                            string _planeCode          = itemPair.Key;
                            List<string> _equipdIdxArr = new List<string>();
                            // Each plane's value must be a JSON array; anything else is logged and
                            // that plane is skipped.
                            List<object> equipArr      = itemPair.Value as List<object>;
                            if (equipArr == null)
                            {
                                Debug.LogError("已激活装备,数据错误:" + itemPair.Value);
                                continue;
                            }

                            foreach (object equip in equipArr)
                            {
                                string idx        = equip.ToString();
                                var equipmentData = EquipmentRecordIndexDetail.DissectToDetail(idx);
                                if (equipmentData.isValid)
                                {
                                    _equipdIdxArr.Add(idx);
                                }
                            }

                            // A plane whose entries were all invalid still gets an empty list.
                            _activeEquipments[_planeCode] = _equipdIdxArr;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Planes stored before the exception are kept; the rest of the record is lost.
                Debug.LogError("装备存档数据错误." + e);
            }
        }

        public void LoadSpareSlotRecord(string txtRecord)
        {
            // Cleared before parsing, so bad or empty input leaves no spare equipment rather than
            // the old list.
            _spareEquipList.Clear();

            try
            {
                if (string.IsNullOrEmpty(txtRecord))
                {
                    return;
                }

                // The spare record is a JSON array of indexes, unlike the active record, which is
                // an object keyed by plane code.
                List<object> array = Json.Deserialize(txtRecord) as List<object>;
                if (array == null)
                {
                    return;
                }

                foreach (var item in array)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    string idx = item.ToString();
                    //清除无效数据
                    var equipmentData = EquipmentRecordIndexDetail.DissectToDetail(idx);
                    if (equipmentData.isValid)
                    {
                        _spareEquipList.Add(idx);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("LoadSpareSlotRecord : " + txtRecord);
                Debug.LogException(e);
            }
        }

        public int GetSpareEquipmentNum()
        {
            return _spareEquipList.Count;
        }

        /// <summary>
        /// 获得备用位的装备
        /// 数据库装备备用位全部存储，需自行筛选
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public List<string> GetSpareEquipList(EquipmentType eType)
        {
            // Builds a new list on each call, so changes to the result do not reach
            // _spareEquipList.
            var eIdxList  = new List<string>();
            string tEcode = EquipmentUtils.GetEquipmentCode(eType);
            foreach (var item in _spareEquipList)
            {
                // Selection is by string prefix: an index belongs to the type when it starts with
                // that type's equipment code.
                if (item.StartsWith(tEcode))
                {
                    eIdxList.Add(item);
                }
            }

            return eIdxList;
        }

        /// <summary>
        /// 获得指定机型激活的所有装备
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public List<string> GetAllActiveEquipments(string planeCode)
        {
            // A missing plane gets an empty list that is stored and returned, so later Add or
            // Remove calls on the result change the profile.
            List<string> list;
            if (!_activeEquipments.TryGetValue(planeCode, out list))
            {
                list                         = new List<string>();
                _activeEquipments[planeCode] = list;
            }

            return list;
        }

        /// <summary>
        /// 获得指定机型所有强化中的装备
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public List<string> GetAllStrengthenEquipments(string planeCode)
        {
            // Uses the stored per-plane list and keeps only entries whose strengthen timer is
            // still running.
            List<string> equipIdxList     = GetAllActiveEquipments(planeCode);
            List<string> equipInStrengthenList = new List<string>();

            foreach (var equipIdx in equipIdxList)
            {
                if (IsEquipInStrengthen(planeCode, equipIdx))
                {
                    equipInStrengthenList.Add(equipIdx);
                }
            }

            return equipInStrengthenList;
        }

        /// <summary>
        /// 获得指定机体上，已激活的装备
        /// </summary>
        /// <param name="planCode"></param>
        /// <param name="equipmentType"></param>
        /// <returns></returns>
        public string GetActiveEquipment(string planCode, EquipmentType equipmentType)
        {
            // Returns the first active index of that type in stored order, or null when the plane
            // has none.
            var equipIdxList = GetAllActiveEquipments(planCode, equipmentType);
            //如果装备已经反足的话，取index 0
            if (equipIdxList.Count <= 0)
            {
                return null;
            }
            else
            {
                return equipIdxList[0];
            }
        }

        public List<string> GetAllActiveEquipments(string planCode, EquipmentType equipmentType)
        {
            // A new list, so the caller can modify it without touching the stored active list.
            List<string> equipmentList = new List<string>();

            List<string> activeList = GetAllActiveEquipments(planCode);

            foreach (var activeEquip in activeList)
            {
                // The type is found by dissecting each index and mapping its code, unlike
                // GetSpareEquipList, which compares prefixes.
                var detail = EquipmentRecordIndexDetail.DissectToDetail(activeEquip);

                EquipmentType eType = EquipmentUtils.GetEquipmentType(detail.code);
                if (equipmentType == eType)
                {
                    equipmentList.Add(activeEquip);
                }
            }

            return equipmentList;
        }

        private void RemoveActiveEquipment(string planeCode, EquipmentType equipmentType)
        {
            //移除指定类型的装备
            List<string> listEquip   = GetAllActiveEquipments(planeCode, equipmentType);
            // listEquip is a separate filtered copy, so removing from the stored list while
            // looping over listEquip does not change the collection being enumerated.
            List<string> activeEquip = GetAllActiveEquipments(planeCode);
            foreach (string equipdIdx in listEquip)
            {
                activeEquip.Remove(equipdIdx);
            }
        }

        private bool RemoveRemoveActiveEquipment(string planeCode, string equipIdx)
        {
            // Removes the first matching index from the stored list; returns false when the plane
            // has no such index.
            return GetAllActiveEquipments(planeCode).Remove(equipIdx);
        }

        /// <summary>
        /// With needNum 0 or less the store is full at capacity: EquipRep 50 and 50 spares gives
        /// true. Otherwise it is full only when the new items overflow it: 48 spares plus 2 is 50,
        /// not over 50, so false; plus 3 is true.
        /// </summary>
        public bool IsStorageFull(int needNum = 0)
        {
            if (needNum <= 0)
            {
                return GetSpareEquipmentNum() >= ProfileMgr.GameEtcProfile.EquipRep;
            }
            else
            {
                return (GetSpareEquipmentNum() + needNum) > ProfileMgr.GameEtcProfile.EquipRep;
            }
        }

        /// <summary>
        /// 回收装备
        /// </summary>
        /// <param name="equipmentIdx"></param>
        public UniTask<JsonRPCResult> ReclaimEquipment(string equipmentIdx)
        {
            // Sends the request only; the spare list is left unchanged here.
            return Client.BlockedRequest("PlaneLogic:ReclaimEquipment", equipmentIdx);
        }

        public UniTask<JsonRPCResult> BatchReclaimEquipment(string Ids)
        {
            return Client.BlockedRequest("PlaneLogic:BatchReclaimEquipment", Ids);
        }

        public UniTask<JsonRPCResult> CreateEquipment(EquipmentType eType, int level)
        {
            //存储装备代号
            string eCode = EquipmentUtils.GetEquipmentCode(eType);
            // The tutorial variant is chosen only while the CreateEquipment stage is unfinished
            // and waiting for completion; in every other case the normal request is sent.
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.CreateEquipment))
            {
                if (ProfileMgr.TutorialProfile.IsWaitComplete(TutorialStage.CreateEquipment))
                {
                    // The BlockLaboratoryRequest flag is set before the request is sent, not when
                    // the reply arrives.
                    KVRepLite.SetKeyValue("BlockLaboratoryRequest", true, 3f);// 不等返回就锁键盘。。
                    return Client.BlockedRequest("PlaneLogic:CreateEquipmentInTutorial", eCode, level);
                }
            }

            return Client.BlockedRequest("PlaneLogic:CreateEquipment", eCode, level);
        }

        public UniTask<JsonRPCResult> BatchCreateEquipment(EquipmentType eType, int level, int chunk)
        {
            //存储装备代号
            string eCode = EquipmentUtils.GetEquipmentCode(eType);
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.CreateEquipment))
            {
                if (ProfileMgr.TutorialProfile.IsWaitComplete(TutorialStage.CreateEquipment))
                {
                    KVRepLite.SetKeyValue("BlockLaboratoryRequest", true, 3f);// 不等返回就锁键盘。。
                    // In the tutorial path the chunk argument is ignored and 1 is always sent.
                    return Client.BlockedRequest("PlaneLogic:BatchCreateEquipmentInTutorial", eCode, level, 1);
                }
            }

            return Client.BlockedRequest("PlaneLogic:BatchCreateEquipment", eCode, level, chunk);
        }

        public UniTask<JsonRPCResult> InstallEquipment(string planeCode, string equipIdx)
        {
            return Client.BlockedRequest("PlaneLogic:InstallEquipment", planeCode, equipIdx);
        }

        public UniTask<JsonRPCResult> StrengthenEquipment(string planeCode, string equipIdx)
        {
            // The current server time is sent along as the third argument of the strengthen
            // request.
            return Client.BlockedRequest("PlaneLogic:StrengthenEquipment", planeCode, equipIdx, MonoSingleton<TimeManager>.Inst.ServerTime);
        }
        
        public UniTask<JsonRPCResult> UninstallEquipment(string planeCode, string equipIdx)
        {
            return Client.BlockedRequest("PlaneLogic:UninstallEquipment", planeCode, equipIdx);
        }

        /// <summary>
        /// 是否在强化中
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="equipIdx"></param>
        /// <returns></returns>
        public bool IsEquipInStrengthen(string planeCode, string equipIdx, out double timeRemain)
        {
            // The strengthen state lives only in the timing profile under a key made from plane
            // code and index. timeRemain comes from that timer.
            string key = GetStrengthenTimingKey(planeCode, equipIdx);
            return ProfileMgr.TimingProfile.IsTiming(key, out timeRemain);
        }

        /// <summary>
        /// 获得强化任务key
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="equipIdx"></param>
        /// <returns></returns>
        private string GetStrengthenTimingKey(string planeCode, string equipIdx)
        {
            // For plane "P1" and index "E9" the key is "Equip_P1_E9".
            return "Equip_" + planeCode + "_" + equipIdx;
        }
        
        public bool IsEquipInStrengthen(string planeCode, string equipIdx)
        {
            double timeRemain = 0f;
            return IsEquipInStrengthen(planeCode, equipIdx, out timeRemain);
        }
        
        /// <summary>
        /// Static and separate from the stored state. It returns the raw indexes for one plane,
        /// without the validity filter the loaders apply. Every failure path returns an empty list,
        /// never null.
        /// </summary>
        public static List<string> ParseEquipList(string jsonRecord, string planeCode)
        {
            List<string> _equipdList = new List<string>();
            try
            {
                if (string.IsNullOrEmpty(jsonRecord))
                {
                    return _equipdList;
                }

                Dictionary<string, object> dict = Json.Deserialize(jsonRecord) as Dictionary<string, object>;
                if (dict == null)
                {
                    return _equipdList;
                }

                if (string.IsNullOrEmpty(planeCode))
                {
                    return _equipdList;
                }

                if (!dict.ContainsKey(planeCode))
                {
                    return _equipdList;
                }

                List<object> equipList = dict[planeCode] as List<object>;
                if (equipList == null)
                {
                    return _equipdList;
                }

                foreach (object equip in equipList)
                {
                    _equipdList.Add(equip.ToString());
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            return _equipdList;
        }

        /// <summary>
        /// The order of this array sets the priority in EnoughResToCreateEquipment and the order of
        /// checks in HasUnusedEquipmentForPlane.
        /// </summary>
        private static readonly EquipmentType[] EquipTypeArr = {
            EquipmentType.Cockpit,
            EquipmentType.MachineControl,
            EquipmentType.PowerEngine,
            EquipmentType.AuxiliaryEngine
        };

        /// <summary>
        /// 实验室中，根据资源是否充足，推荐跳转到某个装备
        /// </summary>
        /// <returns></returns>
        public EquipmentType EnoughResToCreateEquipment()
        {
            // Engine3 is returned when none of the four types is affordable at any level.
            EquipmentType eType = EquipmentType.Engine3;
            for (int i = 0; i < EquipTypeArr.Length; i++)
            {
                var eqip = EquipTypeArr[i];
                if (IsEnoughResToCreateEquipment(eqip))
                {
                    eType = eqip;
                    break;
                }
            }

            return eType;
        }

        private bool IsEnoughResToCreateEquipment(EquipmentType eType)
        {
            bool isEnough = false;
            // Levels 1 to 3 are tried in turn; one affordable level is enough to count the type.
            for (int i = 1; i <= 3; i++)
            {
                bool tEnough = ResHelper.IsResEnough(CfgDataCollection.GetEquipmentSynthesizeCfgData().GetPrice(eType, i), false);
                if (tEnough)
                {
                    isEnough = true;
                    break;
                }
            }

            return isEnough;
        }

        /// <summary>
        /// Counts, among the four types, those the plane has no active equipment for but where at
        /// least one spare of that type matches the plane's nature, so the result is 0 to 4.
        /// Returns 0 for a plane that is not usable. It reads through ProfileMgr.EquipProfile
        /// rather than this instance.
        /// </summary>
        public int HasUnusedEquipmentForPlane(string planeCode)
        {
            int total = 0;

            if (!ProfileMgr.PlaneProfile.IsPlaneUsable(planeCode, true))
            {
                return total;
            }

            var nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeCode);
            for (int i = 0; i < EquipTypeArr.Length; i++)
            {
                var eType = EquipTypeArr[i];
                if (string.IsNullOrEmpty(ProfileMgr.EquipProfile.GetActiveEquipment(planeCode, eType)))
                {
                    var list = ProfileMgr.EquipProfile.GetSpareEquipList(eType);
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (EquipmentUtils.IsNatureMatch(EquipmentRecordIndexDetail.DissectToDetail(list[j]).nature, nature))
                        {
                            total++;
                            // One matching spare is enough for a type, so each type adds at most
                            // 1.
                            break;
                        }
                    }
                }
            }

            return total;
        }
    }
}
