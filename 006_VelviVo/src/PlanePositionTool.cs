/*
 * Inspector settings for placing a plane model: airframe, wheel and main model transforms, plane
 * code, size class letter and a first-import flag.
 */
using System;
using UnityEngine;

public class PlanePositionTool : MonoBehaviour
{
    [Header("飞机必填")] public Transform airframe;

    [Header("轮子必填")] public Transform wheel;

    [Header("飞机主模型")] public Transform mainModel;

    [Header("飞机代号必填")] public string planeName;
    private string PlaneName
    {
        // Upper-cases and trims the code; a null planeName throws.
        get { return planeName.ToUpper().Trim(); }
    }
    [Header("飞机级别(ABCD),调整飞机大小")]
    public string LastCode;
    [Header("是否为第一次导入,第一次导入的话会读取模型提供的定位,之后再修改就不需要了,有人进行精细化调整")] 
    public bool firstImport;
}
