/*
 * Declares an abstract ad component with request, availability-check and play operations, an
 * availability-change callback and a per-user id string, plus two empty ad subtypes and a
 * serializable date-and-count record.
 */
using UnityEngine;
using Dravinix;
using Dravinix.GameFramework;

[System.Serializable]
public class ViewAdShowRecord
{
    public string Date;
    public int Count;
}

public abstract class Ad : MonoBehaviour
{
    public System.Action OnAdAvailabilityChange;

    public abstract void PlayAd();

    public abstract bool IsAdAvailable();

    public abstract void RequestAd();

    protected string UserId => Identifys.UserId + ":" + GameConfig.Region.ToString();

    public static int ViedoShowCountPerDay = 10;
}

public abstract class VideoAd : Ad
{
}

public abstract class PointWallAd : Ad
{
}
