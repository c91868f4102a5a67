/*
 * One When/Then pair for SwitchConverter, stored as dependency properties so either side can be
 * bound in XAML.
 */
using System.Windows;
using System.Windows.Markup;

namespace SolveNor
{
	/// <summary>
	/// ContentProperty makes the element's inner content the Then value, so only When needs an
	/// attribute.
	/// </summary>
	[ContentProperty("Then")]
	public sealed class SwitchCase : DependencyObject
	{
		public static readonly DependencyProperty WhenProperty = DependencyProperty.Register("When", typeof(object), typeof(SwitchCase), new PropertyMetadata(null));

		public static readonly DependencyProperty ThenProperty = DependencyProperty.Register("Then", typeof(object), typeof(SwitchCase), new PropertyMetadata(null));

		public SwitchCase()
		{
		}

		public object When
		{
			get
			{
				return GetValue(WhenProperty);
			}

			set
			{
				SetValue(WhenProperty, value);
			}
		}

		public object Then
		{
			get
			{
				return GetValue(ThenProperty);
			}

			set
			{
				SetValue(ThenProperty, value);
			}
		}
	}
}
