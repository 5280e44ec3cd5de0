// Stand-in for the social sharing plug-in's JSON reader (ANMiniJSON): parses with System.Text.Json into plain objects.
using System.Collections.Generic;
using System.Text.Json;

namespace ANMiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers
		/// long, other numbers double, then string, bool or null. Null when the text is not JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if(json == null)
			{
				return null;
			}
			try
			{
				using(JsonDocument document = JsonDocument.Parse(json))
				{
					return convert(document.RootElement);
				}
			}
			catch(JsonException)
			{
				return null;
			}
		}

		private static object convert(JsonElement element)
		{
			switch(element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict	= new Dictionary<string, object>();
					foreach(JsonProperty property in element.EnumerateObject())
					{
						dict[property.Name]	= convert(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list	= new List<object>();
					foreach(JsonElement item in element.EnumerateArray())
					{
						list.Add(convert(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if(element.TryGetInt64(out whole))
					{
						return whole;
					}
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
