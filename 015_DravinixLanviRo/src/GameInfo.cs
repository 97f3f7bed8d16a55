/*
 * Two views over GameInfoConfig entries deserialized from JSON "symbol" and "urls" fields.
 * GameInfo is a detailed card showing name, description, banner and icon; it hides its button for
 * the game that is currently running and otherwise offers to launch the other game by URL.
 * GameInfoItem is a compact list entry that hands its config to OnTap when tapped.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    #region GameInfo

    public class GameInfo : MonoBehaviour
    {
        public RawImage Bar;
        public RawImage Icon;
        public Text GameName;
        public Text Content;
        public Text ButtonText;
        public Button BindButton;

        private GameInfoConfig _gameInfoConfig;

        /// <summary>
        /// The texts are set immediately, while the banner and icon appear only after their awaited
        /// loads; the banner key is "LanviRo_MyGame_" plus the symbol.
        /// </summary>
        public async UniTask UpdateInfo(GameInfoConfig config)
        {
            this._gameInfoConfig = config;
            this.GameName.text = LocalizeUtils.GetAppName(config.GameSymbol);
            Content.text = LocalizeUtils.GetAppDesc(config.GameSymbol);
            Bar.texture =
                await Loader.LoadLanviRoAssetAsync<Texture>("LanviRo_MyGame_" + config.GameSymbol);
            Icon.texture = await Loader.LoadGameIconAsync(config.GameSymbol, LanviRoMgr.ChannelId);

            if (config.GameSymbol == LanviRoMgr.GameSymbol)
            {
                BindButton?.gameObject.SetActive(false);
            }
            else
            {
                this.ButtonText.text = LanguageMgr.GetValue(LanviRoLanguageKey.启动游戏);
                BindButton?.gameObject.SetActive(true);
            }
        }

        public async void OnTapBind()
        {
            // Tapping the current game's own card does nothing.
            if (this._gameInfoConfig.GameSymbol == LanviRoMgr.GameSymbol)
            {
                return;
            }

            // The URL is resolved in order. First comes the URL from OneSDKMgr for this symbol and
            // channel. If that is blank, the config's entry for the channel id is used, and the
            // fixed fallback applies only when that key is missing.
            string url = await OneSDKMgr.Inst.GetGameUrl(_gameInfoConfig.GameSymbol, LanviRoMgr.ChannelId);
            if (string.IsNullOrWhiteSpace(url))
            {
                url = this._gameInfoConfig.Urls.GetValueOrDefault(LanviRoMgr.ChannelId, "http://apps.example");
            }

            // A map entry that is empty or whitespace is still blank at this point, so nothing is
            // opened.
            if (!string.IsNullOrWhiteSpace(url))
            {
                DravinixApplication.OpenURL(url);
            }
        }
    }

    #endregion

    #region GameInfoItem

    public class GameInfoItem : MonoBehaviour
    {
        public RawImage Icon;
        public Text GameName;

        private GameInfoConfig _config;

        public System.Action<GameInfoConfig> OnTap;

        public async UniTask UpdateItem(GameInfoConfig config)
        {
            _config = config;
            this.GameName.text = LocalizeUtils.GetAppName(config.GameSymbol);
            Icon.texture = await Loader.LoadGameIconAsync(config.GameSymbol ,LanviRoMgr.ChannelId);
            // The item becomes visible only after the icon has loaded.
            gameObject.SetActive(true);
        }

        public void OnTapItem()
        {
            OnTap?.Invoke(_config);
        }
    }

    public class GameInfoConfig
    {
        [JsonProperty( "symbol")]
        public string GameSymbol  { get; set; }
        [JsonProperty("urls")]  
        public Dictionary<string, string> Urls { get; set; }
    }

    #endregion
}
