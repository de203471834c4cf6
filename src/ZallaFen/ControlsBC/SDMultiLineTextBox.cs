using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZallaFen.ControlsBC
{
	/// <summary>
	/// Multi-line, word-wrapping text box whose height can follow its text. The class name is
	/// compared as a string by the chat window.
	/// </summary>
	public class SDMultiLineTextBox : UserControl
	{
		private readonly TextBox _textBox;

		public SDMultiLineTextBox()
		{
			this._textBox = new TextBox();
			this._textBox.Multiline = true;
			this._textBox.WordWrap = true;
			this._textBox.BorderStyle = BorderStyle.None;
			this._textBox.Dock = DockStyle.Fill;
			this._textBox.TextChanged += (sender, e) => this.OnTextChanged(e);
			this.Controls.Add(this._textBox);
			this.Name = "SDMultiLineTextBox";
		}

		public override string Text
		{
			get { return this._textBox.Text; }
			set { this._textBox.Text = value; }
		}

		/// <summary>
		/// Height of the lines the text takes at the current width (without the padding).
		/// </summary>
		public int CalcAutoHeight()
		{
			int lines = this._textBox.GetLineFromCharIndex(this._textBox.TextLength) + 1;
			return lines * (this._textBox.Font.Height + 1) + 4;
		}
	}
}
