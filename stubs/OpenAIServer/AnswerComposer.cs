// Stand-in for the AI text service: works out an answer from the request's own text (no model).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace OpenAIServer
{
	/// <summary>
	/// Builds the stand-in's answers: it restates the first line of the message and, when the
	/// message holds VBA code, returns that code with a comment line above each procedure.
	/// </summary>
	internal static class AnswerComposer
	{
		/// <summary>
		/// A procedure header, e.g. "Private Function Sum(" or "Property Get Name(".
		/// </summary>
		private const string HeaderPattern = @"(?:(?:Public|Private|Friend)\s+)?(?:Static\s+)?(?:Sub|Function|Property\s+(?:Get|Let|Set))\s+([A-Za-z_]\w*)\s*\(";

		private static readonly Regex HeaderAnywhere = new Regex(@"(?<![\w.])" + HeaderPattern, RegexOptions.IgnoreCase);
		private static readonly Regex HeaderLine = new Regex(@"^(\s*)" + HeaderPattern, RegexOptions.IgnoreCase);
		private static readonly Regex FencedBlock = new Regex("```[^\\n]*\\n(.*?)```", RegexOptions.Singleline);
		private static readonly Regex Word = new Regex(@"\S+");
		private static readonly Regex ChunkPiece = new Regex(@"\s*\S+\s*");

		/// <summary>
		/// The answer of choice <paramref name="choice"/>; choices after the first get a line that
		/// names them.
		/// </summary>
		public static string Compose(string message, int choice)
		{
			string text = ReadAsModel(message);
			StringBuilder answer = new StringBuilder();
			answer.Append("Antwort auf: ").Append(FirstLine(text));

			string code = FindCode(text);
			if (code != null)
			{
				answer.Append("\n\n```vba\n");
				if (choice > 0)
				{
					answer.Append("' Alternative ").Append(choice).Append('\n');
				}
				answer.Append(CommentProcedures(code)).Append("\n```");
			}
			else if (choice > 0)
			{
				answer.Append("\n\nAlternative ").Append(choice);
			}
			return answer.ToString();
		}

		/// <summary>
		/// Cuts the answer after <paramref name="maxTokens"/> words (one word counts as one token
		/// here) and gives the finish reason: "length" when cut, else "stop".
		/// </summary>
		public static string Limit(string answer, int? maxTokens, out string finishReason)
		{
			finishReason = "stop";
			if (maxTokens.HasValue && maxTokens.Value >= 0)
			{
				MatchCollection words = Word.Matches(answer);
				if (words.Count > maxTokens.Value)
				{
					finishReason = "length";
					if (maxTokens.Value == 0)
					{
						return "";
					}
					Match last = words[maxTokens.Value - 1];
					return answer.Substring(0, last.Index + last.Length);
				}
			}
			return answer;
		}

		/// <summary>
		/// The pieces a streamed answer is sent in: one word each, with the white space around it,
		/// so that joined they give the answer again.
		/// </summary>
		public static List<string> Chunks(string answer)
		{
			List<string> result = new List<string>();
			foreach (Match m in ChunkPiece.Matches(answer))
			{
				result.Add(m.Value);
			}
			if (result.Count == 0 && answer.Length > 0)
			{
				result.Add(answer);
			}
			return result;
		}

		/// <summary>
		/// The message as a model reads it: backslashes and quotes are text, and any line break is
		/// a line break.
		/// </summary>
		private static string ReadAsModel(string message)
		{
			return (message ?? "")
				.Replace("\r\n", "\n").Replace('\r', '\n');
		}

		private static string FirstLine(string text)
		{
			foreach (string line in text.Split('\n'))
			{
				if (line.Trim().Length > 0)
				{
					return line.Trim();
				}
			}
			return "";
		}

		/// <summary>
		/// The first fenced block, else everything from the first procedure header on; null when
		/// the text holds neither.
		/// </summary>
		private static string FindCode(string text)
		{
			Match fenced = FencedBlock.Match(text);
			if (fenced.Success)
			{
				return fenced.Groups[1].Value.TrimEnd();
			}
			Match header = HeaderAnywhere.Match(text);
			if (header.Success)
			{
				return text.Substring(header.Index).TrimEnd();
			}
			return null;
		}

		private static string CommentProcedures(string code)
		{
			StringBuilder result = new StringBuilder();
			string[] lines = code.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				Match header = HeaderLine.Match(lines[i]);
				if (header.Success)
				{
					result.Append(header.Groups[1].Value).Append("' Prozedur: ").Append(header.Groups[2].Value).Append('\n');
				}
				result.Append(lines[i]);
				if (i < lines.Length - 1)
				{
					result.Append('\n');
				}
			}
			return result.ToString();
		}
	}
}
