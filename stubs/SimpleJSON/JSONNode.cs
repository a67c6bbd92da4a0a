// Stand-in for SimpleJSON's JSONNode, read over System.Text.Json. A missing key or index gives an empty node
// (Value "", numbers 0, implicit string null, no children), as SimpleJSON's lazy node does.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable<JSONNode>
    {
        private readonly JsonElement element;
        private readonly bool exists;

        private JSONNode(JsonElement element, bool exists)
        {
            this.element = element;
            this.exists = exists;
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
                return new JSONNode(document.RootElement.Clone(), true);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                if (exists && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out child))
                    return new JSONNode(child, true);
                return new JSONNode(default(JsonElement), false);
            }
        }

        private string Value
        {
            get
            {
                if (!exists)
                    return string.Empty;
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        // A number keeps its text as written, so 1.50 stays "1.50" and 1e3 stays
                        // "1e3", where SimpleJSON stores a double and gives its invariant-culture
                        // text ("1.5", "1000").
                        return element.GetRawText();
                    default:
                        return string.Empty;
                }
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public double AsDouble
        {
            get
            {
                double result;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null || !node.exists ? null : node.Value;
        }

        // An array's elements, in order.
        public IEnumerator<JSONNode> GetEnumerator()
        {
            if (exists && element.ValueKind == JsonValueKind.Array)
                foreach (JsonElement child in element.EnumerateArray())
                    yield return new JSONNode(child, true);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
