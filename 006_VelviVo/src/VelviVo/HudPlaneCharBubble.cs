/*
 * A HUD bubble that describes one plane character from a HudPlaneCharItem passed as the "model"
 * parameter. OnBringIn reads the direction and hands the item to Refersh. Refersh fills the title,
 * the remaining-time text and the identifying fields, then calls getCharBubbleMsg. That method
 * fills a localized description template with color-tagged values.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace VelviVo
{
	public class HudPlaneCharBubble : AbstractBubble
	{
		#region bindings
        
		public string Title
		{
			get  {  return _privateTitleProperty.GetValue();  }
			set { _privateTitleProperty.SetValue(value); }
		}
		public string Msg
		{
			get  {  return _privateMsgProperty.GetValue();  }
			set { _privateMsgProperty.SetValue(value); }
		}
		public string LeftTime 
		{
			get { return _privateLeftTimeProperty.GetValue(); }
			set { _privateLeftTimeProperty.SetValue(value); }
		}
		
		public bool IgnoreTime
		{
			get {  return _privateIgnoreTimeProperty.GetValue();}
			set { _privateIgnoreTimeProperty.SetValue(value); }
		}
		
		protected readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		protected readonly UIBinding.Property<string> _privateMsgProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.BoolProperty _privateIgnoreTimeProperty = new UIBinding.BoolProperty();
		
		#endregion

		/// <summary>
		/// Set by Refersh so other code can tell which character and plane this bubble shows.
		/// </summary>
		public string CharFullTypeId;
		public byte PlaneHashCode;

		#region override methods
		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			_direction = Param.TryPopGet("direction", BubbleDirection.LeftDown);
			// Param.Get is used here, not TryPopGet, for the model entry.
			Refersh(Param.Get("model", (HudPlaneCharItem) null));
		}

		public void Refersh(HudPlaneCharItem hudPlaneCharItem)
		{
			// The defaults are zero seconds and ignoreTime true. They are replaced only when the
			// property item exists and is active.
			var leftSec = 0;
			var ignoreTime = true;
			if (hudPlaneCharItem.PlaneCharPropertyItem != null)
			{
				if (hudPlaneCharItem.PlaneCharPropertyItem.Active)
				{
					leftSec = hudPlaneCharItem.PlaneCharPropertyItem.LeftTime;
					ignoreTime = hudPlaneCharItem.PlaneCharPropertyItem.IgnoreTime;
				}
			}
			CharFullTypeId = hudPlaneCharItem.PlaneCharacter.CharFullTypeId;
			// This must be assigned before getCharBubbleMsg runs, because that method checks the
			// field to decide whether to mask the values.
			PlaneHashCode = hudPlaneCharItem.PlaneCharPropertyItem.PlaneHashCode;
			
			Title = UIDataUtils.GetPlaneCharName(hudPlaneCharItem.PlaneCharacter.CharFullTypeId);

			IgnoreTime = ignoreTime;
			// The time text is always built, even when IgnoreTime is true. With leftSec 0 it
			// formats zero seconds.
			LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime(leftSec, TimeFormatter.TimeUnitType.Normal);

			Msg = getCharBubbleMsg(hudPlaneCharItem);
		}

		string getCharBubbleMsg(HudPlaneCharItem hudPlaneCharItem)
		{
			var bubbleMsg = "";
			var desc = "";
			var planeCharacter = hudPlaneCharItem.PlaneCharacter;
			var charTypeId = planeCharacter.CharFullTypeId;
			var planeCharPropertyItem = hudPlaneCharItem.PlaneCharPropertyItem;

			// Characters of the Other display type use a description that depends on whether the
			// plane belongs to the local player. With no property item, the local variant is used.
			if (planeCharacter.PlaneCharDispType == PlaneCharDispType.Other)
			{
				var localPlayer = true;
				if (planeCharPropertyItem != null)
				{
					localPlayer = BattleContext.IsLocaPlayer(planeCharPropertyItem.PlaneHashCode);
				}
				desc = UIDataUtils.GetPlaneCharAddrDesInGame(charTypeId, localPlayer);
			}
			else
			{
				desc = UIDataUtils.GetPlaneCharAddrDesInGame(charTypeId);
			}

			// Each inserted value is wrapped in this color tag before being placed in the
			// description template.
			const string tag = "<color=#AF6709FF>{0}</color>";
			var meetTime = 0;
			if (planeCharPropertyItem != null)
			{
				meetTime = planeCharPropertyItem.MeetCnt;
			}
			
			var value1 = planeCharPropertyItem.GetValue01Value2UI();
			var value2 = planeCharPropertyItem.GetValue02Value2UI();
			if (planeCharPropertyItem.Disabled 
			    && !BattleContext.IsLocaPlayer(PlaneHashCode))
			{//被效果关闭了，不是自己
				// The values are masked as "*" when an effect has disabled the property and the
				// plane is not the local player's.
				value1 = "*";
				value2 = "*";
			}
			
			// Arguments fill the template's placeholders in order. For one attribute with a meet
			// count, {0} is value1 and {1} is meetTime. With two attributes and a meet count, {2}
			// is meetTime.
			if (planeCharacter.NeedDispTwoAttr2UI())
			{
				if (planeCharacter.NeedCalcMeetCnt())
				{
					bubbleMsg = string.Format(desc, string.Format(tag,
						value1),
						string.Format(tag, value2),
						string.Format(tag, meetTime));
				}
				else
				{
					bubbleMsg = string.Format(desc, string.Format(tag,
						value1),
						string.Format(tag, value2));
				}
			}
			else
			{
				if (planeCharacter.NeedCalcMeetCnt())
				{
					bubbleMsg = string.Format(desc, string.Format(tag,
						value1), string.Format(tag, meetTime));
				}
				else
				{
					bubbleMsg = string.Format(desc, string.Format(tag,
						value1));
				}
			}
			
			return bubbleMsg;
		}
		#endregion
	}
}
