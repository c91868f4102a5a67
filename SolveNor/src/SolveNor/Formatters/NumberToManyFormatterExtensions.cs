/*
 * Wraps each integer type's default ToString() text in a NumberToManyFormatter, so a count can be
 * passed straight to string.Format and formatted with a "ru:" or "en:" word list.
 */
using System;

namespace SolveNor.Formatters
{
    public static class NumberToManyFormatterExtensions
    {
        public static IFormattable ToManyFormatter(this byte value)
        {
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this sbyte value)
        {
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this Int16 value)
        {
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this Int32 value)
        {
            // ToString uses the current culture's negative sign, so -21 becomes text ending in
            // "21" and still selects words[0] under the "ru:" rule.
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this Int64 value)
        {
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this UInt16 value)
        {
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this UInt32 value)
        {
            return new NumberToManyFormatter(value.ToString());
        }

        public static IFormattable ToManyFormatter(this UInt64 value)
        {
            return new NumberToManyFormatter(value.ToString());
        }


    }
}
