/*
 * Shows one missile model among this object's children by name. OnValidate collects children whose
 * names start with M and that carry no MissileBoxCollider into parallel arrays of models and
 * names. SetMissileModel activates only the matching one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;


/// <summary>
/// 导弹模型管理
/// </summary>
public class MissileModelManager : MonoBehaviour
{
    private const int MissileCount = 14;

    public GameObject[] MissileModels = new GameObject[MissileCount];

    [HideInInspector] public string[] MissileNames = new string[MissileCount];

    /// <summary>
    /// 设置导弹模型
    /// </summary>
    public void SetMissileModel(string missileName)
    {
        for (int i = 0; i < MissileNames.Length; i++)
        {
            // Names and models share indices, so a name that matches nothing hides every model.
            MissileModels[i].SetActive(MissileNames[i] == missileName);
        }
    }

    //检查Missileset下导弹个数
    private void OnValidate()
    {
        List<GameObject> missileModel = new List<GameObject>(MissileCount);
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.StartsWith("M"))
            {
                if (!child.GetComponent<MissileBoxCollider>()) //排除id7隐形模型上的碰撞模型
                    missileModel.Add(child.gameObject);
            }
        }

        // The array length follows the number of matching children, not MissileCount.
        MissileModels = missileModel.ToArray();
        MissileNames = new string[MissileModels.Length];
        for (int i = 0; i < MissileModels.Length; i++)
        {
            MissileNames[i] = MissileModels[i].name;
        }
    }
}
