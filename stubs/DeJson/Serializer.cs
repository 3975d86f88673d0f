// Stand-in for the DeJson Unity JSON library, which no registry serves: JSON of public fields, done by
// Newtonsoft.Json. A struct with a single field (such as FEFixed, whose one field is its raw 16.16
// value) is written as that field's value alone, so FEFixed is a plain integer and FEVector2D is
// {"x":..,"y":..}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DeJson
{
    public static class Serializer
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings()
        {
            ContractResolver = new PublicFields(),
            Converters = { new SingleFieldStruct() },
        };

        public static T Read<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string Write(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        class PublicFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        class SingleFieldStruct : JsonConverter
        {
            static FieldInfo Field(Type type)
            {
                if (!type.IsValueType || type.IsPrimitive || type.IsEnum || Nullable.GetUnderlyingType(type) != null) return null;
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                return fields.Length == 1 ? fields[0] : null;
            }

            public override bool CanConvert(Type objectType)
            {
                return Field(objectType) != null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, Field(value.GetType()).GetValue(value));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                FieldInfo field = Field(objectType);
                object boxed = Activator.CreateInstance(objectType);
                field.SetValue(boxed, serializer.Deserialize(reader, field.FieldType));
                return boxed;
            }
        }
    }
}
