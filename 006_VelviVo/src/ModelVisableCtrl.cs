/*
 * In Awake, keeps the object active only if the room's current game mode is in displayInGameModes,
 * or only if it is absent when invert is set. A null list counts as no match.
 */
using UnityEngine;
using Photon;
using Dravinix.Base.EF5;

public class ModelVisableCtrl : MonoBehaviour
{
	[SerializeField] private GameMode[] displayInGameModes;
	[SerializeField] private bool invert;

	private void Awake()
	{
		bool active = false;
		if (displayInGameModes != null)
		{
			foreach (GameMode mode in displayInGameModes)
			{
				if (mode == GameRoomMgr.Inst.GameMode)
				{
					active = true;
					break;
				}
			}
		}

		if (invert)
		{
			active = !active;
		}

		gameObject.SetActive(active);
	}
}
