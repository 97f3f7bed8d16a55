/*
 * Adds a bindable IsFree flag to the ActivityRewardModel reward preview data.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public partial class PreviewSquadReward : ActivityRewardModel
    {
        [BindProperty(typeof(UI_Bool))]
        public bool IsFree { get; set; }
    }
}
