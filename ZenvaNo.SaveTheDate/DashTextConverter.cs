/*
 * Maps a "-" placeholder to the integer 0 when reading JSON and writes 0 back as "-", so numeric
 * fields can hold a dash.
 */
using System;
using Newtonsoft.Json;

namespace ZenvaNo.SaveTheDate
{
    public class DashTextConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value.Equals("-"))
            {
                return 0;
            }

            return serializer.Deserialize<int>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var number = (int)value;
            // Every value is written as a JSON string, e.g. 7 becomes "7" and 0 becomes "-".
            var text = number == 0 ? "-" : number.ToString();

            serializer.Serialize(writer, text);
        }
    }
}
