// Stand-in for DevExpress WinForms: PanelControl, a bordered panel that the designer initialises through ISupportInitialize.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
	public class PanelControl : Panel, ISupportInitialize
	{
		public PanelControl()
		{
			this.BorderStyle = BorderStyle.FixedSingle;
		}

		// The designer brackets its settings with BeginInit/EndInit; layout waits until they are all in.
		public void BeginInit()
		{
			this.SuspendLayout();
		}

		public void EndInit()
		{
			this.ResumeLayout(true);
		}
	}
}
