using System.Collections.Generic;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
namespace Core
{
	public class JsonValue
	{
		public string Text;

		public int Kind;

		public List<JsonValue> Children = new List<JsonValue>();

		private static JsonSerializerOptions textOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public JsonValue(string text, int kind)
		{
			Text = text;
			Kind = kind;
		}

		public static bool TryParse(JsonValue value)
		{
			try
			{
				value.Fill(JsonNode.Parse(value.Text));
				return true;
			}
			catch (JsonException)
			{
				return false;
			}
		}

		private void Fill(JsonNode node)
		{
			Children.Clear();
			if (node is System.Text.Json.Nodes.JsonObject)
			{
				foreach (KeyValuePair<string, JsonNode> property in node.AsObject())
				{
					Children.Add(Child(property.Value));
				}
			}
			else if (node is JsonArray)
			{
				foreach (JsonNode element in node.AsArray())
				{
					Children.Add(Child(element));
				}
			}
		}

		private static JsonValue Child(JsonNode node)
		{
			JsonValue child = new JsonValue(node == null ? "null" : node.ToJsonString(textOptions), -2);
			if (node != null)
			{
				child.Fill(node);
			}
			return child;
		}

		public int ChildCount()
		{
			return Children.Count;
		}

		public JsonValue GetChild(int index)
		{
			return Children[index];
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
