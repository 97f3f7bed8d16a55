/*
 * A HUD bubble that translates the message key it is given and shows the result, opening toward
 * the lower right unless a direction is passed.
 */
using UnityEngine;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace VelviVo
{
	public class HudInfiniteBattleBubble : AbstractBubble
	{
		#region bindings
        
		public string Msg
		{
			get  {  return _privateMsgProperty.GetValue();  }
			set { _privateMsgProperty.SetValue(value); }
		}
        
		protected readonly UIBinding.Property<string> _privateMsgProperty = new UIBinding.Property<string>();
		
		#endregion
		

		#region override methods
		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			// The "msg" parameter is a language key, not display text, and it falls back to an
			// empty key when absent.
			Msg = LanguageManager.GetValue(Param.TryPopGet("msg", ""));
			
			_direction = Param.TryPopGet("direction", BubbleDirection.RightDown);
		}
		#endregion
	}
}
