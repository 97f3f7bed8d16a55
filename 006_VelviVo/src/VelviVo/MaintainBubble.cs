/*
 * On each bring-in, sets the bound message from an optional "msg" key, falling back to the
 * maintenance notice, and reads the direction, defaulting to top.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using BindingCore.BindingSystem;
using BindingCore.CodeGeneratorAttribute;

namespace VelviVo
{
    public class MaintainBubble : AbstractBubble
    {
        [UIProperty] public string Msg { get; set; }
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            if (Param.ContainsKey("msg"))
            {
                Msg = LanguageManager.GetValue(Param.TryPopGet<string>("msg"));
            }
            else
            {
                Msg = LanguageManager.GetValue("MaintenanceNotice");
            }
            _direction = Param.TryPopGet("direction", BubbleDirection.Top);
        }
    }
}
