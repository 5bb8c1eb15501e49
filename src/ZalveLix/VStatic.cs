/*
 * Reads values from a JsonElement by a dotted path with bracketed indexes, and walks sequences
 * over a snapshot. As moves one segment at a time and returns default(T) on any mismatch. It also
 * returns default(T) on an exception, after logging a warning.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace ZalveLix
{
    /// <summary>静态工具: 按路径读取 JSON 值, 遍历集合</summary>
    public static class VStatic
    {
        private static readonly JsonSerializerOptions AsOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString
        };

        /// <summary>按路径取值, 如 "data.status"、"[0].waitTime"; 取不到返回默认值</summary>
        public static T As<T>(JsonElement element, string path)
        {
            try
            {
                // The pattern splits "data.items[1].id" into data, items, [1] and id. A null or
                // empty path selects the element itself.
                foreach (Match m in Regex.Matches(path ?? "", @"[^.\[\]]+|\[(\d+)\]"))
                {
                    if (m.Groups[1].Success)
                    {
                        var index = int.Parse(m.Groups[1].Value);
                        // A non-array value or an index past the end returns default. Negative
                        // indexes cannot match the digits-only pattern.
                        if (element.ValueKind != JsonValueKind.Array || index >= element.GetArrayLength())
                        {
                            return default;
                        }
                        element = element[index];
                    }
                    else if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(m.Value, out element))
                    {
                        return default;
                    }
                }
                // For string targets, non-string values such as 42 or {"a":1} come back as their
                // raw JSON text; JSON null gives null.
                if (typeof(T) == typeof(string) && element.ValueKind != JsonValueKind.String)
                {
                    return element.ValueKind == JsonValueKind.Null ? default : (T)(object)element.GetRawText();
                }
                // Property names match case-insensitively, and numbers written as strings, such as
                // "5" read into an int, are accepted.
                return element.Deserialize<T>(AsOptions);
            }
            catch (Exception e)
            {
                Serilog.Log.Warning(e, "VStatic As {path}", path);
                return default;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                return;
            }
            // Iterates a copy, so the action may add to or remove from the source without breaking
            // the loop. A null source does nothing.
            foreach (var item in source.ToArray())
            {
                action(item);
            }
        }
    }
}
