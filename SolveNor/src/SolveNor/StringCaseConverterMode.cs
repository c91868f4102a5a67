/*
 * Declares an enum of three string case modes: None, ToLower, ToUpper.
 */
namespace SolveNor
{
	public enum StringCaseConverterMode
	{
		None,
		ToLower,
		ToUpper,
	}
}
