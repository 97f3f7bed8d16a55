/*
 * Reads eight integer settings from a flat JSON object, each kept in a property that is read-only
 * to callers.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// AI夺勋章CfgData
    /// </summary>
    public class PhotonGameMiscCfgData : TextCfgData
    {
        public override string ConfigFileName => "photonGameMisc";

        /// <summary>
        /// The L1–L4 and H1–H4 values are set only by Load.
        /// </summary>
        public int TbAiMedalL1 { get; private set; }
        public int TbAiMedalL2 { get; private set; }
        public int TbAiMedalL3 { get; private set; }
        public int TbAiMedalL4 { get; private set; }
        public int TbAiMedalH1 { get; private set; }
        public int TbAiMedalH2 { get; private set; }
        public int TbAiMedalH3 { get; private set; }
        public int TbAiMedalH4 { get; private set; }

        protected override void Load(string txt)
        {
            Dictionary<string, object> clientData = Json.Deserialize(txt) as Dictionary<string, object>;

            // Each JSON key is the property's own name through nameof, so renaming a property
            // changes which key is read; every key comes from the same top-level object.
            TbAiMedalL1 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalL1));
            TbAiMedalL2 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalL2));
            TbAiMedalL3 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalL3));
            TbAiMedalL4 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalL4));
            TbAiMedalH1 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalH1));
            TbAiMedalH2 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalH2));
            TbAiMedalH3 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalH3));
            TbAiMedalH4 = DataUtil.TryGetInt(clientData, nameof(TbAiMedalH4));
        }
    }
}
