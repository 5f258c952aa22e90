// Stand-in for the Unity engine's global rendering state and helpers: RenderSettings, lightmaps, Graphics, Gizmos, layers, Plane and the cache; nothing is drawn, values set are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
        public Texture2D lightmapDir { get; set; }
        public Texture2D shadowMask { get; set; }
    }

    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.CombinedDirectional;
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    /// <summary>Draws nothing: a blit copies nothing, as no pixels are kept.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    /// <summary>Scene-view helpers: nothing is drawn; the colour and matrix are kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    /// <summary>Layers by name: Unity's built-in ones, and each other name the game asks for gets the next free user layer (the project's layer list is not here).</summary>
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }

        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int v) { return new LayerMask { mask = v }; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? string.Empty : string.Empty; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
            {
                int i = Array.IndexOf(names, layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++) if (names[i] == null) { names[i] = layerName; return i; }
                return -1;
            }
        }
        /// <summary>
        /// A name that has not been seen before is given a user layer by NameToLayer, so it adds a
        /// bit to the mask. For example, GetMask("Player") when no user layer is taken yet gives
        /// layer 8, so the mask is 256. Unity gives 0 for an undefined name.
        /// </summary>
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    /// <summary>A plane in 3D: normal and distance from the origin, as Unity's.</summary>
    [Serializable]
    public struct Plane
    {
        Vector3 n;
        float d;
        public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; d = -Vector3.Dot(n, inPoint); }
        public Plane(Vector3 inNormal, float distance) { n = inNormal.normalized; d = distance; }
        public Plane(Vector3 a, Vector3 b, Vector3 c) { n = Vector3.Cross(b - a, c - a).normalized; d = -Vector3.Dot(n, a); }
        public Vector3 normal { get { return n; } set { n = value; } }
        public float distance { get { return d; } set { d = value; } }
        public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(n, p) + d; }
        public bool GetSide(Vector3 p) { return GetDistanceToPoint(p) > 0f; }
        public bool SameSide(Vector3 a, Vector3 b) { return GetSide(a) == GetSide(b); }
        public Vector3 ClosestPointOnPlane(Vector3 p) { return p - n * GetDistanceToPoint(p); }
        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { this = new Plane(inNormal, inPoint); }
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, n);
            float ndot = -Vector3.Dot(ray.origin, n) - d;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    /// <summary>The asset-bundle cache: nothing is downloaded here, so it is always empty.</summary>
    public static class Caching
    {
        public static bool ClearCache() { return true; }
        public static bool ready { get { return true; } }
        public static bool compressionEnabled { get; set; } = true;
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>The game's files name this namespace only in `using`.</summary>
    internal static class RenderingNamespace { }
}
