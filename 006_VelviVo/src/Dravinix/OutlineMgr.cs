/*
 * Draws region borders as LineRenderer children named by line id. A line id is two region ids
 * (smaller first, four digits each) plus "_n", and 9999 as the second id marks a single region's
 * outer border. InitOutLine indexes the children by name. RefreshOutlineData classifies each line
 * against the player's team, and RefreshOutline styles every classified line for the current line
 * level. The editor buttons build the children from EdgeDataAsset and preview them using the test
 * territory lists.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Dravinix.WPMFPP;
using System;

namespace Dravinix
{
/// <summary>
/// 绘制边界线
/// </summary>
public class OutlineMgr : MonoSingleton<OutlineMgr> {
    public Material dashEdgeMat;
    public Material defaultMat;
    public EdgeDataAsset Asset;
    /// <summary>
    /// Line id to status: 0 means both sides have the same owner (dashed), 1 means it borders the
    /// player's territory, and -1 means any other line.
    /// </summary>
    public Dictionary<string, int> edgeInfo = new Dictionary<string, int>();

    public Dictionary<string, LineRenderer> lineDic = new Dictionary<string, LineRenderer>(360);
    List<string> _adjacent = new List<string>();
    [InspectorReadOnly]
    public int curLineLev = 2;
    public int CurLineLev {
        get { return curLineLev; }
        private set { curLineLev = value; }
    }

    static readonly int _dottedShader = Shader.PropertyToID("_MainTex"); 
    /// <summary>
    /// Levels 3 and 4 have width 0, so borders vanish at those levels.
    /// </summary>
    public float[] lineWidth    = new float[5] { 0.02f, 0.03f, 0.04f, 0f, 0f };
    public Vector2[] dottedScale = new Vector2[3] { new Vector2(0.25f, 0.01f), new Vector2(0.2f, 0.1f), new Vector2(0.15f, 0.01f) };

    public Color dashedEdgeColor=new Color32(0,0,0,150);
    public Color otherEdgeColor = new Color32(0, 0, 0, 150);
    public Color ownEdgeColor = new Color32(230, 230, 230, 205);

     public void InitOutLine()
    {
        lineDic.Clear();
        var lines		= transform.GetComponentsInChildren<LineRenderer>();
        var lc			= lines.Length;
        for (int i = 0; i < lc; i++)
        {
            // Children with the same name overwrite each other, and the last one wins.
            lineDic[lines[i].name] = lines[i];
        }
    }

    public void RefreshOutline(bool refreshData = false, int tgtLineLev = -1)
    {
        if (refreshData) {
            RefreshOutlineData();
        }
        // -1 keeps the current level.
        CurLineLev      = tgtLineLev == -1 ? this.CurLineLev : tgtLineLev;
        foreach (var item in edgeInfo)
        {
            DrawOutLine(item.Key, item.Value);
        }
    }

    public bool HaveNeighbour(int regionId, List<int> regions)
    {
        string edge     = string.Empty;
        for (int i = 0, max = regions.Count; i < max; i++)
        {
            // Builds an id by concatenating the smaller id first, e.g. 1203 and 1010 give
            // "10101203", and checks only its "_0" segment.
            edge        = regionId > regions[i] ? regions[i].ToString() + regionId.ToString() : regionId.ToString() + regions[i].ToString();
            if (lineDic.ContainsKey(edge + "_0"))
            {
                return true;
            }
        }
        return false;
    }

    public void RefreshOutlineData() 
    {
        int myTeam      = Singleton<UserProfile>.Inst.TeamId;
        foreach (var key in lineDic.Keys) {
            // Requires the first eight characters of each name to be two numeric four-digit ids;
            // otherwise int.Parse throws.
            int a       = int.Parse(key.Substring(0, 4));
            int b       = int.Parse(key.Substring(4, 4));

            if (b == 9999) {
                edgeInfo[key] = ProfileMgr.TerritoryProfile.IsOwnTerritory(a, myTeam) ? 1 : -1;
            }
            else { 
                bool sameTeam = ProfileMgr.TerritoryProfile.IsSameTeam(out int[] regions, new int[] { a, b });

                // Different owners count as 1 only when the player has a team (non-zero) and that
                // team is in the array IsSameTeam returns.
                edgeInfo[key] = sameTeam ? 0 : myTeam != 0 && regions.Contains(myTeam) ? 1 : -1;
            }
        }
    }

    public void DrawOutLine(string lineId, int lineStatus)
    {
        // Dash tiling is updated only up to criticalLev, which must keep the index below
        // dottedScale's three entries.
        if (this.CurLineLev <= MonoSingleton<MapMgr>.Inst.Interaction.criticalLev)
        {
            dashEdgeMat.SetTextureScale(_dottedShader, dottedScale[this.CurLineLev]);
        }

        AnimationCurve curve = AnimationCurve.Linear(0, lineWidth[CurLineLev], 1, lineWidth[CurLineLev]);

        // Lines without point data are skipped, and lineId must also be in lineDic for the lookup
        // below to succeed.
        if (Asset.pointsIndex.ContainsKey(lineId) && Asset.pointsIndex[lineId] != null)
        {
            GetLinRender(lineId, lineStatus, curve);
        }
    }

    LineRenderer GetLinRender(string lineId, int lineStatus, AnimationCurve curve)
    {
        LineRenderer line = lineDic[lineId];
        // Dashed lines sort at 25, other borders at 26 and own borders at 27, so the player's
        // borders draw on top.
        line.material = lineStatus == 0 ? dashEdgeMat : defaultMat;
        var newColor = lineStatus == 1 ? ownEdgeColor : lineStatus == 0 ? dashedEdgeColor : otherEdgeColor;
        line.startColor = line.endColor = newColor;
        line.useWorldSpace = false;
        line.widthCurve = curve;
        line.sortingOrder = lineStatus == -1 ? 26:lineStatus ==0?25:27;

        return line;
    }



#region 一次性工具函数

    protected override void Construct()
    {
        
    }

    protected override void Release()
    {
        
    }

    [InspectorButton("清理所有子物体")]
    public void CleanAllChild() {
        // Always removes child 0, because each DestroyImmediate shifts the remaining children
        // down.
        int count = transform.childCount;
        for (int i = 0; i < count; i++) {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    void CreateAllOutline() {
        if (Asset.pointsIndex == null) {
            return;
        }
        foreach (var item in Asset.pointsIndex)
        {
            string name = item.Key;
            List<int> points = item.Value;

            // Each child is named with its line id so InitOutLine and TestOutline can find it; its
            // points are indexes into Asset.points.
            GameObject child = new GameObject(name);
            LineRenderer line = child.AddComponent<LineRenderer>();
            child.transform.SetParent(transform);
            child.transform.localScale = Vector3.one;
            child.transform.localPosition = Vector3.zero;

            line.textureMode = LineTextureMode.Tile;

            int count = points.Count;
            line.positionCount = count;
            for (int i = 0; i < count; i++) {
                line.SetPosition(i, Asset.points[points[i]]);
            }
        }
    }

    [InspectorButton("预览边界")]
    public void TestOutline()
    {
        edgeInfo.Clear();
        var territorys = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
        _adjacent.Clear();

        // Each shared edge can have up to ten segments, "_0" to "_9". _adjacent stops an edge from
        // being processed again from the neighbour's side.
        foreach (var origin in territorys) {
            if (Asset.neighborDic.ContainsKey(origin.ToString()))
            {
                foreach (var neighbor in Asset.neighborDic[origin.ToString()])
                {
                    int a = Mathf.Min(origin, neighbor);
                    int b = Mathf.Max(origin, neighbor);
                    var edge = (a * 10000 + b).ToString();


                    for (int i = 0; i < 10; i++)
                    {
                        string lineId = edge + "_" + i;
                        if (!_adjacent.Contains(lineId) && Asset.pointsIndex.ContainsKey(lineId))
                        {
                            _adjacent.Add(lineId);
                            int lineStatus;
                            // Both sides in the same test list give 0, exactly one side owned
                            // gives 1, and anything else gives -1.
                            if (ownTestTerritory.Contains(a) && ownTestTerritory.Contains(b) ||
                                otherTestTerritory.Contains(a) && otherTestTerritory.Contains(b))
                                lineStatus = 0;
                            else if (ownTestTerritory.Contains(a) || ownTestTerritory.Contains(b))
                                lineStatus = 1;
                            else
                                lineStatus = -1;

                            edgeInfo[lineId] = lineStatus;
                        }
                    }
                }
            }

            int status = ownTestTerritory.Contains(origin) ? 1 : -1;

            // 单独绘制边界线
            for (int i = 0; i < 10; i++)
            {
                string lineId = origin.ToString() + "9999" + "_" + i;
                if (!Asset.pointsIndex.ContainsKey(lineId))
                    break;
                edgeInfo[lineId] = status;
            }
        }

        // Rebuilds the children and reindexes them the same way InitOutLine does, then draws at
        // curLineLev.
        CreateAllOutline();
        lineDic.Clear();
        var lines = transform.GetComponentsInChildren<LineRenderer>();
        var lc = lines.Length;

        for (int i = 0; i < lc; i++)
        {
            lineDic[lines[i].name] = lines[i];
        }
        RefreshOutline(tgtLineLev: curLineLev);
    }

    public int[] ownTestTerritory;
    public int[] otherTestTerritory;

    [InspectorButton("Create")]
    public void GeneralOutline()
    {
        CreateAllOutline();

        foreach (Transform loopVar in transform)
        {
            LineRenderer line = loopVar.GetComponent<LineRenderer>();
            if (line == null)
            {
                continue;
            }

            // Gives every line the level-0 width, the other-edge color and sorting order 26,
            // whatever its ownership.
            line.material = defaultMat;
            var endColor = otherEdgeColor;
            line.startColor = line.endColor = endColor;
            line.useWorldSpace = false;
            line.widthCurve = AnimationCurve.Linear(0, lineWidth[0], 1, lineWidth[0]);
            line.sortingOrder = 26;
        }
    }
#endregion

}
}
