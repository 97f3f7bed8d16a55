// The garage scene, Level2_3D, as the scene holds it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        // The garage scene (loaded additively after login): its UI root, map canvas, Level2 with the mail handler,
        // and the hangar (Han) with the parts its scene data points to.
        static void BuildLevel2(Scene scene)
        {
            var uiParent = BuildCommon();
            var mapCanvas = new GameObject("MapCanvas", typeof(RectTransform), typeof(Canvas));
            var han = new GameObject("Han");
            han.SetActive(false);
            var hangar = AddGameComponent(han, "Han");
            if (hangar != null) FillSerializedFields(hangar, 1);
            han.SetActive(true);
            var level2 = new GameObject("Level2");
            level2.SetActive(false);
            var component = AddGameComponent(level2, "Level2");
            SetField(component, "UIParent", uiParent);
            SetField(component, "MapCanvas", mapCanvas.transform);
            SetField(component, "UICanvas", uiParent.GetComponent<Canvas>());
            var mailHolder = new GameObject("MailHandler (prefab)");
            mailHolder.SetActive(false);
            var mail = AddGameComponent(Child(mailHolder.transform, "MailHandler"), "Dravinix.MailHandler");
            if (mail != null) FillSerializedFields(mail, 1);
            SetField(component, "MailHandler", mail);
            level2.SetActive(true);
        }
    }
}
