using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// <p> @Fields code description</p>
    /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_CalibratePage</p>
    /// <p> @See <see cref="AbstractPage"/></p>
    /// </summary>
    [AutoAssign]
    public class PopPage_CalibratePage : AbstractPage
    {
	    /// <p> VU (cacheable) </p>
	    public int CalibrateTime
	    {
		    get => _privateCalibrateTimeProperty.GetValue();
		    set => _privateCalibrateTimeProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.IntProperty _privateCalibrateTimeProperty = new UIBinding.IntProperty();

        private float _leftTime;

        /// <summary>
        /// The countdown length is given in seconds.
        /// </summary>
        private const float TotalTime = 5f;

        private bool _timing;
        
        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_CalibratePage </p>
        /// <p> @Timing Called by PageMgr.ShowBasePage -> : active |-> FadeIn -> OnFinishBringIn </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnBringIn()
        {
			// Online games cannot be paused, so time is resumed there; offline play is frozen
			// while the player holds the device still.
			if (BattleContext.IsOnlineGame())
            {
                TimeEx.ResumeTime();
            }
	        else
	        {
		        TimeEx.PauseTime();
	        }
            _timing = true;
			_leftTime = TotalTime;
		}

		public override void OnFinishBringIn()
		{
			base.OnFinishBringIn();
			
			PageHepler.PlayUIClipOnLanguage("tHint_calibrateStart", true);
		}

		/// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_CalibratePage </p>
        /// <p> @Timing Called by PageMgr.HidePage -> : active -> (overrided AbstractPage.OnTapClose -> disable) |-> FadeOut -> inactive</p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnDismiss(bool destroyed)
        {
            _timing = false;
            TimeEx.ResumeTime();
	        UnitsAudioHelper.StopCurrentUIClip();
	        Messenger<bool>.Broadcast("TurnInGameAudio", true);
        }

        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_CalibratePage </p>
        /// <p> @Timing Called after install to Scene -> Awake |-> stay active </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnCreate()
        {
        }

        private void Update()
        {
            if (_timing)
            {
                // Unscaled time is used because game time may be paused, and scaled time would
                // never count down.
                _leftTime -= Time.unscaledDeltaTime;
                // This branch runs once when the countdown passes zero. It stores the current tilt
                // as neutral, tells listeners to recalibrate, and hides the page.
                if (_leftTime < 0)
                {
                    _timing = false;
                    _leftTime = 0;
                    TimeEx.ResumeTime();
                    FlightAcceleration.setNeutralVector();
                    Messenger.Broadcast("Recalibrate");
                    Hide(false);
                }

                // The countdown is rounded, so 4.6 s shows as 5 and the display reaches 0 just
                // before the page closes.
                CalibrateTime = Mathf.RoundToInt(_leftTime);
            }
        }

        public void OnTapAcceptNow()
        {
            // Setting the time to zero makes the next Update finish the calibration on the usual
            // path, in the same order as a normal timeout.
            _leftTime = 0;
        }
    }
}
