// Stand-in for Unity's engine core (UnityEngine): only the members Soul Card calls.
// The renderer is not rebuilt: nothing draws into a RenderTexture, so its pixels stay blank.
using System.Collections;
using System.Text.Json;
using BigGustave;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// The routine runs to its end at once and what it yields is ignored; Unity resumes a
        /// coroutine over later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new();

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            (this.r, this.g, this.b, this.a) = (r, g, b, a);
        }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            (this.x, this.y) = (x, y);
        }

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector2Int
    {
        public Vector2Int(int x, int y)
        {
            (this.x, this.y) = (x, y);
        }

        public int x { get; }
        public int y { get; }

        public static implicit operator Vector2(Vector2Int v) => new(v.x, v.y);

        public override string ToString() => $"({x}, {y})";
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            (this.x, this.y, this.width, this.height) = (x, y, width, height);
        }

        public float x { get; }
        public float y { get; }
        public float width { get; }
        public float height { get; }

        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }

    public static class GUIUtility
    {
        /// <summary>
        /// The text is kept in memory only; Unity reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Fields = new() { IncludeFields = true };

        /// <summary>
        /// Only public fields are matched here; Unity also fills non-public fields marked
        /// SerializeField.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            foreach (var property in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                var field = objectToOverwrite.GetType().GetField(property.Name);
                field?.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType, Fields));
            }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private init; }

        /// <summary>
        /// The texture and pivot are ignored; the sprite keeps only its rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { rect = rect };
    }

    public enum TextureFormat
    {
        ARGB32
    }

    public enum RenderTextureFormat
    {
        Default
    }

    public class Texture : Object
    {
        internal readonly byte[] pixels; // BGRA, row after row

        protected Texture(int width, int height)
        {
            (this.width, this.height) = (width, height);
            pixels = new byte[width * height * 4];
        }

        public int width { get; }
        public int height { get; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                Array.Copy(from.pixels, (((int)source.y + y) * from.width + (int)source.x) * 4,
                    pixels, ((destY + y) * width + destX) * 4, (int)source.width * 4);
            }
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG() => PngBuilder.FromBgra32Pixels(pixels, width, height).Save();
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height)
        {
        }

        public static RenderTexture active { get; set; }

        public void Release()
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Raw bytes are copied up to the shorter buffer without scaling, where Unity draws the
        /// source stretched over the whole target.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) =>
            Array.Copy(source.pixels, dest.pixels, Math.Min(source.pixels.Length, dest.pixels.Length));
    }

    public class RectTransform
    {
        public Vector2 localPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
