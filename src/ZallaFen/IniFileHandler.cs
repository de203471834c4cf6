using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZallaFen
{
	/// <summary>
	/// A flat "key=value" file (settings, window positions, language files). Keys are
	/// case-insensitive; the value is everything after the first "=". Other lines (comments,
	/// section headers, blank lines) are kept as they are. <see cref="SetValue"/> writes the file
	/// at once; reading a missing file gives empty values, and later writes create it.
	/// </summary>
	public class IniFileHandler
	{

		#region Class: Types

		/// <summary>
		/// How file errors reach the caller.
		/// </summary>
		public enum enuExHandling
		{
			/// <summary>The exception is returned to (thrown at) the caller.</summary>
			ExReturn
		}

		/// <summary>
		/// One line of the file: a pair, or (Key null) a line kept as it is.
		/// </summary>
		private class IniLine
		{
			public string Key;
			public string Value;
			public string Raw;
		}

		#endregion

		#region Class: Members

		private readonly object _lock = new object();
		private readonly List<IniLine> _lines = new List<IniLine>();
		private readonly Dictionary<string, IniLine> _index = new Dictionary<string, IniLine>(StringComparer.OrdinalIgnoreCase);
		private string _filePath = "";
		private Encoding _encoding = new UTF8Encoding(false);

		#endregion

		#region Class: Properties

		/// <summary>
		/// The file last read, where values are written; "" before the first Read.
		/// </summary>
		public string FilePath
		{
			get
			{
				return this._filePath;
			}
		}

		#endregion

		#region Class: Methods

		public void Read(string filePath)
		{
			this.Read(filePath, enuExHandling.ExReturn);
		}

		/// <summary>
		/// Loads the file; a missing file gives no values, and the path is kept for writing.
		/// </summary>
		public void Read(string filePath, enuExHandling exHandling)
		{
			lock (this._lock)
			{
				this._filePath = filePath ?? "";
				this._lines.Clear();
				this._index.Clear();
				this._encoding = new UTF8Encoding(false);

				if (string.IsNullOrEmpty(this._filePath) || !File.Exists(this._filePath))
				{
					return;
				}

				foreach (string sLine in StringUtilities.SplitInLines(ReadAllText(this._filePath, out this._encoding)))
				{
					IniLine line = new IniLine { Raw = sLine };
					int iEquals = sLine.IndexOf('=');
					string sKey = iEquals > 0 ? sLine.Substring(0, iEquals).Trim() : "";
					if (sKey.Length > 0 && !sKey.StartsWith(";") && !sKey.StartsWith("#") && !sKey.StartsWith("["))
					{
						line.Key = sKey;
						line.Value = sLine.Substring(iEquals + 1);
					}
					this._lines.Add(line);

					// The first of two equal keys counts, as with Windows' profile functions.
					if (line.Key != null && !this._index.ContainsKey(line.Key))
					{
						this._index.Add(line.Key, line);
					}
				}

				// A final line break gives an empty last entry that is not a line of its own.
				if (this._lines.Count > 0 && this._lines[this._lines.Count - 1].Key == null && this._lines[this._lines.Count - 1].Raw.Length == 0)
				{
					this._lines.RemoveAt(this._lines.Count - 1);
				}
			}
		}

		/// <summary>
		/// The value of the key as text, or <paramref name="defaultValue"/> if the key is missing.
		/// </summary>
		public object GetValue(string key, object defaultValue)
		{
			lock (this._lock)
			{
				IniLine line;
				if (key != null && this._index.TryGetValue(key.Trim(), out line))
				{
					return line.Value;
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Sets the value (as text, e.g. "True") and writes the file at once.
		/// </summary>
		public void SetValue(string key, object value)
		{
			if (string.IsNullOrEmpty(key) || key.Trim().Length == 0)
			{
				throw new ArgumentException("Kein Schlüssel angegeben.", "key");
			}

			// One line per value: line breaks would start new (possibly "key=...") lines.
			string sValue = DataHandler.CString(value).Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
			string sKey = key.Trim();

			lock (this._lock)
			{
				IniLine line;
				if (!this._index.TryGetValue(sKey, out line))
				{
					line = new IniLine { Key = sKey };
					this._lines.Add(line);
					this._index.Add(sKey, line);
				}
				line.Value = sValue;

				this.WriteFile();
			}
		}

		/// <summary>
		/// Writes all values to <see cref="FilePath"/>.
		/// </summary>
		public void Write(enuExHandling exHandling)
		{
			lock (this._lock)
			{
				this.WriteFile();
			}
		}

		private void WriteFile()
		{
			// Without a file (no Read yet) the values live in memory only.
			if (string.IsNullOrEmpty(this._filePath))
			{
				return;
			}

			StringBuilder sbText = new StringBuilder();
			foreach (IniLine line in this._lines)
			{
				sbText.Append(line.Key != null ? line.Key + "=" + line.Value : line.Raw);
				sbText.Append(Environment.NewLine);
			}

			string sFolder = Path.GetDirectoryName(Path.GetFullPath(this._filePath));
			if (!string.IsNullOrEmpty(sFolder))
			{
				Directory.CreateDirectory(sFolder);
			}
			File.WriteAllText(this._filePath, sbText.ToString(), this._encoding);
		}

		/// <summary>
		/// Text of a file in the encoding it was written in: a byte order mark decides, else UTF-8
		/// if the bytes are valid UTF-8, else Windows-1252 (language files are saved in 1252).
		/// </summary>
		internal static string ReadAllText(string filePath, out Encoding encoding)
		{
			byte[] abData = File.ReadAllBytes(filePath);

			using (StreamReader reader = new StreamReader(new MemoryStream(abData), new UTF8Encoding(false, true), true))
			{
				try
				{
					string sText = reader.ReadToEnd();
					encoding = reader.CurrentEncoding;
					if (encoding is UTF8Encoding)
					{
						bool bBom = abData.Length >= 3 && abData[0] == 0xEF && abData[1] == 0xBB && abData[2] == 0xBF;
						encoding = new UTF8Encoding(bBom);
					}
					return sText;
				}
				catch (DecoderFallbackException)
				{
				}
			}

			encoding = Encoding.GetEncoding(1252);
			return encoding.GetString(abData);
		}

		#endregion
	}
}
