using System;
using System.Collections.Generic;

namespace ZallaFen
{
	/// <summary>
	/// "key=value" pairs in one text, split by <see cref="ParamDelimiter"/> (default "|"), e.g.
	/// "TextType=Code|Text=...|Language=vba". The text is parsed when a value is read, so a
	/// delimiter set after construction applies.
	/// </summary>
	public class ParamString
	{

		#region Class: Constructors

		public ParamString(string value)
		{
			this.String = value ?? "";
		}

		#endregion

		#region Class: Properties

		/// <summary>
		/// Separator between the pairs.
		/// </summary>
		public string ParamDelimiter { get; set; } = "|";

		/// <summary>
		/// The whole text as given.
		/// </summary>
		public string String { get; }

		#endregion

		#region Class: Methods

		/// <summary>
		/// Value of the key (case-insensitive), "" if it is missing.
		/// </summary>
		public string GetValue(string key)
		{
			string sValue;
			if (key != null && this.Parse().TryGetValue(key, out sValue))
			{
				return sValue;
			}

			return "";
		}

		private Dictionary<string, string> Parse()
		{
			Dictionary<string, string> dicValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string sKey = null;
			foreach (string sPart in this.String.Split(new string[] { this.ParamDelimiter }, StringSplitOptions.None))
			{
				int iEquals = sPart.IndexOf('=');
				if (iEquals > 0 && IsKey(sPart.Substring(0, iEquals)))
				{
					sKey = sPart.Substring(0, iEquals);
					if (!dicValues.ContainsKey(sKey))
					{
						dicValues[sKey] = sPart.Substring(iEquals + 1);
					}
				}
				else if (sKey != null)
				{
					// A value may hold the delimiter itself (code or a markdown table with "|"):
					// a part that does not start with "name=" belongs to the value before it.
					dicValues[sKey] = dicValues[sKey] + this.ParamDelimiter + sPart;
				}
			}

			return dicValues;
		}

		private static bool IsKey(string text)
		{
			if (!(char.IsLetter(text[0]) || text[0] == '_'))
			{
				return false;
			}

			foreach (char c in text)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_'))
				{
					return false;
				}
			}

			return true;
		}

		#endregion
	}
}
