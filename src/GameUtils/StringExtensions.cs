/*
 * String helpers: FormerPart returns the text before the first separator and LatterPart the text
 * after the last one, each empty when the separator is absent or starts the string;
 * FirstCharToUpper capitalises the first character.
 */
namespace GameUtils
{
	public static class StringExtensions
	{
		public static string FormerPart(this string str, string separator, bool includeSeparator = false) {
			if (string.IsNullOrEmpty(separator) || string.IsNullOrEmpty(str))
				return string.Empty;
			int index = str.IndexOf(separator);
			if (index == 0 || index == -1) {
				return string.Empty;
			}
			// "a.b.c" with "." gives "a", or "a." when the separator is included.
			if (includeSeparator)
				index += separator.Length;
			return str.Substring(0, index);
		}

		public static string LatterPart(this string str, string separator, bool includeSeparator = false) {
			if (string.IsNullOrEmpty(separator) || string.IsNullOrEmpty(str))
				return string.Empty;
			int index = str.LastIndexOf(separator);
			if (index == 0 || index == -1) {
				return string.Empty;
			}
			// "a.b.c" with "." gives "c", or ".c" when the separator is included.
			if (!includeSeparator)
				index += separator.Length;
			return str.Substring(index, str.Length - index);
		}

		public static string FirstCharToUpper (this string input)
		{
			if (string.IsNullOrEmpty (input))
				return input;

			return input [0].ToString ().ToUpper () + input.Substring (1);
		}
	}
}
