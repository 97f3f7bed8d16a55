/*
 * Subclasses Unity's UI Image and adds no members of its own.
 */
using UnityEngine.UI;
using UnityEngine;

namespace CustomUI
{
    public class CustomImage : Image
    {
    }
}
