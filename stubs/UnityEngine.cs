// Stand-in for the Unity engine, which cannot be had here: only the members that the module, the
// example and the tests use, with no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color clear = new Color(0f, 0f, 0f, 0f);

        public Color(float r, float g, float b, float a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
                from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Max(0f, Math.Min(1f, value));

        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

        /// <summary>
        /// Unity scales this tolerance with the size of the operands. This stub uses a fixed 1e-6,
        /// so large values rarely compare as equal here.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f;
    }

    public static class Time
    {
        public static float deltaTime; // set by whoever drives the frames
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!ids.ContainsKey(name)) ids[name] = ids.Count;
            return ids[name];
        }
    }

    public class Material
    {
        readonly HashSet<int> shaderProperties = new HashSet<int>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        /// <summary>
        /// Unity builds a material from a shader. This stub instead takes the names of the
        /// properties that HasProperty should report.
        /// </summary>
        public Material(params string[] shaderPropertyNames)
        {
            foreach (string name in shaderPropertyNames) shaderProperties.Add(Shader.PropertyToID(name));
        }

        public bool HasProperty(int nameID) => shaderProperties.Contains(nameID);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(int nameID) => colors.ContainsKey(nameID) ? colors[nameID] : Color.clear;
    }

    public class Component
    {
        public string name;
    }

    public class Renderer : Component
    {
        public Material material;
    }
}
