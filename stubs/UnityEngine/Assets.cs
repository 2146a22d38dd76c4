// Stand-in for Unity's assets: Resources (the Resources folder beside the build, JSON ScriptableObject
// assets naming their class in "m_Script", text assets, blank placeholder art), TextAsset, Sprite,
// textures, AudioClip, Material, JsonUtility (handed to Newtonsoft.Json under Unity's field rules) and
// PlayerPrefs (a file under Application.persistentDataPath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        internal Color32[] pixels;
        internal Color32[] Pixels => pixels ?? (pixels = new Color32[Math.Max(0, width * height)]);
        internal Color32 Sample(float u, float v)
        {
            if (width == 0 || height == 0) return new Color32();
            int x = Mathf.Clamp((int)(u * width), 0, width - 1), y = Mathf.Clamp((int)(v * height), 0, height - 1);
            return Pixels[x + y * width];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(x, 0, width - 1) + Mathf.Clamp(y, 0, height - 1) * width];
        public void SetPixel(int x, int y, Color c) => Pixels[x + y * width] = c;
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Always reports R8G8B8A8_UNorm, whatever the texture holds; Unity reports the format the
        /// texture was created with.
        /// </summary>
        public Experimental.Rendering.GraphicsFormat graphicsFormat => Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm;
        public RenderTexture(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Always allocates a new texture; Unity hands out pooled textures and may give back one
        /// released earlier.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height);
        public static void ReleaseTemporary(RenderTexture temp) => temp.pixels = null;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the render texture, scaled to its size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Takes the nearest source pixel at each destination pixel centre, with no filtering
            // and no material; Unity draws through the GPU using the source's filter mode.
            var px = dest.Pixels;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    px[x + y * dest.width] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = path + "|" + Kind(type).Name;
            if (cache.TryGetValue(key, out var hit)) return type.IsInstanceOfType(hit) ? hit : null;
            var obj = LoadFile(path, type);
            if (obj != null) cache[key] = obj;
            return obj != null && type.IsInstanceOfType(obj) ? obj : null;
        }

        static Type Kind(Type t) => typeof(ScriptableObject).IsAssignableFrom(t) ? typeof(ScriptableObject) : t;

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f)).Select(f => Path.ChangeExtension(f, null).Replace('\\', '/')).Distinct()
                .Select(p => Load<T>(p)).Where(o => o != null).ToArray();
        }

        static Object LoadFile(string path, Type type)
        {
            string file = new[] { ".json", ".txt" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            string name = Path.GetFileName(path);
            // These types never come back null and never read a file here, unlike Unity, where a
            // path with no asset gives null; the placeholder texture is 4x4 and all its pixels are
            // zero.
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip))
            {
                // Missing art and sound: a blank placeholder named after its path.
                var tex = new Texture2D(4, 4) { name = name };
                if (type == typeof(AudioClip)) return new AudioClip { name = name };
                if (type == typeof(Sprite)) return new Sprite { texture = tex, name = name };
                return tex;
            }
            if (file == null) return null;
            string text = File.ReadAllText(file);
            if (type == typeof(TextAsset) || type == typeof(Object) && !text.Contains("\"m_Script\""))
                return new TextAsset(text) { name = name };
            if (!typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(Object)) return null;
            var json = JObject.Parse(text);
            var className = (string)json["m_Script"];
            // The asset's class is found by its full type name across the loaded assemblies,
            // whereas Unity's asset files point to a script by GUID.
            var soType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (soType == null || !typeof(ScriptableObject).IsAssignableFrom(soType)) { Debug.LogError("Unknown asset class " + className + " in " + path); return null; }
            var so = ScriptableObject.CreateInstance(soType);
            so.name = name;
            cache[path + "|ScriptableObject"] = so;
            JsonUtility.FromJsonOverwrite(text, so);
            return so;
        }
    }

    public static class JsonUtility
    {
        /// <summary>Unity's rules: public or [SerializeField] fields, no properties, enums as numbers.</summary>
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)));
                if (objectType.Assembly == typeof(Object).Assembly && objectType.IsValueType)
                    list.AddRange(objectType.GetFields(BindingFlags.Instance | BindingFlags.Public));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                if (typeof(Object).IsAssignableFrom(p.PropertyType)) p.Converter = new ObjectRef();
                var item = p.PropertyType.IsArray ? p.PropertyType.GetElementType() : p.PropertyType.IsGenericType ? p.PropertyType.GetGenericArguments()[0] : null;
                if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = new ObjectRef();
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.MemberSerialization = MemberSerialization.Fields;
                return c;
            }
            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
                if (t.IsArray) return Serializable(t.GetElementType());
                if (t.IsGenericType) return (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Nullable<>)) && Serializable(t.GetGenericArguments()[0]);
                return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
            }
        }

        /// <summary>An asset reference: its Resources path in asset files.</summary>
        class ObjectRef : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                var token = JToken.Load(reader);
                // References are read back only from a Resources path string, so the
                // {"instanceID": n} object that WriteJson produces, as Unity's ToJson does, reads
                // back as null here.
                return token.Type == JTokenType.String ? Resources.Load((string)token, t) : null;
            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s)
            {
                writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(((Object)value).GetInstanceID()); writer.WriteEndObject();
            }
        }

        static JsonSerializerSettings Settings(bool pretty) => new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = pretty ? Formatting.Indented : Formatting.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, Settings(prettyPrint));
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonConvert.DeserializeObject(json, type, Settings(false));
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings(false));
    }

    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.prefs");

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }
        /// <summary>
        /// Writes the whole file on every set; Unity keeps changes in memory until PlayerPrefs.Save
        /// or quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; File.WriteAllText(FilePath, JsonConvert.SerializeObject(values)); }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
    }
}
