/*
 * Keeps a flag's screen label over its flag. InitTarget stores the flag and its transform. Each
 * UpdateTargetRect call then projects the flag into UI space and picks the title by whether the
 * flag's renderer object is active.
 */
using Dravinix;
using ScriptableConfig;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix
{
    public class FlagTargetRect : MonoBehaviour
    {
        private static Vector3 InvisiablePos = TargetRect.InvisiablePos;

        private Transform _targetTransform;
        private FlagHierarchyKeeper flagHierarchyKeeper;

        public Text TitleText;

        public void InitTarget(FlagHierarchyKeeper _flagHierarchyKeeper)
        {
            flagHierarchyKeeper = _flagHierarchyKeeper;
            transform.localScale = Vector3.one;
            _targetTransform = flagHierarchyKeeper.transform;
        }

        /// <summary>
        /// Parks the label at InvisiablePos when the flag or the camera is missing, or when the
        /// flag is behind the camera (screen z not positive). In those cases the title is left
        /// unchanged, because the text is set only after the label has been placed.
        /// </summary>
        public void UpdateTargetRect()
        {
            if (flagHierarchyKeeper == null || _targetTransform == null)
            {
                transform.position = InvisiablePos;
                return;
            }
            if (CameraManager.Inst.CurrentCamera != null)
            {
                var screenPos = CameraManager.Inst.CurrentCamera.WorldToScreenPoint(_targetTransform.position);
                if (screenPos.z > 0)
                {
                    transform.localPosition = ScreenHelper.Inst.ScreenToUISpace(screenPos);
                }
                else
                {
                    transform.position = InvisiablePos;
                    return;
                }

            }
            else
            {
                transform.position = InvisiablePos;
                return;
            }
            
            if (flagHierarchyKeeper.Renderer.gameObject.activeSelf)
            {
                TitleText.text = LanguageManager.GetValue("Target");
            }
            else
            {
                TitleText.text = LanguageManager.GetValue("EtcUnitGenerating");
            }
        }
    }
}
