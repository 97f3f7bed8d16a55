/*
 * Runs analytics setup once per run on Start. Where IsDouyinChannel holds, it first initialises
 * OceanEnginePlugin and takes the channel ID from HumeSDKPlugin, falling back to the configured ID
 * if that is blank. It then starts GA.GameAnalysis with the chosen channel. The static Inited flag
 * makes later instances exit immediately.
 */
using Newtonsoft.Json;
using UnityEngine;
using System.Collections;
using Dravinix.GameFramework;
using Dravinix.OneSDK;
using Object = UnityEngine.Object;
using Dravinix.Photon;

namespace Dravinix
{
	public class SDKInit : MonoBehaviour
	{
		public static bool Inited { get; private set; } = false;

		private IEnumerator Start ()
		{
			if (Inited) yield break;
			Debug.Log ("SDKInit");

			string channelId = GameConfig.ChannelId;

			if (GameConfigExtensions.IsDouyinChannel())
			{
				OceanEnginePlugin.Init("YOUR_OCEANENGINE_APP_ID", GameConfig.ChannelId);
				channelId = HumeSDKPlugin.GetChannelId();

				Debug.Log("抖音渠道更新 渠道Id " + channelId);

				if (string.IsNullOrWhiteSpace(channelId))
				{
					channelId = GameConfig.ChannelId;
				}
			}

			GA.GameAnalysis.Init(channelId); //TalkingData

			Inited = true;
		}
	}
}
