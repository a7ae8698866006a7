// Replacement for SimpleJSON, with only the members that src/ calls, handing the parsing on to
// System.Text.Json. A missing key reads as null text and 0; AsArray is null for a node that is not
// an array; text that is not JSON throws.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement.Clone());
    }

    public class JSONNode
    {
        protected readonly JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode this[string aKey] =>
            new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out var value) ? value : default);

        public int AsInt =>
            element.ValueKind == JsonValueKind.Number ? element.GetInt32() : int.TryParse((string)this, out var number) ? number : 0;

        public JSONArray AsArray => element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : null;

        public static implicit operator string(JSONNode d) =>
            d.element.ValueKind == JsonValueKind.String ? d.element.GetString() : d.element.ValueKind == JsonValueKind.Undefined ? null : d.element.GetRawText();
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element) { }

        public int Count => element.GetArrayLength();

        public JSONNode this[int aIndex] => new JSONNode(element[aIndex]);
    }
}
