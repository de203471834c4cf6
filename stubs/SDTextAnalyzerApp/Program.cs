// Stand-in for the external text extractor SDTextAnalyzerApp: writes the text of a text file to ResultPath (no OCR of images or PDFs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SDTextAnalyzerApp
{
	internal static class Program
	{
		/// <summary>
		/// Arguments are "Key=Value" (FilePath, ResultPath, OCRExportPath, ShowProgress, ShowMessages,
		/// DeleteImageFiles). Exit code 0: text written; 1: the file has no text; 2: bad arguments.
		/// </summary>
		private static int Main(string[] args)
		{
			Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string arg in args)
			{
				int pos = arg.IndexOf('=');
				if (pos > 0)
				{
					options[arg.Substring(0, pos).Trim()] = arg.Substring(pos + 1).Trim().Trim('"');
				}
			}

			string filePath;
			string resultPath;
			if (!options.TryGetValue("FilePath", out filePath) || !options.TryGetValue("ResultPath", out resultPath) || !File.Exists(filePath))
			{
				Console.Error.WriteLine("Usage: SDTextAnalyzerApp FilePath=<file> ResultPath=<text file> [OCRExportPath=<folder>]");
				return 2;
			}

			string text = ReadText(filePath);
			if (string.IsNullOrWhiteSpace(text))
			{
				// Images and other binary files would need OCR, which the stand-in doesn't do: no result.
				return 1;
			}
			File.WriteAllText(resultPath, text, new UTF8Encoding(false));
			return 0;
		}

		/// <summary>
		/// The file's text, or null when it is binary (has NUL bytes outside a UTF-16 text).
		/// </summary>
		private static string ReadText(string filePath)
		{
			byte[] bytes = File.ReadAllBytes(filePath);
			bool utf16 = bytes.Length >= 2 && ((bytes[0] == 0xFF && bytes[1] == 0xFE) || (bytes[0] == 0xFE && bytes[1] == 0xFF));
			if (!utf16 && Array.IndexOf(bytes, (byte)0) >= 0)
			{
				return null;
			}
			using (StreamReader reader = new StreamReader(new MemoryStream(bytes), DetectEncoding(bytes), true))
			{
				return reader.ReadToEnd();
			}
		}

		// UTF-8 when the bytes are valid UTF-8, else the Windows code page the office files use.
		private static Encoding DetectEncoding(byte[] bytes)
		{
			try
			{
				new UTF8Encoding(false, true).GetString(bytes);
				return Encoding.UTF8;
			}
			catch (DecoderFallbackException)
			{
				return Encoding.GetEncoding(1252);
			}
		}
	}
}
