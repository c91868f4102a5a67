/*
 * A XAML value converter that maps a binding value to the Then of the first matching SwitchCase,
 * or to Else when none matches. Null values match only a case whose When is null. Other values are
 * compared against the remaining cases in order, first as strings with the configured
 * StringComparison, then after TryConvert brings the When value to the bound value's type. A
 * static constructor builds shared preset converters for common string, count, bool and null
 * mappings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace SolveNor
{
    /// <summary>
    /// A general purpose switch converter.
    /// </summary>
    [ContentProperty("Cases")]
    public class SwitchConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Registered as a dependency property so Else can be bound or set in XAML; it defaults to
        /// null.
        /// </summary>
        public static readonly DependencyProperty ElseProperty = DependencyProperty.Register("Else", typeof(object), typeof(SwitchConverter), new PropertyMetadata(null));
        
        public SwitchConverter()
            : this(new SwitchCaseCollection())
        {
        }

        /// <summary>
        /// The public constructor and the presets share this path; a null collection throws, so
        /// Cases is never null.
        /// </summary>
        internal SwitchConverter(SwitchCaseCollection cases)
        {
            if (cases == null)
            {
                throw new ArgumentNullException("cases");
            }

            this.Cases = cases;
            // Case-insensitive by default, so a When of "yes" matches "YES".
            this.StringComparison = StringComparison.OrdinalIgnoreCase;
        }
        /// <summary>
        /// Gets a collection of non-default switch cases.
        /// </summary>
        public SwitchCaseCollection Cases { get; private set; }

        public StringComparison StringComparison { get; set; }

        /// <summary>
        /// Gets or sets the Else value.
        /// </summary>
        public object Else
        {
            get { return GetValue(ElseProperty); }
            set { SetValue(ElseProperty, value); }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inside a design tool every value converts to Else.
            if (DesignerProperties.IsInDesignTool)
            {
                return this.Else;
            }

            SwitchCase switchCase;
            if (value == null)
            {
                // When the value is null then just return the default switch case.
                switchCase = this.Cases.FirstOrDefault(x => x.When == null);
                return (switchCase != null) ? switchCase.Then : this.Else;
            }

            // Cases are tried in collection order and the first match wins; a null When is skipped
            // here because it only serves null values.
            foreach (SwitchCase currentCase in this.Cases.Where(x => x.When != null))
            {
                if (value is string && currentCase.When is string
                    && String.Equals((string)value, (string)currentCase.When, StringComparison))
                {
                    return currentCase.Then;
                }

                // A copy is converted so the stored When value is left untouched.
                var other = currentCase.When;
                // Equality is checked on the bound value: a long 0 against a When of int 0
                // converts the 0 to long and matches, and a string "0" against int 0 converts to
                // "0" and matches.
                if (TryConvert(culture, value, ref other) && value.Equals(other))
                {
                    return currentCase.Then;
                }
            }

            return this.Else;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Returns true once value2 has the type of value1 or can be compared as it is; false when
        /// neither value is IConvertible, or value2 cannot be read as value1's type.
        /// </summary>
        private static bool TryConvert(CultureInfo culture, object value1, ref object value2)
        {
            // value1 is the bound value and is not null, because Convert returns earlier for null;
            // value2 is a When that the filter in Convert keeps non-null.
            var type1 = value1.GetType();
            var type2 = value2.GetType();

            if (type1 == type2)
            {
                // The same type needs no conversion; the caller's Equals decides the match.
                return true;
            }
            else if (type1.IsEnum)
            {
                // Enum names are parsed ignoring case; a name that is not defined does not match.
                try
                {
                    // Any When is read through its text, so either a name string or a member of
                    // another enum with the same name parses.
                    value2 = Enum.Parse(type1, value2.ToString(), true);
                }
                catch (ArgumentException)
                {
                    return false;
                }

                return true;
            }
            else
            {
                var convertable1 = value1 as IConvertible;
                var convertable2 = value2 as IConvertible;
                if (convertable1 != null && convertable2 != null)
                {
                    // Uses the binding culture, so text like "1,5" reads as a decimal only in
                    // cultures with a comma separator; text that is no such value does not match.
                    try
                    {
                        // Only FormatException is caught, so an InvalidCastException or
                        // OverflowException from ChangeType, for example an int When of 300
                        // against a byte value, leaves Convert.
                        value2 = System.Convert.ChangeType(value2, type1, culture);
                    }
                    catch (FormatException)
                    {
                        return false;
                    }

                    return true;
                }
            }

            // Reached when either value is not IConvertible, such as a When of another non-enum
            // class type.
            return false;
        }

        #region Converters
        /// <summary>
        /// Preset converters built once by the static constructor and shared by every binding that
        /// uses them, so changing one's Cases or Else affects all its users.
        /// </summary>
        public static SwitchConverter StringToVisibility { get; private set; }

        public static SwitchConverter StringToVisibilityInvert { get; private set; }

        public static SwitchConverter StringToBool { get; private set; }

        public static SwitchConverter StringToBoolInvert { get; private set; }

        public static SwitchConverter CountToVisibility { get; private set; }

        public static SwitchConverter CountToVisibilityInvert { get; private set; }

        public static SwitchConverter CountToBool { get; private set; }

        public static SwitchConverter CountToBoolInvert { get; private set; }

        public static SwitchConverter BoolToVisibility { get; private set; }

        public static SwitchConverter BoolToVisibilityInvert { get; private set; }

        public static SwitchConverter BoolInvert { get; private set; }

        public static SwitchConverter NullToBool { get; private set; }

        public static SwitchConverter NullToBoolInvert { get; private set; }

        public static SwitchConverter NullToVisibility { get; private set; }

        public static SwitchConverter NullToVisibilityInvert { get; private set; }

        static SwitchConverter()
        {
            // String presets map null and empty text to the case result and other strings to Else,
            // so "abc" gives Visible here and "" gives Collapsed.
            Assign(x => StringToVisibility = x, Visibility.Visible,
                new SwitchCase { When = null, Then = Visibility.Collapsed },
                new SwitchCase { When = string.Empty, Then = Visibility.Collapsed });
            Assign(x => StringToVisibilityInvert = x, Visibility.Collapsed,
                new SwitchCase { When = null, Then = Visibility.Visible },
                new SwitchCase { When = string.Empty, Then = Visibility.Visible });

            Assign(x => StringToBool = x, true,
                new SwitchCase { When = null, Then = false },
                new SwitchCase { When = string.Empty, Then = false });
            Assign(x => StringToBoolInvert = x, false,
                new SwitchCase { When = null, Then = true },
                new SwitchCase { When = string.Empty, Then = true });

            // Count presets compare against an int 0, so a count of 3 gives Else, while 0, or a
            // long or string 0, gives the case result.
            Assign(x => CountToVisibility = x, Visibility.Visible,
                new SwitchCase { When = 0, Then = Visibility.Collapsed });
            Assign(x => CountToVisibilityInvert = x, Visibility.Collapsed,
                new SwitchCase { When = 0, Then = Visibility.Visible });

            Assign(x => BoolToVisibility = x, Visibility.Visible,
                new SwitchCase { When = false, Then = Visibility.Collapsed });
            Assign(x => BoolToVisibilityInvert = x, Visibility.Collapsed,
                new SwitchCase { When = false, Then = Visibility.Visible });

            // BoolInvert maps true to false and everything else, including null and false, to
            // true.
            Assign(x => BoolInvert = x, true, new SwitchCase { When = true, Then = false });

            Assign(x => NullToVisibility = x, Visibility.Visible,
                new SwitchCase { When = null, Then = Visibility.Collapsed });
            Assign(x => NullToVisibilityInvert = x, Visibility.Collapsed,
                new SwitchCase { When = null, Then = Visibility.Visible });

            Assign(x => CountToBool = x, true,
                new SwitchCase { When = 0, Then = false });
            Assign(x => CountToBoolInvert = x, false,
                new SwitchCase { When = 0, Then = true });

            Assign(x => NullToBool = x, true,
                new SwitchCase { When = null, Then = false });
            Assign(x => NullToBoolInvert = x, false,
                new SwitchCase { When = null, Then = true });
        }

        private static void Assign(Action<SwitchConverter> assignment, object _else, params SwitchCase[] extraCases)
        {
            // The assignment lambda picks which preset property receives the finished converter.
            var c = new SwitchConverter { Else = _else };
            foreach (var e in extraCases)
            {
                c.Cases.Add(e);
            }
            assignment(c);
        }
        #endregion Converters
    }
}
