/*
 * Drives a set of SpeedLine objects. Awake lets the "speedlineparam" JSON override any inspector
 * default whose key is present, including whether the component is enabled. BeginSpeedLine starts
 * a coroutine that configures and launches each line in turn with a stagger. StopSpeedLine stops
 * that coroutine and clears the active flags.
 */
using UnityEngine;
using System.Collections;
using Dravinix;
using System.Collections.Generic;

public class SpeedLineManager : MonoBehaviour
{
    public SpeedLine[] lines;

    public float moveTime = 0.3f;
    public Color lineColor = Color.white;
    public float num = 1f;
    public float gene = 1f;
    public int width = 20;
    public float beginPosXMin = 20;
    public float beginPosxMax = 45;
    public float beginPosZMin = 200;
    public float beginPosZMax = 230;
    public int colorGene = 1;
    public int speed = 500;
    public float alphaRadioMax = 0.8f;
    public float alphaRadioMin = 0.6f;

    public bool isActive;//speed line manager is active

    private void Awake()
    {
        // If the parsed result is not a dictionary, the as cast yields null and every default
        // stays.
        Dictionary<string, object> dic = Dravinix.MiniJSON.Json.Deserialize(Dravinix.ConfigDataHelper.ReadFileContent("speedlineparam", true)) as Dictionary<string, object>;

        if(dic != null)
        {
            if(dic.ContainsKey("moveTime"))
                moveTime = float.Parse(dic["moveTime"].ToString());
            if(dic.ContainsKey("lineColor"))
                lineColor = dic["lineColor"].ToString().ToColor();
            if(dic.ContainsKey("num"))
                num = float.Parse(dic["num"].ToString());
            if(dic.ContainsKey("gene"))
                gene = float.Parse(dic["gene"].ToString());
            if(dic.ContainsKey("width"))
                width = int.Parse(dic["width"].ToString());
            if(dic.ContainsKey("beginPosXMin"))
                beginPosXMin = float.Parse(dic["beginPosXMin"].ToString());
            if(dic.ContainsKey("beginPosxMax"))
                beginPosxMax = float.Parse(dic["beginPosxMax"].ToString());
            if(dic.ContainsKey("beginPosZMin"))
                beginPosZMin = float.Parse(dic["beginPosZMin"].ToString());
            if(dic.ContainsKey("beginPosZMax"))
                beginPosZMax = float.Parse(dic["beginPosZMax"].ToString());
            if(dic.ContainsKey("colorGene"))
                colorGene = int.Parse(dic["colorGene"].ToString());
            if(dic.ContainsKey("speed"))
                speed = int.Parse(dic["speed"].ToString());
            if(dic.ContainsKey("alphaRadioMax"))
                alphaRadioMax = float.Parse(dic["alphaRadioMax"].ToString());
            if(dic.ContainsKey("alphaRadioMin"))
                alphaRadioMin = float.Parse(dic["alphaRadioMin"].ToString());
            // An "enabled" key can switch the component off, which makes BeginSpeedLine do
            // nothing.
            if(dic.ContainsKey("enabled"))
                enabled = bool.Parse(dic["enabled"].ToString());
        }
    }

    public void BeginSpeedLine()
    {
        if(enabled)
            StartCoroutine("Begin");
    }

    public void StopSpeedLine()
    {
        isActive = false;
        // Lines already launched only have isActive cleared; their GameObjects stay active.
        StopCoroutine("Begin");
        for(int i = 0; i < lines.Length; ++i)
        {
            lines[i].isActive = false;
        }
    }

    IEnumerator Begin()
    {
        isActive = true;
        for(int i = 0; i < lines.Length; ++i)
        {
            SpeedLine line = lines[i];
            line.gameObject.SetActive(true);
            line.isActive = true;
            line.color = lineColor;
            line.gene = gene;
            line.width = width;
            line.beginPosxMax = beginPosxMax;
            line.beginPosXMin = beginPosXMin;
            line.beginPosZMax = beginPosZMax;
            line.beginPosZMin = beginPosZMin;
            line.colorGene = colorGene;
            line.speed = speed;
            // Each line gets its own opacity factor, drawn between alphaRadioMin and
            // alphaRadioMax.
            line.alphaRadio = Random.Range(alphaRadioMin,alphaRadioMax);
            line.BeginMove(moveTime);
            // Stagger between launches: moveTime 0.3 with ten lines and num 1 waits 0.03 s each,
            // so all start within one moveTime; num stretches or shrinks that spread.
            yield return Yielders.GetWaitForSeconds(moveTime / lines.Length * num);
        }
    }
}
