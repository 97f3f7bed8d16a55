/*
 * On Start, finds the active scene's name in a fixed list and applies that slot's lightmap index
 * and scale-offset to the MeshRenderer.
 */
#region Directives

using UnityEngine;
using UnityEngine.SceneManagement;

#endregion

[RequireComponent(typeof(MeshRenderer))]
public class LightmapObject : MonoBehaviour
{
    #region Fields, Properties and Indexers

    /// <summary>
    /// The position of each name is the index into LightmapDatas, so the two arrays must keep the
    /// same order.
    /// </summary>
    private static string[] Scenes = new string[]
    {
        "非洲", "法国", "俄罗斯",
        "太平洋", "瓜岛", "雪原",
        "戈壁", "火车站"
    };

    public MeshRenderer MeshRenderer;
    public LightmapData[] LightmapDatas = new LightmapData[8];

    #endregion

    #region Methods

    private void Start()
    {
        var sceneName = SceneManager.GetActiveScene().name;
        var index = System.Array.IndexOf(Scenes, sceneName);

        // If the scene is not listed, the renderer keeps its existing lightmap settings.
        if (index >= 0)
        {
            MeshRenderer.lightmapIndex = LightmapDatas[index].LightmapIndex;
            MeshRenderer.lightmapScaleOffset = LightmapDatas[index].LightmapOffset;
        }
    }

    #endregion
}
