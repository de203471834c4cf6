// Stand-in for DevExpress WinForms: XtraForm with its LookAndFeel (skin) and Appearance, as frmSettings uses them.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
	/// <summary>
	/// The skin a form is drawn with; here only its name is kept (the skins themselves are DevExpress's).
	/// </summary>
	public class UserLookAndFeel
	{
		public string SkinName { get; private set; } = "DevExpress Style";

		public void SetSkinStyle(string skinName)
		{
			if (!string.IsNullOrEmpty(skinName))
			{
				this.SkinName = skinName;
			}
		}
	}
}

namespace DevExpress.Utils
{
	public class AppearanceOptions
	{
		private readonly AppearanceObject _owner;
		private bool _useFont;

		internal AppearanceOptions(AppearanceObject owner)
		{
			this._owner = owner;
		}

		/// <summary>
		/// The appearance's font takes effect only while this is set.
		/// </summary>
		public bool UseFont
		{
			get { return this._useFont; }
			set { this._useFont = value; this._owner.Apply(); }
		}
	}

	public class AppearanceObject
	{
		private readonly Control _control;
		private Font _font;

		public AppearanceObject(Control control)
		{
			this._control = control;
			this.Options = new AppearanceOptions(this);
		}

		public AppearanceOptions Options { get; private set; }

		public Font Font
		{
			get { return this._font ?? this._control.Font; }
			set { this._font = value; this.Apply(); }
		}

		internal void Apply()
		{
			if (this.Options.UseFont && this._font != null)
			{
				this._control.Font = this._font;
			}
		}
	}
}

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
		public XtraForm()
		{
			this.LookAndFeel = new DevExpress.LookAndFeel.UserLookAndFeel();
			this.Appearance = new DevExpress.Utils.AppearanceObject(this);
		}

		public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; private set; }

		public DevExpress.Utils.AppearanceObject Appearance { get; private set; }
	}
}
