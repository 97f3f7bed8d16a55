#pragma warning disable 0219
#pragma warning disable 0105
using Dravinix;
using UnityEngine.TextCore;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
internal partial class UnitySourceGeneratedAssemblyMonoScriptTypes_v1
{
    private struct MonoScriptData
    {
        public byte[] FilePathsData;
        public byte[] TypesData;
        public int TotalTypes;
        public int TotalFiles;
        public bool IsEditorOnly;
    }
}
