/*
 * Subclasses Unity's UI RawImage and adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomUI
{
    public class CustomRawImage : RawImage
    {
    }
}
