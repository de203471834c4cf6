using System.Windows.Forms;

namespace ZallaFen.Controls.IO
{
	/// <summary>
	/// FlowLayoutPanel for message lists: double-buffered, so adding and resizing many bubbles
	/// doesn't flicker.
	/// </summary>
	public class SDFlowLayoutPanel : FlowLayoutPanel
	{
		public SDFlowLayoutPanel()
		{
			this.DoubleBuffered = true;
		}
	}
}
