/*
 * Turns a weather overlay camera on or off by weekly hour windows and turns this object to match
 * the current camera. With no windows configured, the weather always shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Dravinix;

[Serializable]
public class WeatherTime
{
    public DayOfWeek StartDay;
    public int StartHour;
    public int EndHour;
}
public class WeatherController : MonoBehaviour
{
    [FormerlySerializedAs("weatherCamera")] public Camera WeatherCamera;
    public List<WeatherTime> WeatherTimes;
    
    /// <summary>
    /// A null list and an empty list both count as no schedule.
    /// </summary>
    public bool HasControlTime => WeatherTimes is {Count: > 0};

#region cycle functions
    private void Awake()
    {
        // Clearing only depth lets the weather render on top of the scene.
        WeatherCamera.clearFlags = CameraClearFlags.Depth;  
    }

    void Update()
    {
        if (HasControlTime && !IsInValidTime())
        {
            ShowWeather(false);
            return;
        }
        ShowWeather(true);
        if (CameraManager.Exist())
        {
            transform.rotation = CameraManager.Inst.CurrentCamera.transform.rotation; 
        }
            
    }
#endregion

    
    private bool IsInValidTime()
    {
        // The local machine clock is used. A window for Monday 20–22 matches from 20:00 to 21:59
        // on Mondays only, and windows can't run past midnight.
        var serverTime = DateTime.Now;
        foreach (var weatherTime in WeatherTimes)
        {
            if (serverTime.DayOfWeek == weatherTime.StartDay && serverTime.Hour >= weatherTime.StartHour &&
                serverTime.Hour < weatherTime.EndHour)
            {
                return true;
            }
        }
        return false;
    }
    
    public void Work(bool active)
    {
        // Disabling stops Update, so the weather camera keeps whatever state it last had.
        this.enabled = active;
    }

    private void ShowWeather(bool show)
    {
        WeatherCamera.enabled = show;
    }
}
