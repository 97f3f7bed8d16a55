/*
 * On Start, builds a sprite name from the current season id in the season manual profile, loads
 * that sprite and assigns it to the CustomImage on this object. OnValidate fills the image
 * reference from the same object.
 */
using CustomUI;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace UGUIExtension
{
    public class UGUISeasonManualIconBinding : MonoBehaviour
    {
        public CustomImage Image;

        void Start()
        {
            if (Image)
            {
                int seasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
                // Season 3 gives "S3_GoldSeasonBook".
                string seasonPicName = string.Format("S{0}_GoldSeasonBook", seasonId);
                Image.sprite = Loader.SpriteLoader(seasonPicName);
            }
        }

        void OnValidate()
        {
            if (!Image)
            {
                Image = GetComponent<CustomImage>();
            }
        }
    }
}
