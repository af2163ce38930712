// Stand-in for Unity's JsonUtility (Unity itself cannot be had here): the serialized fields of an
// object as JSON, through Newtonsoft.Json. A reference to an engine object is written as its
// instanceID and read back as null.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            // Unlike Unity, whose FromJson throws for a MonoBehaviour or ScriptableObject type,
            // this stub does not check T and builds such an object like any other.
            return JsonConvert.DeserializeObject<T>(json, s_Settings);
        }

        private sealed class Resolver : DefaultContractResolver
        {
            private static readonly Reference s_Reference = new Reference();

            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serializer.Fields(objectType).ConvertAll(f => (MemberInfo)f);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                Type t = ((FieldInfo)member).FieldType, e = Serializer.ElementType(t);
                if (typeof(Object).IsAssignableFrom(t))
                    p.Converter = s_Reference;
                else if (e != null && typeof(Object).IsAssignableFrom(e))
                    p.ItemConverter = s_Reference;
                return p;
            }
        }

        private sealed class Reference : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                // The number written is the object's runtime hash code, not an instance ID given
                // by an engine; a null or destroyed reference gives 0.
                writer.WriteValue(value is Object o && o ? o.GetHashCode() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }
    }
}
