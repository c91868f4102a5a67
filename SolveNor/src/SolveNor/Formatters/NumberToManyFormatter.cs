/*
 * Chooses a noun form for a number held as text, when used through IFormattable with a format like
 * "ru:a,b,c" or "en:a,b". A null or blank format returns the number itself, and any other prefix
 * or a wrong word count throws FormatException.
 */
using System;
using System.Linq;

namespace SolveNor.Formatters
{
    sealed class NumberToManyFormatter : IFormattable
    {
        private readonly string strValue;

        public NumberToManyFormatter(string strValue)
        {
            this.strValue = strValue;
        }


        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                return this.strValue;
            }

            if (format.StartsWith("ru:"))
            {
                // Separators are commas, spaces, pipes or semicolons, and empty pieces are
                // dropped, so "a, b, c" is three words.
                var words = format.Substring(3).Split(new[] { ',', ' ', '|', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 3)
                {
                    throw new FormatException();
                }

                if (this.strValue.Length >= 2)
                {
                    // Endings 11 to 19 are checked before the last digit: "112" gives words[2],
                    // while "21" falls through to words[0].
                    if (In(this.strValue.Substring(this.strValue.Length - 2), new[] { "11", "12", "13", "14", "15", "16", "17", "18", "19", }))
                    {
                        return words[2];
                    }
                }


                if (this.strValue.Last() == '1')
                {
                    return words[0];
                }

                // A last digit of 2, 3 or 4, as in "34", takes words[1]; 0 and 5 to 9 take
                // words[2].
                if (In(this.strValue.Last(), '2', '3', '4'))
                {
                    return words[1];
                }

                return words[2];
            }
            else if (format.StartsWith("en:"))
            {
                var words = format.Substring(3).Split(new[] { ',', ' ', '|', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 2)
                {
                    throw new FormatException();
                }

                // Only the exact text "1" is singular, so "-1" and "21" take words[1].
                if (this.strValue == "1")
                {
                    return words[0];
                }

                return words[1];
            }

            throw new FormatException();
        }



        static bool In<T>(T value, params T[] objs)
        {
            return objs.Contains(value);
        }
    }
}
