/*
 * Shows a bound number in a Text label and rolls the displayed value toward each new target
 * instead of jumping. OnChange parses the raw value and sets _targetValue. It shows the value at
 * once for the first values, when forced, or when rolling is forbidden; otherwise it plays a
 * shrink tween on targetImg. Update then moves _curValue toward _targetValue, at most once per
 * updateInterval, in steps from CalcStep. SetCurValue rebuilds the decimal point and suffix for
 * display.
 */
using System;
using System.Globalization;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using Utilities;
using Dravinix;

namespace UIBindingExtend
{
    public class UGUIRollTextBinding : SingleBinding
    {
        /// <summary>
        /// 50 ms between roll steps at rollSpeed 1. OnValidate divides this by rollSpeed, so speed
        /// 2 gives 25 ms.
        /// </summary>
        private static float TXT_FRAME_INTERVAL = 50 / (1000 * 1f);
        public string Format = "{0}";
        public bool ignoreTimeScale = true;
        public bool ignoreFirst = true;
        public float rollSpeed = 1.0f;

        private Property _property;
        /// <summary>
        /// Both values hold the number with its decimal point removed; _digit records how many
        /// digits followed the point.
        /// </summary>
        private int _targetValue;
        private int _curValue;

        private float updateInterval = TXT_FRAME_INTERVAL;
        private float lastFrameTime;
        private float lastSetNewValueTime;
        private string _localizeFormate;

        public UnityEngine.UI.Text label;
        /// <summary>
        /// Set by the first parsed value, which is always shown without rolling.
        /// </summary>
        public bool defaultValueApplied;
        /// <summary>
        /// While false and ignoreFirst is set, one more value is shown instantly. OnEnable sets it
        /// to true after one second, and OnDisable clears it.
        /// </summary>
        private bool firstValidateValueApplied;
        public bool isForbidden = false;

        [Header("图片抖动")]
        public float deformDuration = 1f;
        public Transform targetImg;
        private Tweener ImgTweener;

        /// <summary>
        /// Trailing non-numeric text from the last parsed string, appended to every displayed
        /// value.
        /// </summary>
        private string _suffix = "";
        private int _digit;

        /// <summary>
        /// With ignoreTimeScale, real time is used, so rolling keeps going while Time.timeScale is
        /// zero.
        /// </summary>
        private float NowTime
        {
            get
            {
                if (ignoreTimeScale)
                    return Time.realtimeSinceStartup;
                return Time.time;
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            if (label == null)
            {
                label = GetComponent<UnityEngine.UI.Text>();
            }

            // A rollSpeed of 0 keeps the previous interval rather than dividing by zero.
            if (rollSpeed != 0)
            {
                updateInterval = TXT_FRAME_INTERVAL / this.rollSpeed;
            }
        }

        private void Reset()
        {
            OnValidate();
        }

        /// <summary>
        /// OnValidate runs only in the editor, so calling it here sets label and updateInterval at
        /// runtime.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            OnValidate();
        }

        private void OnEnable()
        {
            // On re-enable, any unfinished roll is dropped and the label jumps straight to the
            // target.
            if (Math.Abs(_curValue - _targetValue) > float.Epsilon)
            {
                _curValue = _targetValue;
                SetCurValue(_curValue);
            }

            if (defaultValueApplied && !firstValidateValueApplied)
            {
                // A value arriving within one second of enabling can still snap through
                // ignoreFirst; after that, changes roll.
                Invoke("SetFirstValidVaueApplied", 1.0f);
            }
        }

        void SetFirstValidVaueApplied()
        {
            firstValidateValueApplied = true;
        }

        private void OnDisable()
        {
            // Cancelling the pending invoke makes the one-second window start again on the next
            // enable.
            CancelInvoke();
            //数值变化了才播放动画
            firstValidateValueApplied = false;
        }

        private void Update()
        {
            if (isForbidden)
            {
                return;
            }
            if (NowTime - lastFrameTime > updateInterval)
            {
                lastFrameTime = NowTime;

                // The values are integers, so a gap below one means they are equal; the label is
                // still rewritten on each tick.
                if (Math.Abs(_targetValue - _curValue) >= 1.0f)
                {
                    int step = CalcStep(_curValue, _targetValue);

                    if (step == 0)
                    {
                        SetCurValue(_targetValue);
                        return;
                    }

                    SetCurValue(_curValue + step);
                }
                else
                {
                    SetCurValue(_targetValue);
                }
            }
        }

        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange)
                return;

            object val = GetRawValue();
            bool parseSucceed = false;
            // Resetting these before parsing stops a plain integer from inheriting an earlier
            // decimal format or suffix.
            _suffix = string.Empty;
            _digit = 0;

            int intVal = 0;

            if (val is string)
            {
                string str = val as string;
                // A null or empty string counts as a successful parse with value 0.
                if (string.IsNullOrEmpty(str) || int.TryParse(str, out intVal))
                {
                    parseSucceed = true;
                }
                else
                {
                    float valFloat;
                    if (float.TryParse(str, out valFloat))
                    {
                        parseSucceed = true;
                        _digit = GetDigit(valFloat, out intVal);
                    }
                    else
                    {
                        // Searches from the end for the last digit and treats everything after it
                        // as the suffix. Example: "12.5k" fails both earlier parses; the last
                        // digit is at index 3, so "12.5" gives intVal 125 and _digit 1, and
                        // _suffix is "k".
                        int firstIndexOfDigit = -1;
                        int length = str.Length;
                        for (int i = length - 1; i >= 0; i--)
                        {
                            if (Char.IsDigit(str[i]))
                            {
                                firstIndexOfDigit = i;
                                break;
                            }
                        }

                        // A digit at index 0 is included, so a one-digit number with a suffix
                        // parses too.
                        if (firstIndexOfDigit >= 0 && float.TryParse(str.Substring(0, firstIndexOfDigit + 1), out valFloat))
                        {
                            parseSucceed = true;
                            _digit = GetDigit(valFloat, out intVal);
                            _suffix = str.Substring(firstIndexOfDigit + 1, length - firstIndexOfDigit - 1);
                        }
                    }
                }
            }
            else if (val is int)
            {
                int intTmp = (int)val;
                intVal = intTmp;
                parseSucceed = true;
            }
            else if (val == null)
            {
                parseSucceed = true;
            }

            // _targetValue is set after these branches. In the tween branch, Update therefore
            // rolls from the old value to the new one; in the snap branches, _curValue already
            // equals intVal.
            if (parseSucceed)
            {
                if (this.isForbidden || forceChange)
                {
                    SetCurValue(intVal);
                }
                else if (!defaultValueApplied)
                {
                    defaultValueApplied = true;
                    SetCurValue(intVal);
                }
                else if (ignoreFirst && !firstValidateValueApplied)
                {
                    firstValidateValueApplied = true;
                    SetCurValue(intVal);
                }
                else
                {
                    PlayImageTween();
                }

                _targetValue = intVal;
                lastSetNewValueTime = NowTime;
            }
            else
            {
                Debug.LogError(string.Format("UGUIRollTextBinding 类型错误 {0} {1}", val?.GetType(), val));
            }
        }

        /// <summary>
        /// Removes the decimal point from the invariant-culture text: 3.25 gives intVal 325 and
        /// returns 2, while 7 gives intVal 7 and returns 0.
        /// </summary>
        public int GetDigit(float floatVal, out int intVal)
        {
            var floatStr = floatVal.ToString(CultureInfo.InvariantCulture);
            var dotIndex = floatStr.LastIndexOf('.');
            intVal = int.Parse(floatStr.Replace(".", ""));
            if (dotIndex < 0)
            {
                return 0;
            }
            return floatStr.Length - dotIndex - 1;
        }

        private object GetRawValue()
        {
            return BaseBinding.GetTextValue(this._property);
        }

        /// <summary>
        /// Within one second of the last change, each step is 1 toward the target.
        /// </summary>
        private int CalcStep(float from, float to)
        {
            int ret = 0;
            if (NowTime - lastSetNewValueTime < 1f) //在数值频繁变化时，采用恒定速度变化，避免数值长时间保持不变
            {
                ret = to > from ? 1 : -1;
            }
            else
            {
                // Otherwise the loop adds 1, 10, 100 and so on while the gap allows. A gap of 250
                // gives 1+10+100 = 111, and a gap of 5 gives 1. The sign then follows the
                // direction.
                float delta = Mathf.Abs(to - from);
                for (int i = 1; delta >= ret + i; ret += i, i *= 10)
                {
                    ;
                }

                if (to < from)
                {
                    ret = -ret;
                }
            }

            return ret;
        }

        public virtual void SetCurValue(int newValue)
        {
            if (this.label != null)
            {
                _curValue = newValue;
                var curValStr = _curValue.ToString();
                // Restores the decimal point. Example: 325 with _digit 2 shows "3.25". Values with
                // no more characters than _digit are padded with leading zeros first.
                if (_digit > 0)
                {
                    curValStr = curValStr.PadLeft(_digit + 1, '0');
                    curValStr = curValStr.Insert(curValStr.Length - _digit, ".");
                }
                // The suffix goes after the number, and the result is then placed into the
                // localized Format.
                SetLabel(curValStr + _suffix);
            }
        }

        void SetLabel(string newValue)
        {
            // The localized format is built once and cached, so later changes to Format have no
            // effect.
            if (_localizeFormate == null)
            {
                _localizeFormate = TextBinding.LocalizeFormat(Format, TextBinding.I18NModifier);
            }
            label.text = string.Format(_localizeFormate, newValue);
        }

        /// <summary>
        /// Shrinks targetImg from its current scale to zero over deformDuration, then sets it back
        /// to the scale captured when the tweener was first built. The tweener is kept and
        /// restarted on later changes; if it is still playing, it is rewound first.
        /// </summary>
        private void PlayImageTween()
        {
            if (targetImg == null)
                return;

            if (ImgTweener != null)
            {
                if (ImgTweener.IsPlaying())
                {
                    ImgTweener.Rewind(true);
                }
                ImgTweener.Restart(true);
            }
            else
            {
                var scale = targetImg.localScale;
                // SetUpdate(true) runs the tween on unscaled time, and SetAutoKill(false) keeps it
                // alive so it can be reused.
                ImgTweener = DOTween.To(() => { return targetImg.localScale; }, x => { targetImg.localScale = x; }, Vector3.zero, deformDuration)
                    .SetEase(CfgDataCollection.GetAnimationCfgData().RollEase).SetUpdate(true).SetAutoKill(false)
                    .OnComplete(() =>
                    {
                        targetImg.localScale = scale;
                    });
            }
        }
    }
}
