using System;
using System.Windows.Forms;

namespace ZallaFen
{
	/// <summary>
	/// Shows exceptions to the user in as much detail as <see cref="ErrorMessagesLevel"/> asks.
	/// </summary>
	public class ExHandler
	{

		#region Class: Types

		/// <summary>
		/// How much of an exception is shown.
		/// </summary>
		public enum enuMessageLevel
		{
			/// <summary>The message only.</summary>
			Message,
			/// <summary>The message, the inner exceptions and the stack trace.</summary>
			ShowAll
		}

		#endregion

		#region Class: Members

		private string _dialogTitle = "";

		#endregion

		#region Class: Constructors

		public ExHandler()
		{
		}

		public ExHandler(string baseName)
		{
			this.BaseName = baseName;
		}

		#endregion

		#region Class: Properties

		/// <summary>
		/// Name of the program part the handler reports for.
		/// </summary>
		public string BaseName { get; set; } = "";

		/// <summary>
		/// Title of the error dialog; BaseName while none is set.
		/// </summary>
		public string DialogTitle
		{
			get
			{
				return string.IsNullOrEmpty(this._dialogTitle) ? this.BaseName : this._dialogTitle;
			}
			set
			{
				this._dialogTitle = value ?? "";
			}
		}

		public enuMessageLevel ErrorMessagesLevel { get; set; } = enuMessageLevel.Message;

		#endregion

		#region Class: Methods

		/// <summary>
		/// Shows the exception in an error dialog.
		/// </summary>
		public void ShowException(Exception ex)
		{
			MessageBox.Show(ExHandlerFunctions.ExMessage(ex, this.ErrorMessagesLevel), this.DialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion
	}
}
