// Stands in for the smaller store-bought assets src/ uses: NGaze Procedural Mesh (MeshCombiner), Simple File Browser
// (FileBrowser, answered by the host with Pick/Cancel), ArabicSupport (namespace only) and Joystick Pack (Joystick,
// whose axes the host sets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace NGaze.ProceduralMesh
{
    /// <summary>Combines the meshes under its object: the object gets one MeshFilter/MeshRenderer with the children's
    /// materials, and (DestroyCombinedChildren) the combined children are destroyed. No geometry is built.</summary>
    public class MeshCombiner : MonoBehaviour
    {
        public bool CreateMultiMaterialMesh;
        public bool CombineInactiveChildren;
        public bool DeactivateCombinedChildren = true;
        public bool DestroyCombinedChildren;
        public int TimesCombined;

        public void CombineMeshes(bool showCreatedMeshInfo)
        {
            var parts = GetComponentsInChildren<MeshRenderer>(CombineInactiveChildren).Where(r => r.gameObject != gameObject).ToList();
            if (parts.Count == 0) return;
            var filter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
            filter.sharedMesh = new Mesh { name = name + "_Combined" };
            var mats = parts.SelectMany(r => r.sharedMaterials).Where(m => m != null).Distinct().ToArray();
            var renderer = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = CreateMultiMaterialMesh ? mats : mats.Take(1).ToArray();
            foreach (var r in parts)
            {
                if (DestroyCombinedChildren) Destroy(r.gameObject);
                else if (DeactivateCombinedChildren) r.gameObject.SetActive(false);
            }
            TimesCombined++;
            if (showCreatedMeshInfo) Debug.Log($"{name}: combined {parts.Count} meshes");
        }
    }
}

namespace NGaze.ProceduralMesh.Unity.Extension
{
    // src/ imports this namespace but uses nothing from it.
    internal static class Placeholder { }
}

namespace ArabicSupport
{
    // src/ imports this namespace but uses nothing from it.
    internal static class Placeholder { }
}

namespace SimpleFileBrowser
{
    /// <summary>The file dialog: ShowLoadDialog keeps its callbacks until the host answers with Pick(path) or Cancel().</summary>
    public class FileBrowser : MonoBehaviour
    {
        public enum PickMode { Files = 0, Folders = 1, FilesAndFolders = 2 }
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();
        public struct Filter
        {
            public readonly string name;
            public readonly string[] extensions;
            public Filter(string name, string extension) { this.name = name; extensions = new[] { extension }; }
            public Filter(string name, params string[] extensions) { this.name = name; this.extensions = extensions; }
            public override string ToString() => $"{name} ({string.Join(", ", extensions)})";
        }

        static OnSuccess success;
        static OnCancel cancel;
        public static bool IsOpen { get; private set; }
        public static bool ShowAllFilesFilter { get; private set; } = true;
        public static Filter[] Filters { get; private set; } = new Filter[0];
        public static string Title { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters) { ShowAllFilesFilter = showAllFilesFilter; Filters = filters ?? new Filter[0]; }
        public static void SetFilters(bool showAllFilesFilter, IEnumerable<Filter> filters) => SetFilters(showAllFilesFilter, filters?.ToArray());
        public static void SetFilters(bool showAllFilesFilter, params string[] filters) => SetFilters(showAllFilesFilter, filters.Select(f => new Filter(f, f)).ToArray());

        /// <summary>false (nothing shown) when a dialog is already open.</summary>
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            if (IsOpen) return false;
            success = onSuccess; cancel = onCancel; Title = title; IsOpen = true;
            return true;
        }
        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
            => ShowLoadDialog(onSuccess, onCancel, pickMode, allowMultiSelection, initialPath, initialFilename, title, saveButtonText);
        public static void HideDialog(bool invokeCancelCallback = false) { if (invokeCancelCallback) Cancel(); else { IsOpen = false; success = null; cancel = null; } }

        /// <summary>Host: answers the open dialog with this path (calls onSuccess).</summary>
        public static void Pick(string path)
        {
            if (!IsOpen) { Debug.LogWarning("FileBrowser: no dialog is open"); return; }
            var s = success; IsOpen = false; success = null; cancel = null;
            s?.Invoke(new[] { Path.GetFullPath(path) });
        }
        /// <summary>Host: cancels the open dialog (calls onCancel).</summary>
        public static void Cancel()
        {
            if (!IsOpen) return;
            var c = cancel; IsOpen = false; success = null; cancel = null;
            c?.Invoke();
        }
    }
}

/// <summary>On-screen joystick; the host sets its axes.</summary>
public class Joystick : MonoBehaviour
{
    public float Horizontal { get; set; }
    public float Vertical { get; set; }
    public Vector2 Direction => new Vector2(Horizontal, Vertical);
    public float HandleRange { get; set; } = 1f;
    public float DeadZone { get; set; }
}
