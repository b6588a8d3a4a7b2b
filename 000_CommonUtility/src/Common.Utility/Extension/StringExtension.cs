/*
 * Two string helpers: a blank test that treats null, empty and whitespace alike, and a conversion
 * of text to a target type that unwraps Nullable and parses enums.
 */
using System;
using System.Globalization;

namespace Common.Utility.Extension
{
    public static class StringExtension
    {
        /// <summary>
        /// 是否为空
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 转换为指定类型（支持可空类型与枚举）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object ChangeType(this string value, Type type)
        {
            // For int? this yields int, so "5" converts to a boxed 5.
            Type underlyingType = Nullable.GetUnderlyingType(type) ?? type;

            if (underlyingType.IsEnum)
            {
                // Matches enum names without regard to case.
                return Enum.Parse(underlyingType, value, true);
            }

            // The invariant culture makes "1.5" parse the same on every machine.
            return Convert.ChangeType(value, underlyingType, CultureInfo.InvariantCulture);
        }
    }
}
