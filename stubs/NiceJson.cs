// Stands in for NiceJson, the JSON library: a parsed JSON value (JsonNode; arrays are JsonArray)
// with the lookups src uses. Parsing and writing are done by System.Text.Json.
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace NiceJson {
    public class JsonNode {
        readonly JsonElement _value;

        internal JsonNode(JsonElement value) {
            _value = value;
        }

        internal static JsonNode From(JsonElement value) {
            return value.ValueKind == JsonValueKind.Array ? new JsonArray(value) : new JsonNode(value);
        }

        // Throws when the text is not JSON.
        public static JsonNode ParseJsonString(string jsonString) {
            using (var doc = JsonDocument.Parse(jsonString))
                return From(doc.RootElement.Clone());
        }

        // An object's member; throws when this is not an object or has no such key.
        public JsonNode this[string key] { get { return From(_value.GetProperty(key)); } }

        // An array's element; throws when this is not an array or the index is out of range.
        public JsonNode this[int index] { get { return From(_value[index]); } }

        // A string's text; null for JSON null; other values as JSON text.
        public static implicit operator string(JsonNode value) {
            if (value == null || value._value.ValueKind == JsonValueKind.Null)
                return null;
            return value._value.ValueKind == JsonValueKind.String ? value._value.GetString() : value.ToJsonString();
        }

        // Compact JSON text.
        public string ToJsonString() {
            using (var stream = new MemoryStream()) {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    _value.WriteTo(writer);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public int GetInt(string key, int defaultValue) {
            JsonElement member;
            int value;
            return Member(key, out member) && member.ValueKind == JsonValueKind.Number && member.TryGetInt32(out value) ? value : defaultValue;
        }

        public string GetString(string key, string defaultValue) {
            JsonElement member;
            return Member(key, out member) && member.ValueKind != JsonValueKind.Null ? (string)From(member) : defaultValue;
        }

        // The array under key, or null when there is none.
        public JsonArray GetArray(string key) {
            JsonElement member;
            return Member(key, out member) && member.ValueKind == JsonValueKind.Array ? new JsonArray(member) : null;
        }

        bool Member(string key, out JsonElement member) {
            member = default(JsonElement);
            return _value.ValueKind == JsonValueKind.Object && _value.TryGetProperty(key, out member);
        }

        internal JsonElement Value { get { return _value; } }
    }

    public class JsonArray : JsonNode {
        internal JsonArray(JsonElement value) : base(value) {
        }

        public int Count { get { return Value.GetArrayLength(); } }
    }
}
