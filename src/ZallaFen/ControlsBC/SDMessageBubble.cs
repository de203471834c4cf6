using System.Drawing;
using System.Windows.Forms;
using ZallaFen.Controls.IO;

namespace ZallaFen.ControlsBC
{
	/// <summary>
	/// Chat bubble for text without code: a rounded gradient panel holding one rich text box, inset
	/// by half the border radius. The class name is compared as a string by the chat window.
	/// </summary>
	public class SDMessageBubble : UserControl
	{
		#region Fields

		private readonly SDRoundedPanel _panel;
		private readonly TransparentRichTextBox _textBox;

		#endregion

		#region Constructor

		public SDMessageBubble()
		{
			this._panel = new SDRoundedPanel();
			this._textBox = new TransparentRichTextBox();
			this.SuspendLayout();
			this._panel.BorderRadius = 20;
			this._panel.Dock = DockStyle.Fill;
			this._panel.Name = "sdRoundedPanel";
			this._textBox.BorderStyle = BorderStyle.None;
			this._textBox.Name = "richTextBox";
			this._panel.Controls.Add(this._textBox);
			this.Controls.Add(this._panel);
			this.Name = "SDMessageBubble";
			this.Size = new Size(300, 60);
			this.ResumeLayout(false);
			this.PlaceTextBox();
		}

		#endregion

		#region Properties

		public SDRoundedPanel Panel { get { return this._panel; } }

		public RichTextBox TextBox { get { return this._textBox; } }

		#endregion

		#region Methods

		/// <summary>
		/// Height that shows the whole text at the current width, with the panel's rounded margins.
		/// </summary>
		public int CalcBestHeight()
		{
			this.PlaceTextBox();
			return TransparentRichTextBox.CalcBestHeight(this._textBox) + this._panel.BorderRadius;
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			this.PlaceTextBox();
		}

		// The text box keeps clear of the rounded corners: half the radius on every side.
		private void PlaceTextBox()
		{
			int inset = this._panel.BorderRadius / 2;
			this._textBox.SetBounds(inset, inset, System.Math.Max(1, this.Width - 2 * inset), System.Math.Max(1, this.Height - 2 * inset));
		}

		#endregion
	}
}
