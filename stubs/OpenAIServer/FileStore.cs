// Stand-in for the AI text service: its file storage, kept in memory.
using System;
using System.Collections.Generic;
using System.Text;

namespace OpenAIServer
{
	/// <summary>
	/// Uploaded files by id, in upload order.
	/// </summary>
	internal class FileStore
	{
		internal class StoredFile
		{
			public string Id;
			public string FileName;
			public string Purpose;
			public byte[] Content;
			public long CreatedAt;

			public object ToJson()
			{
				return new { id = Id, @object = "file", bytes = Content.Length, created_at = CreatedAt, filename = FileName, purpose = Purpose };
			}
		}

		private readonly List<StoredFile> _files = new List<StoredFile>();

		/// <summary>
		/// Returns every stored file without paging or filtering. The service's file list can be
		/// narrowed by a purpose query parameter.
		/// </summary>
		public List<object> List()
		{
			lock (_files)
			{
				return _files.ConvertAll(f => f.ToJson());
			}
		}

		public StoredFile Add(string fileName, string purpose, byte[] content)
		{
			StoredFile file = new StoredFile
			{
				Id = "file-" + Guid.NewGuid().ToString("N").Substring(0, 24),
				FileName = fileName,
				Purpose = purpose,
				Content = content,
				CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
			};
			lock (_files)
			{
				_files.Add(file);
			}
			return file;
		}

		public bool Delete(string id)
		{
			lock (_files)
			{
				return _files.RemoveAll(f => f.Id == id) > 0;
			}
		}

		/// <summary>
		/// Reads a multipart/form-data body into its parts: field name, file name (null for a plain
		/// field) and content bytes.
		/// </summary>
		public static List<Tuple<string, string, byte[]>> ParseMultipart(byte[] body, string boundary)
		{
			List<Tuple<string, string, byte[]>> parts = new List<Tuple<string, string, byte[]>>();
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			int position = IndexOf(body, delimiter, 0);
			while (position >= 0)
			{
				int partStart = position + delimiter.Length;
				// "--" after the delimiter closes the body.
				if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
				{
					break;
				}
				partStart += 2; // CRLF after the delimiter
				int next = IndexOf(body, delimiter, partStart);
				if (next < 0)
				{
					break;
				}
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				if (headerEnd > 0 && headerEnd < next)
				{
					string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
					int contentStart = headerEnd + 4;
					int contentLength = Math.Max(0, next - 2 - contentStart); // CRLF before the delimiter
					byte[] content = new byte[contentLength];
					Array.Copy(body, contentStart, content, 0, contentLength);
					parts.Add(Tuple.Create(HeaderValue(headers, "name"), HeaderValue(headers, "filename"), content));
				}
				position = next;
			}
			return parts;
		}

		private static string HeaderValue(string headers, string key)
		{
			string marker = " " + key + "=\"";
			int start = headers.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
			if (start < 0)
			{
				marker = ";" + key + "=\"";
				start = headers.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
			}
			if (start < 0)
			{
				return null;
			}
			start += marker.Length;
			int end = headers.IndexOf('"', start);
			return end < 0 ? null : headers.Substring(start, end - start);
		}

		private static int IndexOf(byte[] data, byte[] pattern, int start)
		{
			for (int i = start; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
