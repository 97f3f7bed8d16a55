using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TipMsgMgr : Dravinix.MonoSingleton<TipMsgMgr>
{
    private static readonly Color DefaultColor = Color.red;

    /// <summary>
    /// 独立控制的文字行数
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("textArr")]
    public Text[] TextArr;

    private int _totalCnt; //文字行数

    private string[] _txt; //放文本
    private float[] _txtTime; //出现时间
    private float[] _txtAlpha; //记录alpha

    private float[] _fadein; //每个显示的文字信息，fade in 时间 0.1s
    private float[] _fadeout; //每个显示的文字信息，fade out 时间 1.5s
    private float[] _sustain; //每个显示的文字信息，停留时间 5.5s
    private float[] _fadeinStep;
    private float[] _fadeoutStep;

    private Color[] _color;
    private int _activeCnt;

    private const float Fadein = 0.1f;
    private const float Fadeout = 1.5f;
    private const float Sustain = 5.5f;

    int GetMsgCount()
    {
        if (TextArr == null || (TextArr.Length == 0))
        {
            return 0;
        }
        else
        {
            return TextArr.Length;
        }
    }

    void SetMsgText(int msgIdx, string text)
    {
        if (TextArr.Length != 0 && TextArr.Length > msgIdx)
        {
            TextArr[msgIdx].text = text;
        }
    }

    void SetMsgColor(int msgIdx, Color color)
    {
        if (TextArr.Length != 0 && TextArr.Length > msgIdx)
        {
            TextArr[msgIdx].color = color;
        }
    }

    void SetMsgActive(int msgIdx, bool isActive)
    {
        if (TextArr.Length != 0 && TextArr.Length > msgIdx)
        {
            TextArr[msgIdx].gameObject.SetActive(isActive);
        }
    }

    protected override void Construct()
    {
        _totalCnt = GetMsgCount();

        _txt = new string[_totalCnt];
        _txtTime = new float[_totalCnt];
        _txtAlpha = new float[_totalCnt];

        _fadein = new float[_totalCnt];
        _fadeout = new float[_totalCnt];
        _sustain = new float[_totalCnt];
        _fadeinStep = new float[_totalCnt];
        _fadeoutStep = new float[_totalCnt];

        _color = new Color[_totalCnt];

        for (int i = 0; i < _totalCnt; i++)
        {
            _txtAlpha[i] = 0;

            _fadein[i] = Fadein;
            _fadeout[i] = Fadeout;
            _sustain[i] = Sustain;
            _fadeinStep[i] = 1.0f / _fadein[i];
            _fadeoutStep[i] = 1.0f / _fadeout[i];

            _color[i] = DefaultColor;
            _color[i].a = 0;

            SetMsgColor(i, _color[i]);
            SetMsgActive(i, false);
        }

        _activeCnt = 0;
    }

    protected override void Release()
    {
    }

    public static void PopTxtMsg(string txtMsg, Hashtable args = null)
    {
        if (Exist())
        {
            try
            {
                Inst.PopMsg(txtMsg, args);
            }
            catch
            {
                Debug.LogError("PopTxtMsg error check args!");
            }
        }
        else
        {
            Debug.LogError("Need a TxtMsgPage instance in the scene!");
        }
    }

    /// <summary>
    /// 弹出 消息到 文字显示区域 的 底部
    /// </summary>
    /// <param name="txt">Text.</param>
    private void PopMsg(string txt, Hashtable args)
    {
        _activeCnt++;
        if (_activeCnt > _totalCnt)
        {
            _activeCnt = _totalCnt;
        }

        for (int i = _totalCnt - 1; i > 0; i--)
        {
            _txt[i] = _txt[i - 1];
            _txtTime[i] = _txtTime[i - 1];
            _txtAlpha[i] = _txtAlpha[i - 1];
            _fadein[i] = _fadein[i - 1];
            _fadeout[i] = _fadeout[i - 1];
            _sustain[i] = _sustain[i - 1];
            _fadeinStep[i] = _fadeinStep[i - 1];
            _fadeoutStep[i] = _fadeoutStep[i - 1];
            _color[i] = _color[i - 1];
        }

        _txt[0] = txt;
        _txtTime[0] = RealTime.time;
        _txtAlpha[0] = 0;

        if (args == null)
        {
            args = new Hashtable();
        }

        if (args.Contains("fadein"))
        {
            _fadein[0] = (float)args["fadein"];
        }
        else
        {
            _fadein[0] = Fadein;
        }

        if (args.Contains("fadeout"))
        {
            _fadeout[0] = (float)args["fadeout"];
        }
        else
        {
            _fadeout[0] = Fadeout;
        }

        if (args.Contains("sustain"))
        {
            _sustain[0] = (float)args["sustain"];
        }
        else
        {
            _sustain[0] = Sustain;
        }

        if (args.Contains("color"))
        {
            _color[0] = (Color)args["color"];
        }
        else
        {
            _color[0] = DefaultColor;
        }

        _fadein[0] = _fadein[0] < 0 ? 0 : _fadein[0];
        _fadeout[0] = _fadeout[0] < 0 ? 0 : _fadeout[0];
        _fadeinStep[0] = _fadein[0] == 0 ? 999999 : 1.0f / _fadein[0];
        _fadeoutStep[0] = _fadeout[0] == 0 ? 999999 : 1.0f / _fadeout[0];

        for (int i = 0; i < _activeCnt; i++)
        {
            this.SetMsgText(i, _txt[i]);
            this.SetMsgActive(i, true);
        }
    }

    void Update()
    {
        int count = _activeCnt;

        for (int i = 0; i < count; i++)
        {
            float dura = RealTime.time - _txtTime[i];

            if (dura < _fadein[i])
            {
                _txtAlpha[i] += RealTime.deltaTime * _fadeinStep[i];
            }
            else if (dura < (_fadein[i] + _sustain[i]))
            {
                _txtAlpha[i] = 1.0f;
            }
            else
            {
                _txtAlpha[i] -= RealTime.deltaTime * _fadeoutStep[i];
                if (dura > (_fadein[i] + _sustain[i] + _fadeout[i]))
                {
                    _txtAlpha[i] = 0;
                    this.SetMsgActive(i, false);
                    if (i == _activeCnt - 1)
                    {
                        _activeCnt--;
                    }
                }
            }

            _color[i].a = _txtAlpha[i];
            this.SetMsgColor(i, _color[i]);
        }
    }

#if UNITY_EDITOR
    void OnValidate()
    {
        TextArr = this.GetComponentsInChildren<Text>();
    }
#endif
}
