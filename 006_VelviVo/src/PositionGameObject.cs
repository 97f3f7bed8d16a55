/*
 * Editor tool that moves this object's marker children onto matching markers in an Airframe model,
 * then sets materials and tailpipe references on the airframe's children. PositionPlane, run from
 * the context menu, handles TL, TR, ML0, MR0, ML1 and MR1. For each marker found on the airframe
 * it copies the world position to the same-named child here, and for TL and TR also to the red and
 * green wing lights. It then destroys that airframe marker, or logs an error if the marker is
 * missing. Last it runs AddOther and renames the airframe object to Airframe.
 */
using UnityEngine;

public class PositionGameObject : MonoBehaviour
{
    public GameObject Airframe;
    public Material lzMat;
    public Material planeMat;

    [ContextMenu("PositionPlane")]
    public void PositionPlane()
    {
        if (Airframe != null)
        {
            // Find with a plain name only looks at direct children, so the markers must sit right
            // under the airframe root.
            Transform p1 = Airframe.transform.Find("TL");
            Transform p2 = Airframe.transform.Find("TR");
            Transform p5 = Airframe.transform.Find("ML0");
            Transform p6 = Airframe.transform.Find("MR0");
            Transform p7 = Airframe.transform.Find("ML1");
            Transform p8 = Airframe.transform.Find("MR1");

            if (p1 != null)
            {
                // The same-named child must exist under this object; if Find returns null, setting
                // its position throws.
                transform.Find("TL").position = p1.position;
                transform.Find("wingLightRed").position = p1.position;
                // The marker is destroyed, so a second run finds none and logs all six errors.
                DestroyImmediate(p1.gameObject);
            }
            else
            {
                Debug.LogError("TL is null");
            }

            if (p2 != null)
            {
                transform.Find("TR").position = p2.position;
                transform.Find("wingLightGreen").position = p2.position;
                DestroyImmediate(p2.gameObject);
            }
            else
            {
                Debug.LogError("TR is null");
            }

            if (p5 != null)
            {
                transform.Find("ML0").position = p5.position;
                DestroyImmediate(p5.gameObject);
            }
            else
            {
                Debug.LogError("ML0 is null");
            }

            if (p6 != null)
            {
                transform.Find("MR0").position = p6.position;
                DestroyImmediate(p6.gameObject);
            }
            else
            {
                Debug.LogError("MR0 is null");
            }

            if (p7 != null)
            {
                transform.Find("ML1").position = p7.position;
                DestroyImmediate(p7.gameObject);
            }
            else
            {
                Debug.LogError("ML1 is null");
            }

            if (p8 != null)
            {
                transform.Find("MR1").position = p8.position;
                DestroyImmediate(p8.gameObject);
            }
            else
            {
                Debug.LogError("MR1 is null");
            }

            // Runs after the markers are gone, so it only sees the remaining airframe children.
            AddOther();

            Airframe.name = "Airframe";
        }
    }

    public void AddOther()
    {
        // Nothing is destroyed in this loop, so child indices stay stable.
        for (int i = 0; i < Airframe.transform.childCount; i++)
        {
            Transform child = Airframe.transform.GetChild(i);

            string childName = child.gameObject.name;
            // Case-insensitive LZ prefix: the child's own MeshRenderer gets lzMat, and no other
            // checks run for it.
            if (childName.StartsWith("LZ", System.StringComparison.OrdinalIgnoreCase))
            {
                child.GetComponent<MeshRenderer>().material = lzMat;
                continue;
            }

            // Case-sensitive match. The material goes on the child's own renderer, or else on its
            // first child's. There is no continue, so a name that also contains VN goes on to the
            // tailpipe step.
            if (childName.Contains("Tail") || childName.Contains("Wing"))
            {
                if (child.GetComponent<MeshRenderer>() != null)
                {
                    child.GetComponent<MeshRenderer>().material = planeMat;
                }
                else
                {
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
            }

            // One TailpipeControl is added to the airframe and reused. The slot is picked by the
            // first substring that matches, in order L1, L2, L3, R1, R2, R3, then a bare 1, 2 or 3
            // for the left slots. For example, VN_R2 fills r2, VN2 fills l2 and VN_L12 fills l1. A
            // name with no digit assigns nothing.
            if (childName.Contains("VN") || childName.Contains("VN"))
            {
                TailpipeControl tailpipeControl = Airframe.GetComponent<TailpipeControl>();
                if (tailpipeControl == null)
                {
                    tailpipeControl = Airframe.AddComponent<TailpipeControl>();
                }
                if (childName.Contains("L1"))
                {
                    tailpipeControl.l1 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("L2"))
                {
                    tailpipeControl.l2 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("L3"))
                {
                    tailpipeControl.l3 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("R1"))
                {
                    tailpipeControl.r1 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("R2"))
                {
                    tailpipeControl.r2 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("R3"))
                {
                    tailpipeControl.r3 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("1"))
                {
                    tailpipeControl.l1 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("2"))
                {
                    tailpipeControl.l2 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                else if (childName.Contains("3"))
                {
                    tailpipeControl.l3 = child.GetChild(0);
                    child.GetChild(0).GetComponent<MeshRenderer>().material = planeMat;
                }
                continue;
            }
        }
    }
}
