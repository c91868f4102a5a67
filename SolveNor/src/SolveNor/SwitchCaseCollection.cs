using System.Collections.ObjectModel;

namespace SolveNor
{
	/// <summary>

	/// A collection of <see cref="SwitchCase"/>.

	/// </summary>
	public sealed class SwitchCaseCollection : Collection<SwitchCase>
	{
		/// <summary>
		/// Internal so that only SwitchConverter creates the collection its Cases property exposes.
		/// </summary>
		internal SwitchCaseCollection()
		{
		}

		/// <summary>

		/// Adds a case to the collection.

		/// </summary>
		/// <param name="when">The value to compare against.</param>

		/// <param name="then">The value of the conversion if the case is matched.</param>

		public void Add(object when, object then)
		{
			// Lets XAML and code add a case from a pair of values without building a SwitchCase by
			// hand.
			this.Add(
				new SwitchCase
					{
						When = when,
						Then = then,
					});
		}
	}
}
