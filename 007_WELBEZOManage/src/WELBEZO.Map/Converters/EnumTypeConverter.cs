/*
 * Converts enum values to and from strings for a property editor. It shows a member's Description
 * attribute text where one exists and falls back to the member name otherwise.
 */
namespace WELBEZO.Map.Converters
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    public class EnumTypeConverter : EnumConverter
    {
        /// <summary>
        /// The enum type passed to the constructor, which both conversion directions reflect over.
        /// </summary>
        private Type enumType;
        public EnumTypeConverter(Type type) : base(type)
        {
            enumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destType)
        {
            return destType == typeof(string);
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destType)
        {
            // Goes from value to member name to field so the attribute can be read. For example,
            // ShapeType 2 gives "Rectangle" and then that field.
            FieldInfo? fi = enumType.GetField(Enum.GetName(enumType, value!)!);
            DescriptionAttribute? dna = (DescriptionAttribute?)Attribute.GetCustomAttribute(fi!, typeof(DescriptionAttribute));

            if (dna != null)
                return dna.Description;
            else
                return value!.ToString();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? srcType)
        {
            return srcType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            // Checks every public field for a Description equal to the input text, and the first
            // match wins.
            foreach (FieldInfo fi in enumType.GetFields())
            {
                DescriptionAttribute? dna = (DescriptionAttribute?)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

                if ((dna != null) && ((string)value! == dna.Description))
                    return Enum.Parse(enumType, fi.Name)!;
            }
            // No Description matched, so the text is parsed as a member name such as "Circle".
            return Enum.Parse(enumType, (string)value!)!;
        }
    }
}
