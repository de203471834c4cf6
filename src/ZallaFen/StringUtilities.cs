using System;
using System.Collections.Generic;

namespace ZallaFen
{
	/// <summary>
	/// Text helpers for lines, sentences and fixed widths.
	/// </summary>
	public static class StringUtilities
	{

		#region Lines

		/// <summary>
		/// Splits at CRLF, LF and CR (one line per break, so CRLF is one break). Null gives no
		/// lines; "a\n" gives "a" and "".
		/// </summary>
		public static string[] SplitInLines(string text)
		{
			if (text == null)
			{
				return new string[0];
			}

			return text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
		}

		/// <summary>
		/// Drops the first <paramref name="count"/> lines; the rest keeps its own line breaks.
		/// </summary>
		public static string RemoveFirstLines(string text, int count)
		{
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}

			int iPos = 0;
			for (int i = 0; i < count; i++)
			{
				int iBreak = text.IndexOfAny(new char[] { '\r', '\n' }, iPos);
				if (iBreak < 0)
				{
					// Fewer lines than asked for: nothing is left.
					return "";
				}

				iPos = iBreak + 1;
				if (text[iBreak] == '\r' && iPos < text.Length && text[iPos] == '\n')
				{
					iPos++;
				}
			}

			return text.Substring(iPos);
		}

		/// <summary>
		/// Removes empty lines and joins the rest with Environment.NewLine. With
		/// <paramref name="removeWhitespaceLines"/> lines holding only spaces or tabs count as
		/// empty too.
		/// </summary>
		public static string RemoveEmptyLines(string text, bool removeWhitespaceLines)
		{
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}

			List<string> lstLines = new List<string>();
			foreach (string sLine in SplitInLines(text))
			{
				bool bEmpty = removeWhitespaceLines ? string.IsNullOrWhiteSpace(sLine) : sLine.Length == 0;
				if (!bEmpty)
				{
					lstLines.Add(sLine);
				}
			}

			return string.Join(Environment.NewLine, lstLines);
		}

		#endregion

		#region Sentences

		/// <summary>
		/// Sentences that occur more than once, in the order they first appear. A sentence ends
		/// after <paramref name="separator"/> (which it keeps) or at a line break; it is compared
		/// trimmed. Sentences of one word are left out, so abbreviations ("Dr.") and numbers are
		/// not taken for repeats.
		/// </summary>
		public static string[] FindRepeatingSentences(string text, string separator)
		{
			List<string> lstRepeating = new List<string>();
			if (string.IsNullOrEmpty(text))
			{
				return lstRepeating.ToArray();
			}

			Dictionary<string, int> dicCount = new Dictionary<string, int>(StringComparer.Ordinal);
			List<string> lstOrder = new List<string>();
			foreach (string sLine in SplitInLines(text))
			{
				int iStart = 0;
				while (iStart < sLine.Length)
				{
					int iEnd = string.IsNullOrEmpty(separator) ? -1 : sLine.IndexOf(separator, iStart, StringComparison.Ordinal);
					iEnd = iEnd < 0 ? sLine.Length : iEnd + separator.Length;

					string sSentence = sLine.Substring(iStart, iEnd - iStart).Trim();
					iStart = iEnd;

					if (sSentence.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length < 2)
					{
						continue;
					}

					int iCount;
					dicCount.TryGetValue(sSentence, out iCount);
					if (iCount == 0)
					{
						lstOrder.Add(sSentence);
					}
					dicCount[sSentence] = iCount + 1;
				}
			}

			foreach (string sSentence in lstOrder)
			{
				if (dicCount[sSentence] > 1)
				{
					lstRepeating.Add(sSentence);
				}
			}

			return lstRepeating.ToArray();
		}

		/// <summary>
		/// Replaces the repeats of each phrase with <paramref name="replacement"/>; the first
		/// occurrence stays, so no content is lost entirely.
		/// </summary>
		public static string ReplacePhrases(string text, string[] phrases, string replacement)
		{
			if (string.IsNullOrEmpty(text) || phrases == null)
			{
				return text ?? "";
			}

			string sResult = text;
			foreach (string sPhrase in phrases)
			{
				if (string.IsNullOrEmpty(sPhrase))
				{
					continue;
				}

				int iFirst = sResult.IndexOf(sPhrase, StringComparison.Ordinal);
				if (iFirst < 0)
				{
					continue;
				}

				int iKeep = iFirst + sPhrase.Length;
				sResult = sResult.Substring(0, iKeep) + sResult.Substring(iKeep).Replace(sPhrase, replacement ?? "");
			}

			return sResult;
		}

		#endregion

		#region Widths and quotes

		/// <summary>
		/// Exactly <paramref name="length"/> characters: padded on the right with
		/// <paramref name="fillChar"/>, or cut.
		/// </summary>
		public static string Fill(string text, int length, char fillChar)
		{
			string sText = text ?? "";
			if (length <= 0)
			{
				return "";
			}

			return sText.Length >= length ? sText.Substring(0, length) : sText.PadRight(length, fillChar);
		}

		/// <summary>
		/// The first <paramref name="maxLength"/> characters of the text (all of it if shorter).
		/// </summary>
		public static string Truncate(string text, int maxLength)
		{
			if (string.IsNullOrEmpty(text) || maxLength <= 0)
			{
				return "";
			}

			return text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		/// <summary>
		/// The text in double quotes, e.g. for a path with spaces on a command line; text already
		/// quoted stays as it is.
		/// </summary>
		public static string AddDoubleQuotes(string text)
		{
			string sText = text ?? "";
			if (sText.Length >= 2 && sText.StartsWith("\"") && sText.EndsWith("\""))
			{
				return sText;
			}

			return "\"" + sText + "\"";
		}

		#endregion
	}
}
