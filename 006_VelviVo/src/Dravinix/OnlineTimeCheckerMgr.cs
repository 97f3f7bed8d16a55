/*
 * Counts down the remaining play time set through UpdateOnlineTime, using unscaled time, and keeps
 * its object across scene loads. It reminds the player once when 10 minutes or less remain. At
 * zero it shows the final message, schedules a quit and disables itself.
 */
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class OnlineTimeCheckerMgr : MonoSingleton<OnlineTimeCheckerMgr>
	{
		public static float RemindTime = 10 * 60;

		private float _leftPlayTime;

		private float _lastUpdateTime;

		private bool _hasRemind;

		protected override void Construct()
		{
			name = GetType().ToString();
			DontDestroyOnLoad(gameObject);
		}

		protected override void Release()
		{

		}

		public void UpdateOnlineTime(float leftPlayTime)
		{
			_leftPlayTime = leftPlayTime;
		}

		private void Update()
		{
			// The countdown keeps running even on frames where the checks below are skipped.
			_leftPlayTime -= Time.unscaledDeltaTime;
			// && binds before ||, so checks are skipped while Level3 exists, or while a battle
			// runs and its over page is not ready.
			if (MonoSingleton<Level3>.Exist() || MonoSingleton<BattleManager>.Exist() && !MonoSingleton<BattleManager>.Inst.OverPageReady)
				return;
			if (!_hasRemind && _leftPlayTime <= RemindTime && _leftPlayTime > 0)
			{
				// Minutes are rounded up: 125 seconds left shows 3.
				VelviVo.AntiAddictionConfirmPage.Show("Tip", LanguageManager.GetValue("UnderageGameTimeTip",Mathf.Ceil(_leftPlayTime/60)), "GotIt",null,true,true);
				_hasRemind = true;
			}

			if (_leftPlayTime <= 0)
			{
				ShowUnderageOverGameMsg();
				// Disabling stops Update, so the final message is shown once.
				enabled = false;
			}
		}

		[InspectorButton]
		public void ShowUnderageOverGameMsg()
		{
			VelviVo.AntiAddictionConfirmPage.Show("Tip", "UnderageOverGameMsg","HaveRest",Utils.QuitGame,false,false);
			MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
			{
				Debug.Log("自动退出");
				Utils.QuitGame();
			}, 5);
		}

		public void SelfDestroy()
		{
			Destroy(gameObject);
		}
	}
}
