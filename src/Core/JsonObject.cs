using System.Text.Json.Nodes;
namespace Core
{
	public class JsonObject
	{
		private System.Text.Json.Nodes.JsonObject values;

		public JsonObject()
		{
			values = new System.Text.Json.Nodes.JsonObject();
		}

		public JsonObject(string json)
		{
			values = JsonNode.Parse(json).AsObject();
		}

		public string GetString(string key)
		{
			JsonNode node = values[key];
			return node == null ? null : node.ToString();
		}

		public long GetLong(string key)
		{
			JsonNode node = values[key];
			return node == null ? 0L : (long)node;
		}

		public int GetInt(string key)
		{
			JsonNode node = values[key];
			return node == null ? 0 : (int)node;
		}

		public void Put(string key, string value)
		{
			values[key] = value;
		}

		public void Put(string key, long value)
		{
			values[key] = value;
		}

		public void Put(string key, int value)
		{
			values[key] = value;
		}

		public string ToJson()
		{
			return values.ToJsonString();
		}
	}
}
