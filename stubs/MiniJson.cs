// Stands in for the MiniJson library: turns a JSON text into dictionaries, lists, strings, numbers, bools and nulls.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJson
{
	public static class MiniJsonExtensions
	{
		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				return (Dictionary<string, object>)ToObject(doc.RootElement);
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
					dict[property.Name] = ToObject(property.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long integral;
				if (element.TryGetInt64(out integral))
					return integral;
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
