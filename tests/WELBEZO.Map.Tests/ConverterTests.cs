/*
 * Checks two converters. A TypeDescriptor converter shows enum members by their description text
 * on a property wrapper, and a System.Text.Json converter stores a Font as one string value.
 */
using System.ComponentModel;
using System.Drawing;
using System.Text.Json;
using WELBEZO.Map.Converters;
using WELBEZO.Map.Enums;
using WELBEZO.Map.Property;
using Xunit;
using FontConverter = WELBEZO.Map.Converters.FontConverter;

namespace WELBEZO.Map.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void EnumTypeConverter_ShowsAndParsesDescriptions()
        {
            var stock = new Stock { StockState = StockState.Full };
            // The converter is found through the StockState property of the StockProperty wrapper,
            // not through the enum type itself.
            var converter = TypeDescriptor.GetProperties(new StockProperty(stock))["StockState"].Converter;

            Assert.IsType<EnumTypeConverter>(converter);
            Assert.Equal("满容器", converter.ConvertToString(StockState.Full));
            Assert.Equal(StockState.Empty, converter.ConvertFromString("空容器"));
            // Parsing accepts either the description text or the member name.
            Assert.Equal(StockState.Full, converter.ConvertFromString("Full"));
            Assert.True(converter.CanConvertFrom(typeof(string)) && !converter.CanConvertTo(typeof(int)));
        }

        [Fact]
        public void FontConverter_WritesAFontAsAStringAndReadsItBack()
        {
            var options = new JsonSerializerOptions { Converters = { new FontConverter() } };
            var font = new Font("DejaVu Sans", 12.5f, FontStyle.Bold);

            string json = JsonSerializer.Serialize(font, options);
            var read = JsonSerializer.Deserialize<Font>(json, options);

            // The leading quote shows the font was written as a JSON string rather than an object.
            // A JSON null reads back as a null Font.
            Assert.StartsWith("\"", json);
            Assert.Equal((font.Name, font.Size, font.Style), (read.Name, read.Size, read.Style));
            Assert.Null(JsonSerializer.Deserialize<Font>("null", options));
        }
    }
}
