// Stand-in for TX Text Control: ServerTextControl, the windowless text engine, loading plain text and saving it as plain text or HTML.
using System;
using System.Net;
using System.Text;

namespace TXTextControl
{
	public enum StringStreamType
	{
		PlainText,
		HTMLFormat
	}

	public class ServerTextControl
	{
		private bool _created;
		private string _text = "";

		/// <summary>
		/// Makes the engine ready; Load and Save need it first, as in the real control.
		/// </summary>
		public void Create()
		{
			this._created = true;
		}

		public void Load(string text, StringStreamType type)
		{
			this.CheckCreated();
			this._text = text ?? "";
		}

		public void Save(out string text, StringStreamType type)
		{
			this.CheckCreated();
			text = type == StringStreamType.HTMLFormat ? ToHtml(this._text) : this._text;
		}

		private void CheckCreated()
		{
			if (!this._created)
			{
				throw new InvalidOperationException("ServerTextControl.Create must be called first.");
			}
		}

		// One paragraph per line, as the control writes its paragraphs; empty lines stay as empty paragraphs.
		private static string ToHtml(string text)
		{
			StringBuilder html = new StringBuilder("<html><body>");
			string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			foreach (string line in lines)
			{
				html.Append("<p>").Append(line.Length == 0 ? "&nbsp;" : WebUtility.HtmlEncode(line)).Append("</p>");
			}
			return html.Append("</body></html>").ToString();
		}
	}
}
