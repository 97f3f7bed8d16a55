/*
 * Lists game entries read from the "GameInfos" JSON asset. After the first load they are cached in
 * a static array that every instance shares. Show hides the pooled rows, then fills one row for
 * each game that is the current game or has a URL for the current channel. It passes
 * OnTapInfoAction to each row and starts the row's async update without waiting for it.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Dravinix.LanviRo
{
    public class LanviRoSubGameList : MonoBehaviour
    {
        /// <summary>
        /// Null until the first LoadGameInfos, then reused for the rest of the run. Its order
        /// reflects LanviRoMgr.GameSymbol as it was at load time.
        /// </summary>
        private static GameInfoConfig[] _gameInfos = null;

        public List<GameInfoItem> GameInfoItems = new();

        public GameInfoItem GameInfoItemTemplate;
        public Transform GameInfoItemContent;

        public System.Action<GameInfoConfig> OnTapInfoAction;
        
        public async UniTask Show()
        {
            await LoadGameInfos();

            foreach (var lanviRoSubCouponListItem in GameInfoItems)
            {
                lanviRoSubCouponListItem.gameObject.SetActive(false);
            }

            var index = 0;
            foreach (var gameInfo in _gameInfos)
            {
                // index counts only matching games, so the rows in use stay contiguous from 0 and
                // unmatched games take no row.
                if (gameInfo.GameSymbol == LanviRoMgr.GameSymbol || gameInfo.Urls.ContainsKey(LanviRoMgr.ChannelId))
                {
                    if (index >= GameInfoItems.Count)
                    {
                        GameInfoItems.Add(Object.Instantiate(GameInfoItemTemplate, GameInfoItemContent));
                    }

                    GameInfoItems[index].OnTap = OnTapInfoAction;
                    // Forget starts the row update without awaiting it, so Show can complete
                    // before any row has finished.
                    GameInfoItems[index].UpdateItem(gameInfo).Forget();
                    index++;
                }
            }
        }

        private static async UniTask LoadGameInfos()
        {
            if (_gameInfos == null)
            {
                var jsonAsset = await Loader.LoadLanviRoAssetAsync<TextAsset>("GameInfos", true);
                _gameInfos = JsonConvert.DeserializeObject<GameInfoConfig[]>(jsonAsset.text);
                // Sorting descending on a bool puts true first. Because the sort is stable, the
                // current game leads and the rest keep their JSON order.
                _gameInfos = _gameInfos.OrderByDescending(g => g.GameSymbol == LanviRoMgr.GameSymbol).ToArray();
            }
        }
    }
}
