/*
 * Inserts a space at each lower-to-upper case boundary, so runs of capitals and digits stay
 * joined.
 */
using System.Text.RegularExpressions;

public static class StringEx
{
	// "StepsTaken" becomes "Steps Taken"
	public static string CamelToSpace(string text)
	{
		return Regex.Replace(text, "(?<=[a-z])(?=[A-Z])", " ");
	}
}
