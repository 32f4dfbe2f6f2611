using UnityEngine;

public class TextHelper
{
	public static string AddThousandSeparator(string input)
	{
		// Separator follows the current culture, e.g. "1234567" becomes "1,234,567"; non-integers
		// throw.
		return int.Parse (input).ToString ("N0");
	}

	public static string RemoveThousandSeparator(string input)
	{
		// Removes the current culture's group separator, the one AddThousandSeparator writes.
		return input.Replace (System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, string.Empty);
	}
}
