/*
 * Level4 is the singleton for the battle scene. Construct hands its UI camera and parent to
 * PageMgr, so UICanvas must be assigned. Start clears the old page cache, shows the HUD, connects
 * reconnect events to the reconnect pages, and may attach an FPS monitor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelviVo;
using Dravinix;
using Dravinix.Base.EF5;

public class Level4 : MonoSingleton<Level4>
{
	public Transform UIParent;
	public Canvas UICanvas;

	protected override void Construct()
	{
		PageMgr.UICam = UICanvas.worldCamera;
		PageMgr.UIParent = UIParent;
		TextInterceptionMgr.Init(true);
	}
	
	protected override void Release()
	{
	}
	
	void InitUIEnv()
	{
		PageMgr.ShowBasePage("HUDPage");

		MonoSingletonAC<BattlefieldMsgNotifier>.Inst.HUDPage = FindObjectOfType<HUDPage>();
	}

	IEnumerator Start()
	{
		if (PageCaches.Exist())
		{
			Destroy(PageCaches.Inst.gameObject);
		}

		yield return null;

		InitUIEnv();

		DisconnectProcessor disconnector = FindObjectOfType<DisconnectProcessor>();
		if (disconnector != null)
		{
			// The first failure offers a retry that calls SecondReconnect; a second failure shows
			// the failed page and logs out.
			disconnector.OnReconnectFailed += (isSecond) =>
			{
				if (!isSecond)
				{
					ReconnectPage.HideReconnect();
					ReconnectFailedPage.Show("ReconnectFailed", "Retry", () =>
					{
						disconnector.SecondReconnect();
					});
				}
				else
				{
					ReconnectPage.ShowReconnectFailed();
					disconnector.Logout();
				}
			};

			disconnector.OnReconnecting += ReconnectPage.ShowReconnect;
			disconnector.OnStopReconnect += ReconnectPage.HideReconnect;
		}

		FingerGestures.GlobalTouchFilter = null;

		// Outside tutorials, counting starts unless quality is already Low; in the tutorial, a
		// silent count runs only until the FightNew stage is complete.
		if(ProfileMgr.LocalSettings.AutoSwitchQuality)
		{
			if(BattleContext.GameMode!=GameMode.Tutorial)
			{
				if(QualityController.QualityLevel != QualityLevel.Low)
				{
					gameObject.AddComponent<FPSMonitor>().StartCount();
				}
			}
			else if(!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.FightNew))
			{
				gameObject.AddComponent<FPSMonitor>().SlienceCount();
			}
		}
	}
}
