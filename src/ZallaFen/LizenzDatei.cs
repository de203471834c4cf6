using System;
using System.Text;

namespace ZallaFen
{
	/// <summary>
	/// Reads the lines of a licence file (System.liz).
	/// </summary>
	public class LizenzDatei
	{
		/// <summary>
		/// Line <paramref name="lineNumber"/> (1-based) of the file. A line the file does not have
		/// throws, so a shortened file cannot pass the licence check with empty values.
		/// </summary>
		public string ReadLine(string fileName, int lineNumber)
		{
			Encoding encoding;
			string[] asLines = StringUtilities.SplitInLines(IniFileHandler.ReadAllText(fileName, out encoding));

			// "a\r\nb\r\n" has two lines, not three.
			int iCount = asLines.Length;
			if (iCount > 0 && asLines[iCount - 1].Length == 0)
			{
				iCount--;
			}

			if (lineNumber < 1 || lineNumber > iCount)
			{
				throw new ArgumentOutOfRangeException("lineNumber", lineNumber, "Die Lizenzdatei hat keine Zeile " + lineNumber + ".");
			}

			return asLines[lineNumber - 1];
		}
	}
}
