/*
 * Paints a flat button whose only visible border is a rounded outline drawn by RoundedPath. The
 * constructor turns off the built-in flat border, and each border setter clamps its value and
 * repaints. OnPaint lets the base button paint first and then draws the outline over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZallaFen.Controls.IO;

namespace ZallaFen.FlatControls
{
	/// <summary>
	/// Flat button with a rounded border; the corners outside the border show the parent's
	/// background.
	/// </summary>
	public class SDFlatButton : Button
	{
		#region Fields

		private int _borderSize;
		private int _borderRadius = 5;
		private Color _borderColor = Color.LightSteelBlue;

		#endregion

		#region Constructor

		public SDFlatButton()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderSize = 0;
			// Repaints the whole control on every resize, so the rounded outline is redrawn at the
			// new size and not just over the newly exposed strip.
			this.ResizeRedraw = true;
		}

		#endregion

		#region Properties

		public int BorderSize
		{
			get { return this._borderSize; }
			set { this._borderSize = Math.Max(0, value); this.Invalidate(); }
		}

		public int BorderRadius
		{
			get { return this._borderRadius; }
			set { this._borderRadius = Math.Max(0, value); this.Invalidate(); }
		}

		public Color BorderColor
		{
			get { return this._borderColor; }
			set { this._borderColor = value; this.Invalidate(); }
		}

		public Color BackgroundColor
		{
			get { return this.BackColor; }
			set { this.BackColor = value; }
		}

		public Color TextColor
		{
			get { return this.ForeColor; }
			set { this.ForeColor = value; }
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			// Only a radius of 0 or 1 together with a border size of 0 leaves the plain rectangle.
			// The defaults (radius 5, size 0) still reach DrawBorder.
			if (this._borderRadius <= 1 && this._borderSize == 0)
			{
				return;
			}
			RoundedPath.DrawBorder(this, pevent.Graphics, this._borderRadius, this._borderColor, this._borderSize);
		}

		#endregion
	}
}
