/*
 * Serializable record of one timed trait bonus on a plane, with helpers that turn its end time and
 * two addition values into UI progress and percent text.
 */
using Dravinix;
using Dravinix.ObscuredTypes;

[System.Serializable]
public class PlaneCharPropertyItem
{
    public string CharFullTypeId;
    public float Char01Addition;
    public float Char02Addition;
    public int EndTime;
    public bool IgnoreTime;
    public int MeetCnt;
    public byte PlaneHashCode;
    public bool Active;
    public bool Disabled;

    public int TotalTime = 1000;

    /// <summary>
    /// Remaining time in the server timestamp's units; it turns negative once EndTime has passed.
    /// </summary>
    public int LeftTime { get { return EndTime - (int)TimeManager.Inst.ServerTimestamp; } }

    public float GetLeftTimeProgress()
    {
        // With the default TotalTime of 1000 and 250 left, progress is 1 - 0.25 = 0.75; after
        // expiry it exceeds 1.
        return 1f - (float)LeftTime / (float)TotalTime;
    }

    /// <summary>
    /// value01增加值
    /// </summary>
    public string GetValue01Value2UI()
    {
        if (Char01Addition > 100)
        {
            return (UnityEngine.Mathf.Abs(Char01Addition) * 100).ToString() + "%";
        }
        else
        {
            // Values up to 100 are shown as a percent rounded to three decimals with the sign
            // dropped: 0.12345 becomes 12345, then 12.345, then "12.345%".
            return (UnityEngine.Mathf.Abs(UnityEngine.Mathf.RoundToInt(Char01Addition * 100000f) / 1000f)).ToString() + "%";
        }
    }
    /// <summary>
    /// value02增加值
    /// </summary>
    public string GetValue02Value2UI()
    {
        if (Char02Addition > 100)
        {
            // Above 100 the value is shown as a plain number with no percent sign.
            return Char02Addition.ToString();
        }
        else
        {
            return (UnityEngine.Mathf.Abs(UnityEngine.Mathf.RoundToInt(Char02Addition * 100000f) / 1000f)).ToString() + "%";
        }
    }

    public override string ToString()
    {
        return string.Format("CharTypeId : {0} , CharAddition : {1} , LeftTime : {2} , IgnoreTime : {3} , PlaneHashCode : {4} , MeetCnt : {5} , Active : {6} , Disable : {7}", CharFullTypeId, Char01Addition, LeftTime, IgnoreTime, PlaneHashCode, MeetCnt, Active, Disabled);
    }
}
