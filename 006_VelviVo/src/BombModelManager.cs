/*
 * Shows one bomb model among this object's children by name. In the editor, OnValidate rebuilds
 * two parallel arrays from the children: the models and their names. SetBombModel then activates
 * only the child whose name matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 炸弹模型管理
/// </summary>
public class BombModelManager : MonoBehaviour
{
    private const int BombCount = 4;

    public GameObject[] BombModels = new GameObject[BombCount];
    public string[] BombNames = new string[BombCount];

    /// <summary>
    /// 设置炸弹模型
    /// </summary>
    public void SetBombModel(string bombName)
    {
        for (int i = 0; i < BombNames.Length; i++)
        {
            // Index i of BombNames pairs with index i of BombModels, so a name that matches no
            // entry hides every model.
            BombModels[i].SetActive(BombNames[i] == bombName);
        }
    }

    //检查子节点下炸弹个数
    private void OnValidate()
    {
        List<GameObject> bombModel = new List<GameObject>(BombCount);
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.StartsWith("B"))
                if (child.GetComponent<ParticleSystem>() == null)
                    bombModel.Add(child.gameObject);
        }

        BombModels = bombModel.ToArray();
        BombNames = new string[BombModels.Length];
        for (int i = 0; i < BombModels.Length; i++)
        {
            BombNames[i] = BombModels[i].name;
        }
    }
}
