/*
 * Tracks anti-addiction limits sent by the server and drives the online time checker from them.
 * When the feature is open and the player is real-name registered, an adult gets unlimited play
 * time and the checker is destroyed, while a minor's remaining time is pushed to it. When the
 * feature is closed, the checker is destroyed as well.
 */
using System;
using System.Collections.Generic;
using Serilog;
using UnityEngine;
using UnityEngine.Android;

namespace Dravinix
{
    public class AntiAddictionProfile : IProfile
    {
        private const int AdultAge  = 18;
        public  int       Age       { get; private set; }
        public  float     MonthTotalChargeMoney { get; private set; }
        
        
        /// <summary>
        /// Age starts at 18, so NeedCheckAntiAddiction stays false until a load with Open set
        /// supplies a lower age.
        /// </summary>
        public AntiAddictionProfile() { Age = AdultAge; }
        
        public bool Open { get; private set; }
        public bool RealNameRegisted {  get; private set; }
        public float LeftPlayTime { get; private set; }
        
        /// <summary>
        /// Fields are overwritten only when their keys appear, and RN, Age and Charge are read only
        /// while Open is true, so a closed state keeps earlier values.
        /// </summary>
        public void Load(IDictionary<string, object> dict)
        {
            if(dict.ContainsKey("AntiAddiction"))
            {
                if (dict["AntiAddiction"] is Dictionary<string, object> val)
                {
                    if(val.ContainsKey("Open"))
                    {
                        Open = Convert.ToBoolean(val["Open"]);
                    }
                    if(Open)
                    {
                        if (val.ContainsKey("RN"))
                        {
                            RealNameRegisted = Convert.ToBoolean(val["RN"]);
                        }
                        if(val.ContainsKey("Age"))
                        {
                            Age = Convert.ToInt32(val["Age"]);
                        }
                        if(val.ContainsKey("Charge"))
                        {
                            // Charge goes through Convert.ToInt32, so a fractional amount is
                            // rounded to a whole number before it is stored as a float.
                            MonthTotalChargeMoney = Convert.ToInt32(val["Charge"]);
                        }
                        Debug.Log("RealNameRegisted : " + RealNameRegisted);
                        // Without real-name registration, LeftPlayTime and the checker are left as
                        // they were.
                        if( RealNameRegisted)
                        {
                            if (Age >= AdultAge) 
                            {
                                LeftPlayTime = float.MaxValue;
                                if(MonoSingleton<OnlineTimeCheckerMgr>.Exist())
                                {
                                    MonoSingleton<OnlineTimeCheckerMgr>.Inst.SelfDestroy();
                                }
                            } 
                            else 
                            {
                                LeftPlayTime = val.Get<int>("LeftPlayTime");
                                MonoSingleton<OnlineTimeCheckerMgr>.InstAC.UpdateOnlineTime(LeftPlayTime);
                            }
                        }
                    }
                    else
                    {
                        if (MonoSingleton<OnlineTimeCheckerMgr>.Exist())
                        {
                            MonoSingleton<OnlineTimeCheckerMgr>.Inst.SelfDestroy();
                        }
                    }
                }
            }
                // Logged on every call, even when the AntiAddiction entry is missing.
                Log.Debug("AntiAddictionProfile Loaded Open:{Open} Age:{Age} LeftPlayTime:{LeftPlayTime} MonthTotalChargeMoney:{MonthTotalChargeMoney}",
                Open, Age, LeftPlayTime,MonthTotalChargeMoney);
        }
        public bool NeedCheckAntiAddiction()
        {
            return Age < AdultAge;
        }
    }
    
}
