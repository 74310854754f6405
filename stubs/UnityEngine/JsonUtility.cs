// Stand-in for UnityEngine.JsonUtility (Unity engine): Unity's field rules (public and [SerializeField] fields of
// serializable types, [Serializable] nested classes, arrays and lists, enums as numbers; no properties, no
// dictionaries) handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                // Fields whose type is a UnityEngine.Object are left out here, while Unity's
                // JsonUtility writes such references by recording each one's instance ID.
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !NotSerialized(f) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            && !typeof(Object).IsAssignableFrom(f.FieldType) && UnitySerializable(f.FieldType)));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        internal static bool NotSerialized(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute));
        internal static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>Whether Unity serializes a field of this type.</summary>
        internal static bool UnitySerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && UnitySerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && UnitySerializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(JsonUtility).Assembly) return !t.IsSubclassOf(typeof(Delegate));
            return Marked(t) && !t.IsAbstract && !t.IsInterface && t.Assembly != typeof(object).Assembly;
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, s_settings);
    }
}
