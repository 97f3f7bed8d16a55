/*
 * Tints a Graphic on press and release by attaching handlers to the PointerDown and PointerUp
 * entries of a sibling EventTrigger. A takeoff-and-land message toggles Block, which suppresses
 * only the pressed tint; release and disabling restore releasedColor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UGUIEventTriggerMate : MonoBehaviour
{
	public Color pressedColor = Color.white;
	public Color releasedColor = Color.white;
	private EventTrigger trigger;
	public Graphic _graphic;
	public bool Block { get; private set; }
	private void Validate()
	{
		if (trigger==null)
		{
			trigger = GetComponent<EventTrigger>();
		}

		if (_graphic == null)
		{
			_graphic=GetComponent<Graphic>();
		}

		if (trigger != null)
		{
			// Only entries already in the trigger list get handlers; entries added later receive
			// none.
			foreach (var ret in trigger.triggers)
			{
				if (ret.eventID == EventTriggerType.PointerDown)
				{
					ret.callback.AddListener((BaseEventData data) => { OnPointerDownEvent((PointerEventData) data); });
				}

				if (ret.eventID == EventTriggerType.PointerUp)
				{
					ret.callback.AddListener((BaseEventData data) => { OnPointerUpEvent((PointerEventData) data); });
				}
			}
		}
	}
	private void OnDestroy()
	{
		Messenger<bool>.RemoveListener("MSG_TakeOffAndLandControl",OnPlaneTakeOffAndLandControl);
		if (trigger != null)
		{
			foreach (var ret in trigger.triggers)
			{
				// This clears every runtime listener on each entry, not only the ones added in
				// Validate.
				ret.callback.RemoveAllListeners();
			}
		}
	}
	
	private void OnDisable()
	{
		// Resetting here keeps the graphic from staying in the pressed tint if it is disabled
		// mid-press.
		if(null != _graphic)
			_graphic.color = releasedColor;
	}

	private void Reset()
	{
		Validate();
	}

	private void Start()
	{
		Validate();
		Messenger<bool>.AddListener("MSG_TakeOffAndLandControl",OnPlaneTakeOffAndLandControl);
	}

	void OnPlaneTakeOffAndLandControl(bool inControl)
	{
		Block = inControl;
	}

	void OnPointerDownEvent(PointerEventData data)
	{
		if (Block)
		{
			return;
		}
		if (_graphic != null)
		{
			_graphic.color = pressedColor;
			
		}
	}

	void OnPointerUpEvent(PointerEventData data)
	{
		
		if (_graphic != null)
		{
			_graphic.color = releasedColor;
		}
	}
}
