/*
 * Shows a short-lived tip when a plane's score changes. It rolls the number from the old score to
 * the new one, shows the difference, and plays a rise or fall effect. It then hides itself two
 * seconds later.
 */
namespace VelviVo
{
    using Dravinix.Aot;
    using UIBinding;
    using UIBindingExtend;
    using UnityEngine;

    public class PlaneScoreUpdateTip : AbstractPage
    {
        private UGUIRollTextBinding _rollTextBinding;

        public ParticleSystem effectUp;
        public ParticleSystem effectDown;

        public bool IsUp
        {
            get
            {
                return _privateIsUpProperty.GetValue();
            }
            set
            {
                _privateIsUpProperty.SetValue(value);
            }
        }
 
        public int Score
        {
            get
            {
                return _privateScoreProperty.GetValue();
            }
            set
            {
                _privateScoreProperty.SetValue(value);
            }
        }

        public int Add
        {
            get
            {
                return _privateAddProperty.GetValue();
            }
            set
            {
                _privateAddProperty.SetValue(value);
            }
        }

        public override void OnCreate()
        {
            // Cached once here; OnRefresh requires it to be present.
            _rollTextBinding = GetComponentInChildren<UGUIRollTextBinding>();
        }

        public override void OnBringIn()
        {
            OnRefresh();
        }

        public override void OnRefresh()
        {
            int last = Param.TryPopGet("last", 0);
            int cur = Param.TryPopGet("new", 0);
            _rollTextBinding.SetCurValue(last);
            Score = cur;
            // Example: last 1200 and new 1150 give Add 50 and IsUp false. Equal scores also count
            // as not up, so the down effect plays.
            Add = Mathf.Abs(cur - last);
            IsUp = cur > last; 
            
            // Both effects are stopped first, so a repeated refresh restarts the chosen one.
            effectUp.Stop();
            effectDown.Stop();
            if (IsUp)
            {
                effectUp.Play();
            }
            else
            {
                effectDown.Play();
            }
            
            // CancelInvoke clears any pending HidePage, so a refresh within two seconds restarts
            // the timer. The method is named by a string, so renaming HidePage breaks this call
            // without a compile error.
            CancelInvoke();
            Invoke("HidePage", 2.0f);
        }

        private void HidePage()
        {
            OnTapClose();
        }
        
        private readonly BoolProperty _privateIsUpProperty = new BoolProperty();
        private readonly IntProperty _privateScoreProperty = new IntProperty();
        private readonly IntProperty _privateAddProperty = new IntProperty();
    }
}
