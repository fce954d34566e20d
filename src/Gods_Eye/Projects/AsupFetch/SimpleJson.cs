/*
 * Parses JSON text into nested dictionaries: objects become JsonObject maps keyed by property
 * name, and every other value, arrays included, becomes text.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace GaldaLor.Synergy.Core.ModelSupport.Json
{
    public interface IJsonPopulationSettings
    {
    }

    public interface IPopulateJsonObject
    {
        void SaveStateToJsonObject(JsonObject json, IJsonPopulationSettings settings);

        void LoadStateFromJsonObject(JsonObject json, IJsonPopulationSettings settings);
    }

    public class JsonObject : Dictionary<string, object>
    {
    }

    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                // The tree is converted before the using block disposes the document, since its
                // elements become unusable afterwards.
                return ToObject(document.RootElement);
            }
        }

        private static object ToObject(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                // For example, the string "a" comes back as a, and [1,2] as its raw text [1,2].
                return element.ToString();
            }
            JsonObject jsonObject = new JsonObject();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                // The indexer overwrites, so a repeated property name keeps its last value.
                jsonObject[property.Name] = ToObject(property.Value);
            }
            return jsonObject;
        }
    }
}
