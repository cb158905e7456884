// Stand-in for the engine's assets: Resources.Load from the build's Resources folder (one cached
// object per path; a TextAsset from a text file, a ScriptableObject from a JSON file, then its
// OnEnable), ScriptableObject and JsonUtility with the engine's field rules over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(instance) == null
                    && (field.FieldType.IsArray || field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    field.SetValue(instance, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
            // Only OnEnable is invoked; Awake is never called here, whereas the engine's
            // CreateInstance calls Awake before OnEnable.
            instance.Enable();
            return instance;
        }

        internal void Enable() => GetType().GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The build's Resources folder, beside the program.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache() => cache.Clear();

        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue(path, out Object cached)) return cached as T;
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)))
                    .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null) return null;
            string text = File.ReadAllText(file);
            Object loaded;
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                var asset = (ScriptableObject)Activator.CreateInstance(typeof(T), true);
                JsonUtility.FromJsonOverwrite(text, asset);
                loaded = asset;
                cache[path] = loaded;
                asset.name = Path.GetFileName(path);
                asset.Enable();
                return (T)loaded;
            }
            loaded = new TextAsset(text) { name = Path.GetFileName(path) };
            cache[path] = loaded;
            return loaded as T;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
            => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        /// <summary>The engine's rules: public fields and [SerializeField] private fields, no properties.</summary>
        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                // Fields are taken by the engine's rules for public, [SerializeField] and readonly
                // fields, but a field of a type the engine's serializer skips, such as a
                // Dictionary, is still written and read here through Newtonsoft.Json.
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    && !objectType.IsValueType)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }
        }
    }
}
