/*
 * Holds the data of a shared plane, parsed by Load from a dictionary with short keys: plane code
 * with its real and egg variants, score, progress, level, characters, equipment per type and medal
 * values. Characters and equipment arrive as JSON strings nested inside the dictionary and are
 * deserialized with MiniJSON. PopPage_ShareFighter takes one of these from its page parameters and
 * displays it.
 */
using Dravinix;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using MiniJSON = Dravinix.MiniJSON;

namespace VelviVo
{
    public class PlaneShareArgs
    {
        public string PlaneCode;
        public string RealPlaneCode;
        public string EggPlaneCode;
        public int PlaneScore;
        public float Progress;
        public int PlaneLevel;
        public List<CharacterInfo> PlaneChar = new List<CharacterInfo>();
        public Dictionary<EquipmentType, string> Equipment = new Dictionary<EquipmentType, string>();
        public List<int> MedalList = new List<int>();

        public void Load(IDictionary<string, object> dict)
        {
            PlaneCode = dict.TryGetString("_pc", "");
            // GetRealPlaneCode returns the real code and writes the egg code through the out
            // parameter.
            RealPlaneCode = PlaneCodeMgr.GetRealPlaneCode(PlaneCode, out EggPlaneCode);
            PlaneScore = dict.TryGetInt("_ps");
            Progress = dict.TryGetFloat("_pg");
            PlaneLevel = dict.TryGetInt("_pl");
            // "_lpc" carries a JSON array as a string. Entries that are not JSON objects are
            // skipped.
            var charObjList = MiniJSON.Json.Deserialize<List<object>>(dict.TryGetString("_lpc", ""));
            foreach (var obj in charObjList)
            {
                var charDict = obj as Dictionary<string, object>;
                if (charDict != null)
                {
                    CharacterInfo charInfo = new CharacterInfo();
                    charInfo.CharFullTypeId = charDict.TryGetString("_id", "");
                    charInfo.CharLevel = charDict.TryGetInt("_cl");
                    charInfo.SlotState = (CharacterSlotState)charDict.TryGetInt("_ss");
                    // Locked becomes true whenever the key "lk" exists, whatever its value.
                    charInfo.Locked = charDict.ContainsKey("lk");
                    PlaneChar.Add(charInfo);
                }
            }

            var equipmentDict = MiniJSON.Json.Deserialize<Dictionary<string, object>>(dict.TryGetString("_deq", ""));
            foreach (var eq in equipmentDict)
            {
                // Each key must be the name of an EquipmentType member, or Enum.Parse throws. A
                // duplicate type makes Add throw. A null value is stored as null.
                Equipment.Add((EquipmentType)Enum.Parse(typeof(EquipmentType), eq.Key), eq.Value?.ToString());
            }

            ((List<object>)dict.TryGetList("_ml"))?.ForEach(x => { MedalList.Add(Convert.ToInt32(x)); });
        }
    }

    /// <summary>
    /// List item holding a single bindable icon name.
    /// </summary>
    public class MedalIcon : UIBinding.ItemContext
    {

        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();

        public string Icon
        {
            get { return this._privateIconProperty.GetValue(); }
            set { this._privateIconProperty.SetValue(value, false); }
        }
    }
}
