/*
 * Lets System.Text.Json read and write Font values as a single JSON string, handing both
 * directions to the System.Drawing font converter's string form.
 */
namespace WELBEZO.Map.Converters
{
    using System;
    using System.Drawing;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    public class FontConverter : JsonConverter<Font>
    {
        private readonly System.Drawing.FontConverter _format;
        public FontConverter()
        {
            _format = new System.Drawing.FontConverter();
        }
        public override Font? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Any token other than a string, including a JSON null, yields a null font rather than
            // an exception.
            if (reader.TokenType == JsonTokenType.String)
            {
                return (Font?)_format.ConvertFromString(reader.GetString()!);
            }
            return null;
        }
        public override void Write(Utf8JsonWriter writer, Font value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(_format.ConvertToString(value));
        }
    }
}
