/*
 * Repositions and rescales each bound HUD element from the player's saved layout every time the
 * component is enabled. It reads the airbase layout in ANCHORAGE mode and the normal layout
 * otherwise, looking each element up by its GameObject name.
 */
using CustomUI;
using UnityEngine;

namespace Dravinix.BattleUI
{
    public class CustomKeyPositionBinding : MonoBehaviour
    {
        public RectTransform[] Trans;

        void OnEnable()
        {
            Setup();
        }

        public void Setup()
        {
            var isInAirbase = BattleContext.GameMode == Base.EF5.GameMode.ANCHORAGE;
            foreach (var t in Trans)
            {
                Vector2 pos = Vector2.zero;
                float scale = 1;

                if (isInAirbase)
                {
                    ProfileMgr.LocalSettings.GetAirbaseKeyPositionInfo(t.name, ref pos, ref scale, BattleContext.GameMode == Base.EF5.GameMode.TANK, true);
                }
                else
                {
                    ProfileMgr.LocalSettings.GetKeyPositionInfo(t.name, ref pos, ref scale, BattleContext.GameMode == Base.EF5.GameMode.TANK, true);
                }

                // The saved position is shifted by GetItemRealOffset so the four edge items land
                // correctly on wide screens.
                t.anchoredPosition = pos - GetItemRealOffset(t.name);

                if (name != "Network" && name != "SpeedAndAltitude")
                {
                    UIOffsetPosAdapter cell = t.GetComponent<UIOffsetPosAdapter>();
                    if (cell != null)
                    {
                        cell.Refresh();
                    }
                }

                t.localScale = Vector3.one * scale;

                // The button's original scale is refreshed only after localScale is set, so it
                // records the newly applied scale rather than the earlier one.
                var cus = t.GetComponent<CustomButton>();

                if (cus != null)
                {
                    cus.RefreshOriginalScaleAgain();
                }
            }
        }

        Vector2 GetItemRealOffset(string name)
        {
            var aspect = (float)Screen.width / Screen.height;

            if (name == "Network" || name == "SpeedAndAltitude" || name == "PauseBtn" || name == "FightStatus")
            {
                // Example: 2340×1080 gives an aspect of 2.17, so Network and FightStatus get
                // (105,0) and the other two get (-105,0), which Setup subtracts. At 1920×1080
                // (1.78) no shift applies.
                if (aspect < 1.9)
                {
                    return new Vector2(0, 0);
                }
                return new Vector2((name == "Network" || name =="FightStatus") ? 105 : -105, 0);
                //用于弥补UIOffsetPosAdapter的坐标偏移，即从1.777改宽屏之后会有一个偏移
            }

            return Vector2.zero;
        }
    }
}
