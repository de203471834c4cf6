using System;
using System.Drawing;
using ScintillaNET;

namespace ScintillaHelpers
{
	/// <summary>
	/// Sets a Scintilla editor up for showing code of one language.
	/// </summary>
	public static class ScintillaHelper
	{
		#region Constants

		private const int _DefaultFontSize = 10;

		/// <summary>
		/// VBA's reserved words and built-in types, as the VB lexer's keyword set 0.
		/// </summary>
		private const string _VBAKeywords =
			"and as boolean byref byte byval call case class const currency date debug declare dim do double each else elseif empty end enum erase error event exit explicit false for friend function get global gosub goto if implements in integer is let lib like long longlong longptr loop me mod module new next not nothing null object on option optional or paramarray preserve print private property public raiseevent redim resume return select set single static step stop string sub then to true type typeof until variant wend while with withevents xor";

		#endregion

		#region Methods

		/// <summary>
		/// Prepares <paramref name="scintilla"/> for <paramref name="language"/> (the tag of a markdown
		/// code fence, e.g. "vba", "python"): "vba"/"vb" get the VB lexer with the VBA keywords, every
		/// other language plain text. With <paramref name="resetStyles"/> all styles are first reset to a
		/// monospace default font.
		/// </summary>
		public static void Prepare(Scintilla scintilla, string language, bool resetStyles)
		{
			if (resetStyles)
			{
				scintilla.Styles[Style.Default].Font = FontFamily.GenericMonospace.Name;
				scintilla.Styles[Style.Default].Size = _DefaultFontSize;
				scintilla.Styles[Style.Default].BackColor = Color.White;
				scintilla.Styles[Style.Default].ForeColor = Color.Black;
				scintilla.StyleClearAll();
			}

			string sLanguage = (language ?? "").Trim().ToLowerInvariant();
			if (sLanguage == "vba" || sLanguage == "vb")
			{
				scintilla.Styles[Style.Vb.Comment].ForeColor = Color.Green;
				scintilla.Styles[Style.Vb.Keyword].ForeColor = Color.Blue;
				scintilla.Styles[Style.Vb.String].ForeColor = Color.Brown;
				scintilla.Styles[Style.Vb.Number].ForeColor = Color.DarkCyan;
				scintilla.SetKeywords(0, _VBAKeywords);
				scintilla.Lexer = Lexer.Vb;
			}
			else
			{
				scintilla.Lexer = Lexer.Null;
			}
		}

		#endregion
	}
}
