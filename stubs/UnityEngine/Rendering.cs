// Stand-in for Unity's rendering, fonts, animation and audio (UnityEngine.dll): there is no renderer,
// so these hold what is set on them and draw nothing; a font answers glyph sizes so layout can compute.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredShading = 3 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> m_ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            int id;
            if (!m_ids.TryGetValue(name, out id)) m_ids.Add(name, id = m_ids.Count + 1);
            return id;
        }

        /// <summary>
        /// Unity gives null for a shader name it cannot find; this stub makes a new Shader with
        /// that name for any string, so a missing shader is never detected here.
        /// </summary>
        public static Shader Find(string name) { return new Shader() { name = name }; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Cubemap : Texture
    {
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored and not stored, unlike Unity, where it sets the depth
        /// buffer of the texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        /// <summary>
        /// Unity hands out pooled textures that ReleaseTemporary returns to the pool; here each
        /// call makes a fresh texture and ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Material : Object
    {
        readonly Dictionary<object, object> m_values = new Dictionary<object, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public void SetColor(int id, Color value) { m_values[id] = value; }
        public void SetColor(string name, Color value) { m_values[name] = value; }
        public void SetFloat(int id, float value) { m_values[id] = value; }
        public void SetFloat(string name, float value) { m_values[name] = value; }
        public void SetFloatArray(int id, float[] values) { m_values[id] = values; }
        public void SetFloatArray(string name, float[] values) { m_values[name] = values; }
        public void SetTexture(int id, Texture value) { m_values[id] = value; }
        public void SetTexture(string name, Texture value) { m_values[name] = value; }
        public void SetVector(int id, Vector4 value) { m_values[id] = value; }
        public void SetVector(string name, Vector4 value) { m_values[name] = value; }
    }

    public static class Graphics
    {
        /// <summary>
        /// None of the Blit overloads draws anything, so dest keeps whatever it held, unlike Unity,
        /// which renders source into dest through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[] { new Material(null) };

        public bool enabled { get; set; } = true;
        public Material material { get { return m_materials[0]; } set { m_materials[0] = value; } }
        public Material[] materials { get { return m_materials; } set { m_materials = value; } }
        /// <summary>
        /// Here material and sharedMaterial are the same slot, whereas in Unity reading material
        /// gives the renderer its own copy, so changes through it no longer reach other renderers
        /// sharing the original.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];

        public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_positions[index]; }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; }
        public float depth { get; set; }
        public float farClipPlane { get; set; } = 1000;
        public float nearClipPlane { get; set; } = 0.3f;
        public float fieldOfView { get; set; } = 60;
        /// <summary>
        /// Both sizes come from Screen even when targetTexture is set or the viewport is smaller,
        /// where Unity would report the target's or viewport's pixels.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public RenderingPath renderingPath { get; set; }
        public RenderTexture targetTexture { get; set; }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public static Camera main { get; set; }
    }

    public class Light : Behaviour
    {
    }

    public class Collider : Component
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Sprite : Object
    {
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static float ambientIntensity { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientLight { get; set; }
        public static Rendering.DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Cubemap customReflection { get; set; }
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static float haloStrength { get; set; }
    }

    public struct CharacterInfo
    {
        public int advance, minX, maxX, minY, maxY;
        public Vector2 uvBottomLeft, uvTopRight;
        public bool flipped;
    }

    /// <summary>
    /// A font with no glyphs to draw: every character is size wide and size tall (half as wide
    /// below U+0100), so layout that measures text gets sizes.
    /// </summary>
    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int w = ch < 0x100 ? (size + 1) / 2 : size;
            info = new CharacterInfo() { advance = w, minX = 0, maxX = w, minY = -size / 5, maxY = size * 4 / 5, uvBottomLeft = Vector2.zero, uvTopRight = Vector2.zero };
            // Unity answers false for a character not yet requested into the font texture; here
            // every character, at any size and style, gives true.
            return true;
        }
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object, new() { return new T() { name = path }; }
    }

    public class AnimationClip : Object
    {
        public bool legacy { get; set; }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always false and nothing plays, where Unity gives true when the named clip starts.
        /// </summary>
        public bool Play(string animation) { return false; }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys) { m_keys = keys; }

        /// <summary>
        /// Straight lines between the keys; flat before the first and after the last.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0) return 0;
            if (time <= m_keys[0].time) return m_keys[0].value;
            for (int i = 1; i < m_keys.Length; ++i)
            {
                if (time <= m_keys[i].time)
                    return Mathf.Lerp(m_keys[i - 1].value, m_keys[i].value, (time - m_keys[i - 1].time) / (m_keys[i].time - m_keys[i - 1].time));
            }
            return m_keys[m_keys.Length - 1].value;
        }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>
    /// Samples kept in memory; nothing is played.
    /// </summary>
    public class AudioClip : Object
    {
        float[] m_data;
        int m_channels, m_frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip() { name = name, m_data = new float[lengthSamples * channels], m_channels = channels, m_frequency = frequency };
        }

        public int samples { get { return m_data.Length / Math.Max(1, m_channels); } }
        public int channels { get { return m_channels; } }
        public int frequency { get { return m_frequency; } }
        public float length { get { return m_frequency == 0 ? 0 : (float)samples / m_frequency; } }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, m_data, offsetSamples * m_channels, Math.Min(data.Length, m_data.Length - offsetSamples * m_channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(m_data, offsetSamples * m_channels, data, 0, Math.Min(data.Length, m_data.Length - offsetSamples * m_channels));
            return true;
        }
    }

    /// <summary>
    /// The recording device is Player.microphone: without samples there, no device. A recording hears
    /// those samples at once, taken at the frequency asked, up to the clip's length.
    /// </summary>
    public static class Microphone
    {
        static AudioClip m_clip;
        static int m_position;

        public static string[] devices { get { return Player.microphone == null ? new string[0] : new[] { "Player.microphone" }; } }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            m_clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            m_position = Math.Min(Player.microphone.Length, m_clip.samples);
            m_clip.SetData(Player.microphone, 0);
            return m_clip;
        }

        public static bool IsRecording(string deviceName) { return m_clip != null; }
        /// <summary>
        /// The position stays where Start left it, at the number of samples copied, rather than
        /// advancing with time as Unity's recording does.
        /// </summary>
        public static int GetPosition(string deviceName) { return m_clip == null ? 0 : m_position; }
        public static void End(string deviceName) { m_clip = null; }
    }

    /// <summary>
    /// Java is reached only on Android; off it these do nothing and give defaults.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type type) { m_Type0 = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped, whereas Unity's attribute keeps them in public fields that the
        /// inspector reads.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>
        /// Every sprite gets the full 0..1 rectangle, whereas Unity gives the sprite's own
        /// rectangle within its atlas texture.
        /// </summary>
        public static Vector4 GetOuterUV(Sprite sprite) { return new Vector4(0, 0, 1, 1); }
    }
}
