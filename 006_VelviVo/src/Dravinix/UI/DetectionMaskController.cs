/*
 * Drives a full-image shader mask that cuts rectangular holes over up to 20 UI targets and shows
 * it for DurationTime seconds. SetTargets pushes new hole data, enables the image and restarts a
 * timer that hides it. While the mask is visible, LateUpdate recomputes hole positions every frame
 * so the holes follow moving targets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.UI
{
    [RequireComponent(typeof(Image))]
    public class DetectionMaskController : MonoBehaviour
    {
        public float DurationTime = 2;

        private Image image;

        private List<RectTransform> targets = new List<RectTransform>();

        private bool HoldOn { get; set; }

        private void Awake()
        {
            image = GetComponent<Image>();
            image.raycastTarget = false;

            // A copy of the loaded material is used, so each controller's hole arrays don't alter
            // the shared asset.
            image.material = Instantiate((Material)Loader.MaterialLoader("TransparentWarningMask"));
            UpdateShaderData();
        }

        public void SetTargets(List<RectTransform> uiTargets)
        {
            targets = uiTargets;
            UpdateShaderData();
        }

        private void UpdateShaderData()
        {
            if (!UpdateData())
            {
                return;
            }

            image.enabled = true;

            CancelInvoke("SetImageDisable");
            Invoke("SetImageDisable", DurationTime);
            HoldOn = true;
        }

        private void LateUpdate()
        {
            if (HoldOn)
            {
                UpdateData();
            }
        }

        private bool UpdateData()
        {
            if (null == image.material)
            {
                return false;
            }

            // Targets past the 20th are ignored. With none, the mask is hidden at once and
            // UpdateShaderData does not start the timer.
            int count = Mathf.Min(targets.Count, 20);

            if (count <= 0)
            {
                SetImageDisable();
                return false;
            }


            // Both arrays are always 20 long, so every SetVectorArray call passes the same size.
            // Slots for null targets stay zero, but those targets are still counted in _HoleCount.
            Vector4[] targetCenters = new Vector4[20];
            Vector4[] targetSizes = new Vector4[20];

            for (int i = 0; i < count; i++)
            {
                RectTransform target = targets[i];
                if (null != target)
                {
                    Vector3 worldCenter = target.TransformPoint(target.rect.center);
                    Vector3 centerLocalPos = image.rectTransform.InverseTransformPoint(worldCenter);

                    // Sizes are half extents: a 200×100 target gives (100,50).
                    Vector2 realSize = target.rect.size * 0.5f;

                    targetCenters[i] = new Vector4(centerLocalPos.x, centerLocalPos.y, 0, 0);
                    targetSizes[i] = new Vector4(realSize.x, realSize.y, 0, 0);
                }
            }
            image.material.SetFloat("_HoleCount", count);
            image.material.SetVectorArray("_HoleCenters", targetCenters);
            image.material.SetVectorArray("_HoleSizes", targetSizes);
            return true;
        }

        private void SetImageDisable()
        {
            image.enabled = false;
            HoldOn = false;
        }
    }
}
