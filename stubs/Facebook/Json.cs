// Stand-in for the Facebook SDK for Unity: Facebook.MiniJSON.Json (parses a result's text into dictionaries, lists, strings, numbers and booleans).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;

			try
			{
				return Convert(JToken.Parse(json));
			}
			catch (Newtonsoft.Json.JsonReaderException)
			{
				return null;
			}
		}

		private static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(property => property.Name, property => Convert(property.Value));
				case JTokenType.Array:
					return token.Select(Convert).ToList();
				case JTokenType.Integer:
					return token.Value<long>();
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Boolean:
					return token.Value<bool>();
				case JTokenType.Null:
					return null;
				default:
					return token.Value<string>();
			}
		}
	}
}
