// The game's own table of textures' original sizes (a config asset), looked up by texture path.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class TextureOriginalSizeData : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string Path;
            public Vector2 Size;
        }

        public List<Entry> Entries = new List<Entry>();
        Dictionary<string, Vector2> _byPath;

        public Vector2 GetSize(string path)
        {
            // The map is built lazily and rebuilt whenever the entry count changes. Editing an
            // entry in place keeps the old map, and with duplicate paths the last entry wins.
            if (_byPath == null || _byPath.Count != Entries.Count)
            {
                _byPath = new Dictionary<string, Vector2>();
                foreach (var entry in Entries) if (entry != null && entry.Path != null) _byPath[entry.Path] = entry.Size;
            }
            // A null or unknown path gives Vector2.zero.
            return path != null && _byPath.TryGetValue(path, out var size) ? size : Vector2.zero;
        }
    }
}
