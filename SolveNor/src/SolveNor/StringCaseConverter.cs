/*
 * One-way binding converter that changes a string's case with the binding culture according to
 * Mode; non-strings pass through unchanged and ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace SolveNor
{
	public class StringCaseConverter : IValueConverter
	{
		public StringCaseConverterMode Mode
		{
			get;
			set;
		}

		public StringCaseConverter()
		{
			// With the default None mode even strings are returned as they are.
			Mode = StringCaseConverterMode.None;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var s = value as string;
			if (s == null)
			{
				return value;
			}

			switch (Mode)
			{
				case StringCaseConverterMode.ToLower:
					return s.ToLower(culture);
				case StringCaseConverterMode.ToUpper:
					return s.ToUpper(culture);
				default:
					return value;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
