using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ZallaFen
{
	/// <summary>
	/// Path, file and text-type helpers.
	/// </summary>
	public static class Routines
	{

		#region Paths

		/// <summary>
		/// The path with (<paramref name="addSlash"/> true) or without a trailing directory
		/// separator, so file names can be appended directly. An empty path stays empty.
		/// </summary>
		public static string AddSlashToPath(string path, bool addSlash)
		{
			if (string.IsNullOrEmpty(path))
			{
				return "";
			}

			string sPath = path.TrimEnd('\\', '/');
			if (addSlash)
			{
				return sPath + Path.DirectorySeparatorChar;
			}

			// The root "/" keeps its separator.
			return sPath.Length == 0 ? path.Substring(0, 1) : sPath;
		}

		/// <summary>
		/// File name of a path, with or without its extension. Both "\" and "/" separate folders,
		/// so Windows paths read the same here.
		/// </summary>
		public static string FileName(string path, bool withExtension)
		{
			string sName = NamePart(path);
			if (withExtension)
			{
				return sName;
			}

			int iDot = sName.LastIndexOf('.');
			return iDot > 0 ? sName.Substring(0, iDot) : sName;
		}

		/// <summary>
		/// Extension of a file name without the dot ("Module1.bas" gives "bas"); "" if it has none.
		/// </summary>
		public static string FileExtension(string path)
		{
			string sName = NamePart(path);
			int iDot = sName.LastIndexOf('.');
			return iDot > 0 ? sName.Substring(iDot + 1) : "";
		}

		private static string NamePart(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return "";
			}

			int iSlash = path.LastIndexOfAny(new char[] { '\\', '/' });
			return path.Substring(iSlash + 1);
		}

		/// <summary>
		/// Lets the user pick an existing file; "" if the dialog is cancelled.
		/// </summary>
		public static string FileOpenDialog(string filter)
		{
			using (OpenFileDialog oFD = new OpenFileDialog())
			{
				oFD.Filter = filter;
				oFD.CheckFileExists = true;
				oFD.Multiselect = false;
				if (oFD.ShowDialog() == DialogResult.OK)
				{
					return oFD.FileName;
				}
			}

			return "";
		}

		#endregion

		#region Text types

		/// <summary>
		/// True if the text is an HTML document (an html, head or body element or an HTML
		/// doctype), not merely text that mentions a tag.
		/// </summary>
		public static bool IsHtmlMail(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			return Regex.IsMatch(text, @"<\s*(!DOCTYPE\s+html|html|head|body)\b", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// True if the text is RTF (starts with "{\rtf").
		/// </summary>
		public static bool IsRTFMail(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			return text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);
		}

		#endregion
	}
}
