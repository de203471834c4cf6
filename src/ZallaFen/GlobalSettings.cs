using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZallaFen
{
	/// <summary>
	/// Settings shared by all forms of the add-in.
	/// </summary>
	public static class GlobalSettings
	{
		private static Font _winFormsDefaultFont;

		/// <summary>
		/// The font for text in the add-in's forms: the family of the system's dialog font (Segoe
		/// UI on current Windows) in 9 pt, else the framework's control font. One shared instance;
		/// don't dispose.
		/// </summary>
		public static Font WinFormsDefaultFont
		{
			get
			{
				if (_winFormsDefaultFont == null)
				{
					Font font = null;
					try
					{
						// The size is fixed, as the systems differ (Mono reports 11 pt).
						font = new Font(SystemFonts.MessageBoxFont.FontFamily, 9f);
					}
					catch (Exception)
					{
					}
					_winFormsDefaultFont = font ?? Control.DefaultFont;
				}

				return _winFormsDefaultFont;
			}
		}

		/// <summary>
		/// Family name of <see cref="WinFormsDefaultFont"/>.
		/// </summary>
		public static string WinFormsDefaultFontName
		{
			get
			{
				return WinFormsDefaultFont.FontFamily.Name;
			}
		}
	}
}
