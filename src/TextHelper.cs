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
		return input.Replace (",", string.Empty);
	}
}
