using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZallaFen.Controls.IO;

namespace ZallaFen.FlatControls
{
	/// <summary>
	/// Flat text box: a borderless TextBox inside a rounded (or underlined) border, with a
	/// placeholder text shown while it is empty. The text is read and written through Texts, which
	/// is never the placeholder.
	/// </summary>
	[DefaultEvent("_TextChanged")]
	public class SDFlatTextBox : UserControl
	{
		#region Fields

		private readonly TextBox _textBox;
		private Color _borderColor = Color.MediumSlateBlue;
		private Color _borderFocusColor = Color.HotPink;
		private int _borderSize = 2;
		private int _borderRadius;
		private bool _underlinedStyle;
		private bool _passwordChar;
		private string _placeholderText = "";
		private Color _placeholderColor = Color.DarkGray;
		private bool _placeholderAllwaysVisible;
		// True while the inner box shows the placeholder instead of a text.
		private bool _isPlaceholder;
		// Set while the placeholder is put in or taken out, which is no change of the text.
		private bool _switchingPlaceholder;

		#endregion

		#region Events

		/// <summary>
		/// Raised when the text (Texts) changes; not when the placeholder comes or goes.
		/// </summary>
		public event EventHandler _TextChanged;

		#endregion

		#region Constructor

		public SDFlatTextBox()
		{
			this._textBox = new TextBox();
			this._textBox.BorderStyle = BorderStyle.None;
			this._textBox.Dock = DockStyle.Fill;
			this._textBox.TextChanged += this.TextBox_TextChanged;
			this._textBox.Enter += this.TextBox_Enter;
			this._textBox.GotFocus += this.TextBox_GotFocus;
			this._textBox.Leave += this.TextBox_Leave;
			this._textBox.KeyDown += this.TextBox_KeyDown;
			this._textBox.KeyPress += this.TextBox_KeyPress;
			this.Controls.Add(this._textBox);
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
			this.BackColor = SystemColors.Window;
			this.ForeColor = Color.DimGray;
			this.Padding = new Padding(10, 7, 10, 7);
			this.Size = new Size(250, 30);
		}

		#endregion

		#region Properties

		public Color BorderColor { get { return this._borderColor; } set { this._borderColor = value; this.Invalidate(); } }

		public Color BorderFocusColor { get { return this._borderFocusColor; } set { this._borderFocusColor = value; this.Invalidate(); } }

		public int BorderSize { get { return this._borderSize; } set { this._borderSize = Math.Max(0, value); this.Invalidate(); } }

		public int BorderRadius { get { return this._borderRadius; } set { this._borderRadius = Math.Max(0, value); this.Invalidate(); } }

		/// <summary>
		/// Only a line under the text instead of a border all round.
		/// </summary>
		public bool UnderlinedStyle { get { return this._underlinedStyle; } set { this._underlinedStyle = value; this.Invalidate(); } }

		/// <summary>
		/// Name of the data field the box is bound to by its owner.
		/// </summary>
		public string DataField { get; set; } = "";

		public enuTypeCodes TypeCode { get; set; } = enuTypeCodes.None;

		public int MaxLength { get { return this._textBox.MaxLength; } set { this._textBox.MaxLength = value; } }

		public bool Multiline
		{
			get { return this._textBox.Multiline; }
			set { this._textBox.Multiline = value; this.UpdateHeight(); }
		}

		/// <summary>
		/// Hides the typed characters (the placeholder stays readable).
		/// </summary>
		public bool PasswordChar
		{
			get { return this._passwordChar; }
			set { this._passwordChar = value; this._textBox.UseSystemPasswordChar = value && !this._isPlaceholder; }
		}

		public string PlaceholderText
		{
			get { return this._placeholderText; }
			set
			{
				this._placeholderText = value ?? "";
				if (this._isPlaceholder)
				{
					this.RemovePlaceholder();
				}
				this.SetPlaceholder();
			}
		}

		public Color PlaceholderColor
		{
			get { return this._placeholderColor; }
			set { this._placeholderColor = value; this.UpdateTextColor(); }
		}

		/// <summary>
		/// Keeps the placeholder while the (empty) box has the focus, until something is typed.
		/// </summary>
		public bool PlaceholderAllwaysVisible
		{
			get { return this._placeholderAllwaysVisible; }
			set { this._placeholderAllwaysVisible = value; this.SetPlaceholder(); }
		}

		/// <summary>
		/// The text; "" while the placeholder shows. Null clears it.
		/// </summary>
		public string Texts
		{
			get { return this._isPlaceholder ? "" : this._textBox.Text; }
			set
			{
				this.RemovePlaceholder();
				this._textBox.Text = value ?? "";
				this.SetPlaceholder();
			}
		}

		#endregion

		#region Placeholder

		private void SetPlaceholder()
		{
			if (!this._isPlaceholder && this._textBox.Text.Length == 0 && this._placeholderText.Length > 0 && (!this._textBox.Focused || this._placeholderAllwaysVisible))
			{
				this._switchingPlaceholder = true;
				this._isPlaceholder = true;
				this._textBox.UseSystemPasswordChar = false;
				this._textBox.Text = this._placeholderText;
				this._switchingPlaceholder = false;
				this.UpdateTextColor();
			}
		}

		private void RemovePlaceholder()
		{
			if (this._isPlaceholder)
			{
				this._switchingPlaceholder = true;
				this._isPlaceholder = false;
				this._textBox.Text = "";
				this._textBox.UseSystemPasswordChar = this._passwordChar;
				this._switchingPlaceholder = false;
				this.UpdateTextColor();
			}
		}

		private void UpdateTextColor()
		{
			this._textBox.ForeColor = this._isPlaceholder ? this._placeholderColor : this.ForeColor;
		}

		#endregion

		#region Inner box events

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			if (!this._switchingPlaceholder && this._TextChanged != null)
			{
				this._TextChanged(this, e);
			}
		}

		private void TextBox_Enter(object sender, EventArgs e)
		{
			if (!this._placeholderAllwaysVisible)
			{
				this.RemovePlaceholder();
			}
			this.Invalidate();
		}

		private void TextBox_GotFocus(object sender, EventArgs e)
		{
			// A focused box selects all its text; the placeholder must not look selected.
			if (this._isPlaceholder)
			{
				this._textBox.Select(0, 0);
			}
		}

		private void TextBox_Leave(object sender, EventArgs e)
		{
			this.SetPlaceholder();
			this.Invalidate();
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (this._isPlaceholder)
			{
				// Editing keys must not work on the placeholder; a paste replaces it.
				if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
				{
					e.SuppressKeyPress = true;
				}
				else if (e.Control && e.KeyCode == Keys.V)
				{
					this.RemovePlaceholder();
				}
			}
		}

		private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// The first typed character replaces the placeholder that stayed visible.
			if (this._isPlaceholder && !char.IsControl(e.KeyChar))
			{
				this.RemovePlaceholder();
			}
		}

		#endregion

		#region Overrides

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			this._textBox.Focus();
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			this.UpdateTextColor();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			this._textBox.BackColor = this.BackColor;
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			this._textBox.Font = this.Font;
			this.UpdateHeight();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.UpdateHeight();
		}

		// A single-line box is as high as its text line plus the padding.
		private void UpdateHeight()
		{
			if (!this._textBox.Multiline)
			{
				this.Height = this._textBox.PreferredHeight + this.Padding.Top + this.Padding.Bottom;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Color borderColor = this._textBox.Focused ? this._borderFocusColor : this._borderColor;
			Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
			using (Pen pen = new Pen(borderColor, this._borderSize))
			{
				pen.Alignment = PenAlignment.Inset;
				if (this._underlinedStyle)
				{
					g.DrawLine(pen, 0, this.Height - 1, this.Width, this.Height - 1);
				}
				else if (this._borderRadius > 1)
				{
					RoundedPath.DrawBorder(this, g, this._borderRadius, borderColor, this._borderSize);
				}
				else if (this._borderSize > 0)
				{
					g.DrawRectangle(pen, rect);
				}
			}
		}

		#endregion
	}
}
