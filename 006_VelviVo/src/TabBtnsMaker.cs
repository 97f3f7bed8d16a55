/*
 * Holds inspector data only: a prefab, tab names, and active and inactive tab sizes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabBtnsMaker : MonoBehaviour
{
    public GameObject Prefab;
    public List<string> Btns = new List<string> {"Setting", "News", "More"};
    public Vector2 ActiveSize=new Vector2(340,90);
    public Vector2 DeactiveSize=new Vector2(340,72);
}
