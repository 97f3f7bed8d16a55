/*
 * Stores one language's translation pairs in a Unity asset made from the Create menu, serialized
 * but hidden in the inspector.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [Serializable]
    public class LanguageDictionary : SerializableDictionary<string, string>
    {

    }

    [CreateAssetMenu(fileName = "Language.asset", menuName = "Language", order = 1100)]
    public class Language : ScriptableObject
    {
        [HideInInspector] 
        public LanguageDictionary Dict = new LanguageDictionary();
    }
}
