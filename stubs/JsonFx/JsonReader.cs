// Stand-in for JsonFx (JsonFx.Json): JsonReader, handing on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        private readonly string _input;

        public JsonReader(string input)
        {
            _input = input;
        }

        public T Deserialize<T>()
        {
            return Deserialize<T>(_input);
        }

        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, JsonWriter.Settings);
        }
    }
}
