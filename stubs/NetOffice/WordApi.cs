// Stand-in for Word/NetOffice: Microsoft Word (NetOffice.WordApi) kept in memory: documents with
// per-character formatting, ranges, the selection and Find with Word's wildcards.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using NetOffice.VBIDEApi;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
	#region in-memory objects

	internal sealed class ApplicationCore
	{
		public readonly VBECore Vbe;
		public DocumentCore ActiveDocument;
		public bool ScreenUpdating = true;

		public ApplicationCore()
		{
			this.Vbe = new VBECore(this);
		}
	}

	internal struct CharFormat
	{
		public bool Bold;
		public float Size;
	}

	/// <summary>
	/// A document's text with one format per character, and the ranges that follow its edits.
	/// </summary>
	internal sealed class DocumentCore
	{
		private static readonly CharFormat DefaultFormat = new CharFormat { Bold = false, Size = 11f };

		public readonly ApplicationCore Application;
		public readonly StringBuilder Text = new StringBuilder();
		public readonly List<CharFormat> Formats = new List<CharFormat>();
		public readonly RangeCore Selection;
		public readonly FindCore Find;
		public readonly VBProjectCore Project;

		public DocumentCore(ApplicationCore application)
		{
			this.Application = application;
			this.Project = new VBProjectCore(this);
			this.Selection = new RangeCore(this, 0, 0);
			this.Find = new FindCore();
		}

		/// <summary>
		/// Replaces [start, end) with <paramref name="text"/>. The new text takes the format of
		/// the text it replaces or follows. The selection moves with the edit; when it held the
		/// replaced span it then covers the new text.
		/// </summary>
		public void Replace(int start, int end, string text)
		{
			text = text ?? "";
			CharFormat format = end > start ? this.Formats[start] : start > 0 ? this.Formats[start - 1] : this.Formats.Count > 0 ? this.Formats[0] : DefaultFormat;
			this.Text.Remove(start, end - start).Insert(start, text);
			this.Formats.RemoveRange(start, end - start);
			for (int i = 0; i < text.Length; i++)
			{
				this.Formats.Insert(start + i, format);
			}
			int delta = text.Length - (end - start);
			this.Selection.Start = Move(this.Selection.Start, start, end, delta);
			this.Selection.End = Move(this.Selection.End, start, end, delta);
		}

		private static int Move(int position, int start, int end, int delta)
		{
			if (position >= end)
			{
				return position + delta;
			}
			return position > start ? start : position;
		}
	}

	internal sealed class RangeCore
	{
		public readonly DocumentCore Document;
		public int Start;
		public int End;

		public RangeCore(DocumentCore document, int start, int end)
		{
			this.Document = document;
			this.Start = start;
			this.End = end;
		}

		public string Text
		{
			get { return this.Document.Text.ToString(this.Start, this.End - this.Start); }
			set
			{
				int start = this.Start;
				this.Document.Replace(start, this.End, value);
				this.Start = start;
				this.End = start + (value ?? "").Length;
			}
		}
	}

	internal sealed class FindCore
	{
		public string Text = "";
		public bool Forward = true;
		public WdFindWrap Wrap = WdFindWrap.wdFindStop;
		public bool MatchWildcards;
		/// <summary>Whether formatting is part of the search (Word's Find.Format).</summary>
		public bool Format;

		/// <summary>
		/// The search text as a regex with Word's wildcards (case-sensitive): \x the character x,
		/// ? one character, * any text (shortest), [...] and [!...] a character (not) in the set.
		/// </summary>
		public Regex ToRegex()
		{
			var sb = new StringBuilder();
			string p = this.Text;
			for (int i = 0; i < p.Length; i++)
			{
				char c = p[i];
				if (c == '\\' && i + 1 < p.Length)
				{
					sb.Append(Regex.Escape(p[++i].ToString()));
				}
				else if (c == '?')
				{
					sb.Append(@"[\s\S]");
				}
				else if (c == '*')
				{
					sb.Append(@"[\s\S]*?");
				}
				else if (c == '[')
				{
					int j = i + 1;
					sb.Append('[');
					if (j < p.Length && p[j] == '!')
					{
						sb.Append('^');
						j++;
					}
					for (; j < p.Length && p[j] != ']'; j++)
					{
						if (p[j] == '\\' && j + 1 < p.Length)
						{
							j++;
						}
						sb.Append("\\]^-[".IndexOf(p[j]) >= 0 ? "\\" + p[j] : p[j].ToString());
					}
					sb.Append(']');
					i = j;
				}
				else
				{
					sb.Append(Regex.Escape(c.ToString()));
				}
			}
			return new Regex(sb.ToString());
		}
	}

	#endregion

	/// <summary>
	/// Word. new Application() starts a Word without a document.
	/// </summary>
	public class Application : COMObject
	{
		public Application() : base(null, new ApplicationCore())
		{
		}

		public Application(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal ApplicationCore Core
		{
			get { return (ApplicationCore)this.UnderlyingObject; }
		}

		public string Name
		{
			get { return "Microsoft Word"; }
		}

		public string Version
		{
			get { return "16.0"; }
		}

		public bool ScreenUpdating
		{
			get { return this.Core.ScreenUpdating; }
			set { this.Core.ScreenUpdating = value; }
		}

		public Documents Documents
		{
			get { return new Documents(this, this.Core); }
		}

		/// <summary>
		/// Fails without an open document, as Word does.
		/// </summary>
		public Document ActiveDocument
		{
			get { return new Document(this, this.OpenDocument()); }
		}

		/// <summary>
		/// The selection of the active document.
		/// </summary>
		public Selection Selection
		{
			get { return new Selection(this, this.OpenDocument().Selection); }
		}

		public VBE VBE
		{
			get { return new VBE(this, this.Core.Vbe); }
		}

		private DocumentCore OpenDocument()
		{
			if (this.Core.ActiveDocument == null)
			{
				throw new InvalidOperationException("This command is not available because no document is open.");
			}
			return this.Core.ActiveDocument;
		}
	}

	public class Documents : COMObject
	{
		public Documents(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal ApplicationCore Core
		{
			get { return (ApplicationCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// A new empty document (with an empty VBA project); it becomes the active one.
		/// </summary>
		public Document Add()
		{
			var doc = new DocumentCore(this.Core);
			this.Core.ActiveDocument = doc;
			return new Document(this, doc);
		}
	}

	public class Document : COMObject
	{
		public Document(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal DocumentCore Core
		{
			get { return (DocumentCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// A range over the whole text.
		/// </summary>
		public Range Content
		{
			get { return new Range(this, new RangeCore(this.Core, 0, this.Core.Text.Length)); }
		}

		/// <summary>
		/// True once the project holds a module.
		/// </summary>
		public bool HasVBProject
		{
			get { return this.Core.Project.Components.Count > 0; }
		}

		public VBProject VBProject
		{
			get { return new VBProject(this, this.Core.Project); }
		}
	}

	/// <summary>
	/// A span of a document's text.
	/// </summary>
	public class Range : COMObject
	{
		public Range(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal RangeCore Core
		{
			get { return (RangeCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// Setting replaces the span; the range then covers the new text.
		/// </summary>
		public string Text
		{
			get { return this.Core.Text; }
			set { this.Core.Text = value; }
		}

		public Font Font
		{
			get { return new Font(this, this.Core); }
		}
	}

	/// <summary>
	/// The selection of a document: a range with 0-based Start and End.
	/// </summary>
	public class Selection : COMObject
	{
		public Selection(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal RangeCore Core
		{
			get { return (RangeCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// "" for a caret; setting replaces the selected text and selects the new text.
		/// </summary>
		public string Text
		{
			get { return this.Core.Text; }
			set { this.Core.Text = value; }
		}

		public Application Application
		{
			get { return new Application(this, this.Core.Document.Application); }
		}

		public Range Range
		{
			get { return new Range(this, new RangeCore(this.Core.Document, this.Core.Start, this.Core.End)); }
		}

		public Find Find
		{
			get { return new Find(this, this.Core); }
		}

		public void SetRange(int start, int end)
		{
			int length = this.Core.Document.Text.Length;
			start = Math.Max(0, Math.Min(start, length));
			end = Math.Max(0, Math.Min(end, length));
			this.Core.Start = Math.Min(start, end);
			this.Core.End = Math.Max(start, end);
		}

		public void WholeStory()
		{
			this.SetRange(0, this.Core.Document.Text.Length);
		}

		/// <summary>
		/// Inserts the text after the selection and extends the selection over it.
		/// </summary>
		public void InsertAfter(string text)
		{
			int start = this.Core.Start;
			int end = this.Core.End;
			this.Core.Document.Replace(end, end, text);
			this.Core.Start = start;
			this.Core.End = end + (text ?? "").Length;
		}
	}

	/// <summary>
	/// The format of a range's characters.
	/// </summary>
	public class Font : COMObject
	{
		/// <summary>Word's answer for a property that differs within the range.</summary>
		private const int wdUndefined = 9999999;

		public Font(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal RangeCore Core
		{
			get { return (RangeCore)this.UnderlyingObject; }
		}

		private List<CharFormat> Formats
		{
			get
			{
				DocumentCore doc = this.Core.Document;
				if (this.Core.End > this.Core.Start)
				{
					return doc.Formats.GetRange(this.Core.Start, this.Core.End - this.Core.Start);
				}
				// A caret has the format of the character before it.
				int at = Math.Min(Math.Max(this.Core.Start - 1, 0), doc.Formats.Count - 1);
				return at < 0 ? new List<CharFormat> { new CharFormat { Size = 11f } } : doc.Formats.GetRange(at, 1);
			}
		}

		private void Apply(Func<CharFormat, CharFormat> change)
		{
			List<CharFormat> formats = this.Core.Document.Formats;
			for (int i = this.Core.Start; i < this.Core.End; i++)
			{
				formats[i] = change(formats[i]);
			}
		}

		/// <summary>
		/// -1 (True) when all characters are bold, 0 when none, wdUndefined when mixed.
		/// </summary>
		public int Bold
		{
			get
			{
				List<CharFormat> formats = this.Formats;
				int bold = formats.FindAll(f => f.Bold).Count;
				return bold == formats.Count ? -1 : bold == 0 ? 0 : wdUndefined;
			}
			set { this.Apply(f => { f.Bold = value != 0; return f; }); }
		}

		/// <summary>
		/// Size in points; wdUndefined when the characters differ.
		/// </summary>
		public float Size
		{
			get
			{
				List<CharFormat> formats = this.Formats;
				return formats.TrueForAll(f => f.Size == formats[0].Size) ? formats[0].Size : wdUndefined;
			}
			set { this.Apply(f => { f.Size = value; return f; }); }
		}
	}

	/// <summary>
	/// Find on the selection; its settings stay with the document, as in Word.
	/// </summary>
	public class Find : COMObject
	{
		public Find(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal RangeCore Selection
		{
			get { return (RangeCore)this.UnderlyingObject; }
		}

		private FindCore Core
		{
			get { return this.Selection.Document.Find; }
		}

		public string Text
		{
			get { return this.Core.Text; }
			set { this.Core.Text = value ?? ""; }
		}

		public bool Forward
		{
			get { return this.Core.Forward; }
			set { this.Core.Forward = value; }
		}

		public WdFindWrap Wrap
		{
			get { return this.Core.Wrap; }
			set { this.Core.Wrap = value; }
		}

		public bool MatchWildcards
		{
			get { return this.Core.MatchWildcards; }
			set { this.Core.MatchWildcards = value; }
		}

		public Replacement Replacement
		{
			get { return new Replacement(this, this.Core); }
		}

		/// <summary>
		/// Takes formatting out of the search.
		/// </summary>
		public void ClearFormatting()
		{
			this.Core.Format = false;
		}

		/// <summary>
		/// Searches from the selection's end (backward: its start); with wdFindContinue it goes on
		/// from the other end of the document. A match becomes the selection.
		/// </summary>
		public bool Execute()
		{
			Regex regex = this.Core.ToRegex();
			string text = this.Selection.Document.Text.ToString();
			Match match = Search(regex, text, this.Selection.End);
			if (match == null && this.Core.Wrap == WdFindWrap.wdFindContinue)
			{
				match = Search(regex, text, 0);
			}
			if (match == null)
			{
				return false;
			}
			this.Selection.Start = match.Index;
			this.Selection.End = match.Index + match.Length;
			return true;
		}

		private static Match Search(Regex regex, string text, int from)
		{
			Match m = regex.Match(text, from);
			return m.Success ? m : null;
		}
	}

	/// <summary>
	/// The replacement side of Find.
	/// </summary>
	public class Replacement : COMObject
	{
		public Replacement(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		/// <summary>
		/// Takes formatting out of the replacement; Word's Find.Format covers both sides.
		/// </summary>
		public void ClearFormatting()
		{
			((FindCore)this.UnderlyingObject).Format = false;
		}
	}
}
