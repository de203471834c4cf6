using System;
using System.Windows.Forms;

namespace ZallaFen.Controls.IO
{
	/// <summary>
	/// RichTextBox drawn transparent (on Windows), so a message bubble's gradient shows through it.
	/// The class name is compared as a string by the bubbles.
	/// </summary>
	public class TransparentRichTextBox : RichTextBox
	{
		private const int WS_EX_TRANSPARENT = 0x20;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= WS_EX_TRANSPARENT;
				return cp;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// Mono's RichTextBox drops the runs (bold, headings) of a text formatted before its
			// handle exists, as the message bubbles do; Windows keeps them. Put them back.
			string rtf = this.TextLength > 0 ? this.Rtf : null;
			base.OnHandleCreated(e);
			if (rtf != null && this.Rtf != rtf)
			{
				this.Rtf = rtf;
			}
			this.ShowFromTop();
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			// The colour is the whole text's, as on Windows (Mono would keep the old runs' colour).
			int start = this.SelectionStart;
			int length = this.SelectionLength;
			this.SelectAll();
			this.SelectionColor = this.ForeColor;
			this.Select(start, length);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.ShowFromTop();
		}

		// A display box sized to its text shows it from the top; appending the text (before the
		// size was set) left it scrolled to the end.
		private void ShowFromTop()
		{
			if (this.ReadOnly && this.IsHandleCreated)
			{
				this.Select(0, 0);
				this.ScrollToCaret();
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// Added later into a rounded panel's content: take its background as the panel does.
			for (Control c = this.Parent; c != null; c = c.Parent)
			{
				SDRoundedPanel panel = c as SDRoundedPanel;
				if (panel != null)
				{
					this.BackColor = panel.MiddleColor;
					break;
				}
			}
		}

		/// <summary>
		/// Height that shows all the lines the text takes at the box's current width (wrapped lines
		/// included), without scrolling.
		/// </summary>
		public static int CalcBestHeight(RichTextBox richTextBox)
		{
			int lines = richTextBox.GetLineFromCharIndex(richTextBox.TextLength) + 1;
			int lineHeight = richTextBox.Font.Height + 1;
			int height = lines * lineHeight;
			// Larger runs (headings) make some lines taller: the last character's position tells.
			if (richTextBox.TextLength > 0)
			{
				int bottom = richTextBox.GetPositionFromCharIndex(richTextBox.TextLength - 1).Y + lineHeight;
				height = Math.Max(height, bottom);
			}
			// Room for the box's own margins.
			return height + 8;
		}
	}
}
