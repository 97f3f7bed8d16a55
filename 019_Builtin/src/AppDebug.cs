/*
 * At the earliest execution order, on iPhone builds only, runs the shared data reset when the
 * saved IsResetAllData preference passes IsTrue.
 */
using System;
using UnityEngine;

[DefaultExecutionOrder(Int32.MinValue)]
public class AppDebug : MonoBehaviour
{        
    void Awake()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && PlayerPrefs.GetInt("IsResetAllData", 0).IsTrue())
        {
            Dravinix.Common.Utility.ResetAllData();
        }
    }    
    void OnDestroy()
    {
        
    }
}
