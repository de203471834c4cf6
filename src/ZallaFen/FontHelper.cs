using System;
using System.Drawing;

namespace ZallaFen
{
	/// <summary>
	/// Font helpers.
	/// </summary>
	public static class FontHelper
	{
		/// <summary>
		/// The font in another family with the same size, style and unit. The font itself is
		/// returned if the family is not installed or already the one asked for.
		/// </summary>
		public static Font GetFontFromFont(Font font, string fontName)
		{
			if (font == null || string.IsNullOrEmpty(fontName) || string.Equals(font.FontFamily.Name, fontName, StringComparison.OrdinalIgnoreCase))
			{
				return font;
			}

			try
			{
				using (FontFamily family = new FontFamily(fontName))
				{
					if (!family.IsStyleAvailable(font.Style))
					{
						return font;
					}
					return new Font(family, font.Size, font.Style, font.Unit);
				}
			}
			catch (ArgumentException)
			{
				// The family is not installed.
				return font;
			}
		}
	}
}
