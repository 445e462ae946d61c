// Stand-in for the SimpleJson library (namespace SimpleJson: SimpleJson, JsonObject, JsonArray); parsing and writing go
// through System.Text.Json. Parsed objects are JsonObject, arrays JsonArray, whole numbers long, other numbers double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString() { return SimpleJson.SerializeObject(this); }
    }

    public class JsonArray : List<object>
    {
        public override string ToString() { return SimpleJson.SerializeObject(this); }
    }

    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            // Malformed text throws System.Text.Json's JsonException here, and a null string
            // throws ArgumentNullException; SimpleJson instead throws a SerializationException for
            // malformed text and returns null for a null string.
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Read(doc.RootElement);
        }

        private static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Read(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    foreach (JsonElement item in e.EnumerateArray()) array.Add(Read(item));
                    return array;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
            }
            return null;
        }

        // Dictionaries become objects, other collections arrays, and other objects their public fields and properties.
        public static string SerializeObject(object json)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, json);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void Write(Utf8JsonWriter w, object v)
        {
            switch (v == null ? TypeCode.Empty : Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.Empty: case TypeCode.DBNull: w.WriteNullValue(); return;
                case TypeCode.Boolean: w.WriteBooleanValue((bool)v); return;
                case TypeCode.String: case TypeCode.Char: w.WriteStringValue(v.ToString()); return;
                case TypeCode.DateTime: w.WriteStringValue((DateTime)v); return;
                case TypeCode.Single: w.WriteNumberValue((float)v); return;
                case TypeCode.Double: w.WriteNumberValue((double)v); return;
                case TypeCode.Decimal: w.WriteNumberValue((decimal)v); return;
                case TypeCode.UInt64: w.WriteNumberValue(Convert.ToUInt64(v)); return;
                case TypeCode.Object: break;
                default: w.WriteNumberValue(Convert.ToInt64(v)); return;
            }
            if (v is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)v)
                {
                    w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (v is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)v) Write(w, item);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(v));
                }
                foreach (PropertyInfo p in v.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.CanRead && p.GetIndexParameters().Length == 0)
                    {
                        w.WritePropertyName(p.Name);
                        Write(w, p.GetValue(v, null));
                    }
                w.WriteEndObject();
            }
        }
    }
}
