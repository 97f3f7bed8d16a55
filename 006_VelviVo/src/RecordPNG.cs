/*
 * Saves a transparent-background PNG of each object in gos. The Start coroutine shows the objects
 * one at a time and raises the record flag; OnPostRender then reads that frame, trims it with
 * TrimAlpha and writes it under PlanePNGs/ using the object's name. Unity calls OnPostRender only
 * on scripts attached to a camera.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RecordPNG : MonoBehaviour
{
    public List<GameObject> gos = new List<GameObject>();
    bool record;
    GameObject currentgo;
    private const string dir = "PlanePNGs/";
    void Awake()
    {
        // This fixes the game-time step at 1/25 s per frame, however long each capture takes.
        Time.captureFramerate = 25;
    }
    [ContextMenu("GetPlanes")]
    public void GetPlanes()
    {
        // Replaces gos with the direct children of the scene object named Planes.
        var planes = GameObject.Find("Planes");
        gos.Clear();
        for (int i = 0; i < planes.transform.childCount; i++)
        {
            gos.Add(planes.transform.GetChild(i).gameObject);
        }
    }
    IEnumerator Start()
    {
        yield return Yielders.EndOfFrame;
        for (int i = 0; i < gos.Count; ++i)
        {
            if (currentgo != null)
            {
                currentgo.SetActive(false);
            }
            currentgo = gos[i];
            if (currentgo != null)
            {
                record = true;
                currentgo.SetActive(true);
                // Yielding lets a frame render while this object is active, so OnPostRender
                // captures it before the next object replaces it.
                yield return Yielders.EndOfFrame;
                yield return null;
            }
        }
    }
    void OnPostRender()
    {
        if (record)
        {
            Texture2D t2D = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            t2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            t2D.Apply();
            t2D = TrimAlpha(t2D);
            if (t2D != null)
            {
                byte[] pngData = t2D.EncodeToPNG();
                if (currentgo != null)
                {
                    string filename = currentgo.name + ".png";
                    // The path is relative to the working directory, and the PlanePNGs folder must
                    // already exist.
                    File.WriteAllBytes(dir + filename, pngData);
                }
            }
            // The flag is cleared even when nothing was written, so each activation yields at most
            // one capture.
            record = false;
        }
    }

    /// <summary>
    /// 裁剪一个贴图上四周的透明部分
    /// </summary>
    /// <param name="oldTex"></param>
    /// <returns></returns>
    public static Texture2D TrimAlpha(Texture2D oldTex)
    {
        Color32[] cols = oldTex.GetPixels32();
        int minX = oldTex.width;
        int maxX = 0;
        int minY = oldTex.height;
        int maxY = 0;
        int width = oldTex.width;
        int height = oldTex.height;
        for (int y = 0, len = height; y < len; y++)
        {
            for (int x = 0, subLen = width; x < subLen; x++)
            {
                // Pixels are row-major from the bottom row, so the index is y * width + x; any
                // nonzero alpha widens the bounding box.
                if (cols[y * subLen + x].a != 0)
                {
                    if (y < minY)
                    {
                        minY = y;
                    }

                    if (y > maxY)
                    {
                        maxY = y;
                    }

                    if (x < minX)
                    {
                        minX = x;
                    }

                    if (x > maxX)
                    {
                        maxX = x;
                    }
                }
            }
        }
        // With no opaque pixel the bounds stay inverted: width 100 gives 0 - 100 + 1 = -99, and
        // null is returned. A box from x 10 to 89 gives a width of 80.
        int newWidth = maxX - minX + 1;
        int newHeight = maxY - minY + 1;
        if (newWidth > 0 && newHeight > 0)
        {
            if (newWidth == width && newHeight == height)
            {
                return oldTex;
            }
            Color32[] newCols = new Color32[newWidth * newHeight];
            for (int imgY = 0; imgY < newHeight; imgY++)
            {
                for (int imgX = 0; imgX < newWidth; imgX++)
                {
                    var lineStartPos = imgY * newWidth;
                    int newColIndex = lineStartPos + imgX;
                    var orgStartPos = (minY + imgY) * width;
                    int orgColIndex = orgStartPos + (minX + imgX);
                    newCols[newColIndex] = cols[orgColIndex];
                }
            }
            Texture2D newTex = new Texture2D(newWidth, newHeight);
            newTex.SetPixels32(newCols);
            newTex.Apply();
            return newTex;
        }
        else
        {
            return null;
        }
    }
}
