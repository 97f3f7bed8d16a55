/*
 * Button that runs one static, shared sound callback after the normal click handling, so every
 * instance plays whatever single handler was last assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class LanviRoCustomButton : Button
    {
        public static Action OnPlaySound { get; set; }

        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            OnPlaySound?.Invoke();
        }
    }
}
