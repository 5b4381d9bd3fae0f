// A stand-in for the Unity engine's renderer: it draws nothing. Textures hold their size, name and
// settings; dispatches, blits, gizmos, logs and GUI calls are written to the frame's record.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGBA32 = 4 }
    public enum TextAnchor { UpperLeft }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public override string ToString() => name != "" ? name : $"unnamed {width}x{height}";
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public bool enableRandomWrite;
        public int depth;
        public Experimental.Rendering.GraphicsFormat graphicsFormat;

        public RenderTexture(int width, int height, int depth, Experimental.Rendering.GraphicsFormat format = Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm)
        {
            this.width = width; this.height = height; this.depth = depth; graphicsFormat = format;
        }

        /// <summary>
        /// Allocates nothing and always reports success.
        /// </summary>
        public bool Create() => true;
    }

    public class Texture2D : Texture
    {
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height;
            // Format and mipChain are ignored: every texture holds four bytes per pixel and no
            // mipmaps.
            pixels = new byte[width * height * 4];
        }

        // Reads RenderTexture.active, which the stand-in never draws into: the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Shader : Object
    {
        // The shader that a .shader file under Application.dataPath declares with `Shader "name"`, else null.
        public static Shader Find(string name) =>
            Directory.EnumerateFiles(Application.dataPath, "*.shader", SearchOption.AllDirectories)
                .Any(f => Regex.IsMatch(File.ReadAllText(f), "^\\s*Shader\\s+\"" + Regex.Escape(name) + "\"", RegexOptions.Multiline))
                ? new Shader { name = name } : null;

        /// <summary>
        /// Only _Time has a value, laid out as Unity sets it (t/20, t, 2t, 3t); any other name
        /// gives zero, since this stub has no SetGlobalVector.
        /// </summary>
        public static Vector4 GetGlobalVector(string name) =>
            name == "_Time" ? new Vector4(Time.time / 20, Time.time, Time.time * 2, Time.time * 3) : new Vector4();
    }

    // The values set on a material or a compute shader, as the record shows them.
    public class ShaderValues : Object
    {
        protected readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;

        protected static string Show(Dictionary<string, object> values) => string.Join(", ", values.Select(v => v.Key + "=" + v.Value switch
        {
            ComputeBuffer b => "ComputeBuffer[" + b.count + "]",
            float f => f.ToString(System.Globalization.CultureInfo.InvariantCulture),
            var o => o.ToString()
        }));
    }

    public class Material : ShaderValues
    {
        public Shader shader { get; }

        public Material(Shader shader)
        {
            this.shader = shader ?? throw new ArgumentNullException(nameof(shader));
            name = shader.name;
        }

        public void SetTexture(string name, Texture value) => values[name] = value;
        public override string ToString() => shader.name + (values.Count > 0 ? " " + Show(values) : "");
    }

    public class ComputeShader : ShaderValues
    {
        readonly string[] kernels;
        readonly Dictionary<string, object>[] kernelValues;

        // A compute shader from its .compute file: its kernels are its `#pragma kernel` lines.
        public ComputeShader(string path)
        {
            name = Path.GetFileNameWithoutExtension(path);
            kernels = Regex.Matches(File.ReadAllText(path), @"^\s*#pragma\s+kernel\s+(\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            kernelValues = kernels.Select(k => new Dictionary<string, object>()).ToArray();
        }

        public void SetTexture(int kernel, string name, Texture value) => Kernel(kernel)[name] = value;
        public void SetBuffer(int kernel, string name, ComputeBuffer value) => Kernel(kernel)[name] = value;

        public void Dispatch(int kernel, int x, int y, int z) => PlayerLoop.Record(
            $"Dispatch {name} kernel {kernel} {kernels[kernel]} ({x}, {y}, {z}): {Show(new Dictionary<string, object>(values.Concat(Kernel(kernel))))}");

        Dictionary<string, object> Kernel(int kernel) => kernel >= 0 && kernel < kernels.Length
            ? kernelValues[kernel] : throw new ArgumentException($"Kernel index ({kernel}) out of range of {name}");
    }

    public class ComputeBuffer
    {
        public int count { get; }
        public ComputeBuffer(int count, int stride) => this.count = count;
        public void SetData(IList data) { } // the data would go to the GPU, which the stand-in doesn't have
        public void Release() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => PlayerLoop.Record($"Blit {source} -> {dest}");
        public static void Blit(Texture source, RenderTexture dest, Material mat) => PlayerLoop.Record($"Blit {source} -> {dest} with {mat}");
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawSphere(Vector3 center, float radius) => PlayerLoop.Record($"Gizmos.DrawSphere {center} {radius} {color}");
        public static void DrawLine(Vector3 from, Vector3 to) => PlayerLoop.Record($"Gizmos.DrawLine {from} {to} {color}");
    }

    public static class Debug
    {
        public static void Log(object message) => PlayerLoop.Record("Debug.Log " + message);
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyle() { }
        public GUIStyle(string styleName) { }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) =>
            PlayerLoop.Record($"GUI.Label {position} {text.Replace("\n", "\\n")}");

        // Rects count y from the top of the screen; true when mouse button 0 went down inside this frame.
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            // Fires on the frame the mouse button goes down, whereas Unity's GUI.Button reports a
            // click on release inside it.
            bool pressed = Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
            PlayerLoop.Record($"GUI.Button {position} {text}" + (pressed ? " pressed" : ""));
            return pressed;
        }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { R8G8B8A8_UNorm = 8, R32G32B32A32_SFloat = 48 }
}
