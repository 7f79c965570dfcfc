// Replacement for the MiniJSON plug-in: the same two calls, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON {

	public static class Json {
		/// <summary>Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, then strings, numbers (long or double), bools and null.</summary>
		public static object Deserialize(string json) {
			using (JsonDocument document = JsonDocument.Parse(json)) {
				return ToObject(document.RootElement);
			}
		}

		public static string Serialize(object obj) {
			return JsonSerializer.Serialize(obj);
		}

		static object ToObject(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
			case JsonValueKind.Array:
				return e.EnumerateArray().Select(ToObject).ToList();
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			case JsonValueKind.True:
			case JsonValueKind.False:
				return e.GetBoolean();
			default:
				return null;
			}
		}
	}
}
