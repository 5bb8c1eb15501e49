/*
 * Routes all System.Text.Json use through one shared options object. String, char and byte input
 * all end in the string Json<T>. Path lookups parse a document, walk it with Find, and convert the
 * element found with Json<T>. Most readers log errors and return default, so callers get null or
 * zero rather than an exception.
 */
using System.Buffers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Serilog;

namespace ZalveLix
{
    /// <summary>JSON（System.Text.Json）与字符串互转，按路径读取值（"a.b"、"[0].c"、"?count"）</summary>
    public static class JsonExtends
    {
        public static readonly JsonSerializerOptions Options = new()
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new LenientStringConverter() }
        };

        public static T Json<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            try
            {
                return JsonSerializer.Deserialize<T>(json, Options);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Json<{0}>", typeof(T).Name);
                return default;
            }
        }

        public static T Json<T>(this char[] json) => new string(json).Json<T>();

        public static T Json<T>(this byte[] json) => System.Text.Encoding.UTF8.GetString(json).Json<T>();

        public static T Json<T>(this JsonElement element)
        {
            if (element.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null) return default;
            try
            {
                // Asking for a string from a number, object or array gives its raw JSON text: 42
                // becomes "42" and {"a":1} stays {"a":1}.
                if (typeof(T) == typeof(string) && element.ValueKind != JsonValueKind.String)
                    return (T)(object)element.GetRawText();
                return element.Deserialize<T>(Options);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Json<{0}>", typeof(T).Name);
                return default;
            }
        }

        /// <summary>
        /// Unlike the generic readers, this one does not catch parse errors, so they reach the
        /// caller.
        /// </summary>
        public static object Json(Type type, string json) => type == null || string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize(json, type, Options);

        /// <summary>
        /// Serializes by runtime type so members of derived classes are written; a null object
        /// gives the text null.
        /// </summary>
        public static string Json(this object obj) => JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), Options);

        public static string ToJson(this object obj) => obj.Json();

        public static bool IsValidJson(this string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return false;
            try
            {
                using var _ = JsonDocument.Parse(json);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>按路径取 JSON 文本中的值</summary>
        public static T As<T>(this string json, string path)
        {
            if (!json.IsValidJson()) return default;
            using var doc = JsonDocument.Parse(json);
            return doc.RootElement.As<T>(path);
        }

        public static T As<T>(this JsonElement element, string path)
        {
            var found = Find(element, path);
            return found.HasValue ? found.Value.Json<T>() : default;
        }

        static JsonElement? Find(JsonElement element, string path)
        {
            // Dots separate segments and empty segments are dropped, so a null or empty path
            // returns the element itself and a..b equals a.b. An index must be a segment of its
            // own, as in list.[0].name.
            foreach (var part in (path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
            {
                // ?count ends the walk at once and ignores any later segments. It counts array
                // items or object properties, and any scalar counts as 0; for example
                // {"list":[1,2]} with list.?count gives 2.
                if (part == "?count")
                {
                    var count = element.ValueKind switch
                    {
                        JsonValueKind.Array => element.GetArrayLength(),
                        JsonValueKind.Object => element.EnumerateObject().Count(),
                        _ => 0
                    };
                    return JsonSerializer.SerializeToElement(count);
                }
                if (part.StartsWith('[') && part.EndsWith(']'))
                {
                    // A non-array, an index that does not parse, or one out of range ends the
                    // lookup with null instead of throwing.
                    if (element.ValueKind != JsonValueKind.Array || !int.TryParse(part[1..^1], out var i) || i < 0 || i >= element.GetArrayLength())
                        return null;
                    element = element[i];
                }
                else if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(part, out element))
                {
                    return null;
                }
            }
            return element;
        }

        /// <summary>把数字和布尔值读入 string 成员，服务器两种都会发</summary>
        class LenientStringConverter : JsonConverter<string>
        {
            /// <summary>
            /// Number and boolean tokens are taken as their raw text, so 12.50 reads as "12.50" and
            /// true reads as "true"; objects and arrays become their JSON text.
            /// </summary>
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return reader.TokenType switch
                {
                    JsonTokenType.String => reader.GetString(),
                    JsonTokenType.Null => null,
                    JsonTokenType.StartObject or JsonTokenType.StartArray => JsonDocument.ParseValue(ref reader).RootElement.GetRawText(),
                    _ => System.Text.Encoding.UTF8.GetString(reader.HasValueSequence ? reader.ValueSequence.ToArray() : reader.ValueSpan.ToArray())
                };
            }

            /// <summary>
            /// Always writes a JSON string, so a value that was read from a number is written back
            /// quoted.
            /// </summary>
            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) => writer.WriteStringValue(value);
        }
    }
}
