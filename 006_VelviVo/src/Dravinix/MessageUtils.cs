/*
 * Builds outgoing message payloads as string-keyed dictionaries from the current user's profile
 * singletons. Each of the three builders starts from the same fields: text, alias, avatar, the VIP
 * flag and the season privilege flag. Team fields are added only when the user is in a team. A
 * numeric _type sets the message kind: 3 for emoji, 1 for battle detail and 2 for plane share, and
 * a plain chat message has no _type. The plane share builder also gathers one plane's score,
 * progress, level, characters, medal tasks and equipment into a nested dictionary, and stores that
 * as a JSON string under planeInfo.
 */
using System;
using Dravinix.Photon;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class MessageUtils
    {
        //聊天消息
        public static Dictionary<string, object> GetChatMsg(string text, bool containFilterWord, bool isEmoji=false)
        {
            // The _ill flag is written only by this chat builder; the other two builders leave it
            // out.
            var dic = new Dictionary<string, object>()
            {
                { "_c", text },
                { "_ill", containFilterWord },
                {"_sn", Singleton<UserProfile>.Inst.UserAlias },
                {"_sa", Singleton<UserProfile>.Inst.UserAvatar },
                {"_vip", ProfileMgr.VipProfile.IsVip() },
                {"_smt", ProfileMgr.SeasonManualProfile.HasPrivilege() }
            };

            // Team keys are present only for team members, so a reader must treat _tn, _ta, _tid
            // and _tt as optional; _tt holds the title enum cast to int.
            if (Singleton<UserProfile>.Inst.InTeam)
            {
                dic["_tn"] = ProfileMgr.TeamProfile.TeamName;
                dic["_ta"] = ProfileMgr.TeamProfile.TeamAvatar;
                dic["_tid"] = Singleton<UserProfile>.Inst.TeamId;
                dic["_tt"] = (int)ProfileMgr.TeamProfile.Myself.TeamTitle;
            }

            // Without isEmoji no _type key is written at all, whereas the other builders always
            // write one.
            if (isEmoji)
                dic["_type"] = 3;
            
            return dic;
        }

        //战斗详情消息
        public static Dictionary<string, object> GetBattleDetailMsg(string text)
        {
            var dic = new Dictionary<string, object>()
            {
                { "_c", text },
                {"_sn", Singleton<UserProfile>.Inst.UserAlias },
                {"_sa", Singleton<UserProfile>.Inst.UserAvatar },
                {"_vip", ProfileMgr.VipProfile.IsVip() },
                {"_smt", ProfileMgr.SeasonManualProfile.HasPrivilege() },
                { "_type", 1 }
            };

            if (Singleton<UserProfile>.Inst.InTeam)
            {
                dic["_tn"] = ProfileMgr.TeamProfile.TeamName;
                dic["_ta"] = ProfileMgr.TeamProfile.TeamAvatar;
                dic["_tid"] = Singleton<UserProfile>.Inst.TeamId;
                dic["_tt"] = (int)ProfileMgr.TeamProfile.Myself.TeamTitle;
            }
            return dic;
        }

        //飞机分享消息
        public static Dictionary<string, object> GetPlaneShareMsg()
        {
            // showPlaneCode drives the text, tech progress, level, characters, medal tasks and
            // equipment. eggPlaneCode only replaces the code and score below, and only when it is
            // non-empty.
            var showPlaneCode = MonoSingleton<Han>.InstAC.CurrentPlaneCode;
            var eggPlaneCode = MonoSingleton<Han>.Inst.CurrentEggPlaneCode;
            var dic = new Dictionary<string, object>()
            {
                { "_c", $"Share{showPlaneCode}" },
                {"_sn", Singleton<UserProfile>.Inst.UserAlias },
                {"_sa", Singleton<UserProfile>.Inst.UserAvatar },
                {"_vip", ProfileMgr.VipProfile.IsVip() },
                {"_smt", ProfileMgr.SeasonManualProfile.HasPrivilege() },
                { "_type", 2 }
            };
            
            if (Singleton<UserProfile>.Inst.InTeam)
            {
                dic["_tn"] = ProfileMgr.TeamProfile.TeamName;
                dic["_ta"] = ProfileMgr.TeamProfile.TeamAvatar;
                dic["_tid"] = Singleton<UserProfile>.Inst.TeamId;
                dic["_tt"] = (int)ProfileMgr.TeamProfile.Myself.TeamTitle;
            }
            
            Dictionary<string, object> planeInfoDic = new Dictionary<string, object>(7);
            // Example: with an empty egg code, _pc and _ps both come from the shown plane. With a
            // non-empty egg code, _pc holds the egg code and _ps holds its score, while _pg and
            // _pl still use the shown plane.
            var planeCode = string.IsNullOrEmpty(eggPlaneCode) ? showPlaneCode : eggPlaneCode;
            planeInfoDic.Add("_pc", planeCode);
            planeInfoDic.Add("_ps",ProfileMgr.PlaneProfile.GetPlaneScore(planeCode));
            planeInfoDic.Add("_pg",ProfileMgr.TechProfile.CaclTechProgress(showPlaneCode));
            planeInfoDic.Add("_pl",ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(showPlaneCode));

            // A null character list gives an empty list that is still serialized, so _lpc is
            // always present. Null entries are skipped. _lk is added only for locked characters,
            // so a missing _lk means unlocked.
            var characterInfoList = ProfileMgr.PlaneCharacterProfile.GetPlaneChar(showPlaneCode);
            var plcList = new List<object>(4);
            if (characterInfoList != null)
            {
                foreach (var characterInfo in characterInfoList)
                {
                    if (characterInfo != null)
                    {
                        var d = new Dictionary<string, object>();
                        d.Add("_id", characterInfo.CharFullTypeId);
                        d.Add("_cl", characterInfo.CharLevel);
                        d.Add("_ss", (int)characterInfo.SlotState);
                        if (characterInfo.Locked)
                        {
                            d.Add("_lk", 1);
                        }
                        plcList.Add(d);
                    }
                }
            }
            // The character list and the equipment map are serialized to JSON strings before being
            // nested, so they reach planeInfo as string values. _ml is the exception and stays a
            // list of ints.
            planeInfoDic.Add("_lpc", plcList.Serialize());
            
            // Medal task values are read for slots 0, 1 and 2 in that order, giving a fixed
            // three-element list.
            List<int> medalTaskRcvList = new List<int>();
            var taskRcv1 = ProfileMgr.AcePlaneProfile.GetTaskRcv(showPlaneCode, 0);
            var taskRcv2 = ProfileMgr.AcePlaneProfile.GetTaskRcv(showPlaneCode, 1);
            var taskRcv3 = ProfileMgr.AcePlaneProfile.GetTaskRcv(showPlaneCode, 2);
            medalTaskRcvList.Add(taskRcv1);
            medalTaskRcvList.Add(taskRcv2);
            medalTaskRcvList.Add(taskRcv3);
            planeInfoDic.Add("_ml",medalTaskRcvList);
            
            Dictionary<string, object> equipmentDic = new Dictionary<string, object>(4);
            // Every EquipmentType value except DecorationEquip becomes a key, named by its enum
            // name and mapped to the active item code for the shown plane. Adding an enum value
            // therefore adds a key here.
            var equipmentTypeList = Enum.GetValues(typeof(EquipmentType));
            foreach (EquipmentType equipTypeEnum in equipmentTypeList)
            {
                if (equipTypeEnum == EquipmentType.DecorationEquip) continue;
                var itemCode = ProfileMgr.EquipProfile.GetActiveEquipment(showPlaneCode, equipTypeEnum);
                equipmentDic.Add(equipTypeEnum.ToString(), itemCode);
            }
            planeInfoDic.Add("_deq", equipmentDic.Serialize());
            // planeInfo is a JSON string rather than a nested dictionary, so a reader has to parse
            // it a second time after reading the message.
            dic["planeInfo"] = Json.Serialize(planeInfoDic);
            return dic;
        }
    }
}
