// Stand-in for ScintillaNET: the Scintilla code editor control, here over the framework's rich text box (styles, VB keywords colouring).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ScintillaNET
{
	public enum WrapMode
	{
		None
	}

	public enum IndentView
	{
		LookBoth
	}

	public enum Lexer
	{
		Null,
		Vb
	}

	/// <summary>
	/// One text style; Default (32) is the editor's own look, the others colour what the lexer finds.
	/// </summary>
	public class Style
	{
		public const int Default = 32;

		public static class Vb
		{
			public const int Comment = 1;
			public const int Number = 2;
			public const int Keyword = 3;
			public const int String = 4;
		}

		private readonly Scintilla _owner;
		private readonly int _index;
		private Color _backColor = Color.White;
		private Color _foreColor = Color.Black;
		private string _font;
		private int _size;

		internal Style(Scintilla owner, int index, string font, int size)
		{
			this._owner = owner;
			this._index = index;
			this._font = font;
			this._size = size;
		}

		public Color BackColor { get { return this._backColor; } set { this._backColor = value; this.Changed(); } }
		public Color ForeColor { get { return this._foreColor; } set { this._foreColor = value; this.Changed(); } }
		public string Font { get { return this._font; } set { this._font = value; this.Changed(); } }
		public int Size { get { return this._size; } set { this._size = value; this.Changed(); } }

		internal void CopyFrom(Style other)
		{
			this._foreColor = other._foreColor;
		}

		private void Changed()
		{
			this._owner.OnStyleChanged(this._index);
		}
	}

	public class StyleCollection
	{
		private readonly Style[] _styles = new Style[256];

		internal StyleCollection(Scintilla owner, string font, int size)
		{
			for (int i = 0; i < this._styles.Length; i++)
			{
				this._styles[i] = new Style(owner, i, font, size);
			}
		}

		public Style this[int index] { get { return this._styles[index]; } }

		public int Count { get { return this._styles.Length; } }
	}

	public class LineCollection
	{
		private readonly Scintilla _owner;

		internal LineCollection(Scintilla owner)
		{
			this._owner = owner;
		}

		/// <summary>
		/// Lines of the text; an empty editor has one (empty) line, as in Scintilla.
		/// </summary>
		public int Count
		{
			get { return this._owner.Text.Split('\n').Length; }
		}
	}

	public class Scintilla : RichTextBox
	{
		private StyleCollection _styles;
		private string _keywords = "";
		private Lexer _lexer = Lexer.Null;
		private bool _colouring;

		public Scintilla()
		{
			this.WordWrap = false;
			this.AcceptsTab = true;
			this.DetectUrls = false;
			this._styles = new StyleCollection(this, base.Font.Name, (int)Math.Round(base.Font.SizeInPoints));
		}

		public StyleCollection Styles { get { return this._styles; } }

		public new LineCollection Lines { get { return new LineCollection(this); } }

		public WrapMode WrapMode { get; set; }

		/// <summary>
		/// Kept for the caller; the stand-in draws no guides.
		/// </summary>
		public IndentView IndentationGuides { get; set; }

		public Lexer Lexer
		{
			get { return this._lexer; }
			set { this._lexer = value; this.Colourise(); }
		}

		/// <summary>
		/// Caret end of the selection; setting it before SelectionStart collapses the selection there.
		/// </summary>
		public int SelectionEnd
		{
			get { return this.SelectionStart + this.SelectionLength; }
			set
			{
				this.SelectionLength = value - this.SelectionStart;
			}
		}

		public void SetKeywords(int set, string keywords)
		{
			this._keywords = keywords ?? "";
		}

		/// <summary>
		/// Inserts at the caret and puts the caret after the text.
		/// </summary>
		public void AddText(string text)
		{
			int pos = this.SelectionStart;
			this.Select(pos, 0);
			this.SelectedText = text;
			this.Select(pos + text.Length, 0);
		}

		public void ClearAll()
		{
			this.Clear();
		}

		/// <summary>
		/// Gives every style the look of the Default style.
		/// </summary>
		public void StyleClearAll()
		{
			for (int i = 0; i < this._styles.Count; i++)
			{
				if (i != Style.Default)
				{
					this._styles[i].CopyFrom(this._styles[Style.Default]);
				}
			}
		}

		internal void OnStyleChanged(int index)
		{
			if (index == Style.Default)
			{
				Style style = this._styles[index];
				this.BackColor = style.BackColor;
				this.ForeColor = style.ForeColor;
				if (!string.IsNullOrEmpty(style.Font) && style.Size > 0 && (style.Font != this.Font.Name || style.Size != (int)Math.Round(this.Font.SizeInPoints)))
				{
					this.Font = new Font(style.Font, style.Size);
				}
			}
			this.Colourise();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// The framework's box under Mono loses its colours when it gets its window.
			base.OnHandleCreated(e);
			this.Colourise();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			this.Colourise();
		}

		// The VB lexer: comments, strings and numbers first, keywords in what is left.
		private void Colourise()
		{
			if (this._colouring || this._styles == null || this.TextLength == 0)
			{
				return;
			}
			this._colouring = true;
			int start = this.SelectionStart;
			int length = this.SelectionLength;
			try
			{
				this.SelectAll();
				this.SelectionColor = this._styles[Style.Default].ForeColor;
				if (this._lexer == Lexer.Vb)
				{
					string text = this.Text;
					string keywords = this._keywords;
					string pattern = "(?<c>'[^\\n]*)|(?<s>\"[^\"\\n]*\"?)|(?<n>\\b\\d+(\\.\\d+)?\\b)";
					if (keywords.Trim().Length > 0)
					{
						pattern += "|(?<k>\\b(" + string.Join("|", Array.ConvertAll(keywords.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), Regex.Escape)) + ")\\b)";
					}
					foreach (Match m in Regex.Matches(text, pattern, RegexOptions.IgnoreCase))
					{
						int style = m.Groups["c"].Success ? Style.Vb.Comment : m.Groups["s"].Success ? Style.Vb.String : m.Groups["n"].Success ? Style.Vb.Number : Style.Vb.Keyword;
						this.Select(m.Index, m.Length);
						this.SelectionColor = this._styles[style].ForeColor;
					}
				}
			}
			finally
			{
				this.Select(start, length);
				this._colouring = false;
			}
		}
	}
}
