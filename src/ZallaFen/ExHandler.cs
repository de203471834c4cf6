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

		private string _baseName = "";
		private string _dialogTitle = "";
		private enuMessageLevel _errorMessagesLevel = enuMessageLevel.Message;

		#endregion

		#region Class: Constructors

		public ExHandler()
		{
		}

		public ExHandler(string baseName)
		{
			this._baseName = baseName ?? "";
		}

		#endregion

		#region Class: Properties

		/// <summary>
		/// Name of the program part the handler reports for.
		/// </summary>
		public string BaseName
		{
			get
			{
				return this._baseName;
			}
			set
			{
				this._baseName = value ?? "";
			}
		}

		/// <summary>
		/// Title of the error dialog; BaseName while none is set.
		/// </summary>
		public string DialogTitle
		{
			get
			{
				return string.IsNullOrEmpty(this._dialogTitle) ? this._baseName : this._dialogTitle;
			}
			set
			{
				this._dialogTitle = value ?? "";
			}
		}

		public enuMessageLevel ErrorMessagesLevel
		{
			get
			{
				return this._errorMessagesLevel;
			}
			set
			{
				this._errorMessagesLevel = value;
			}
		}

		#endregion

		#region Class: Methods

		/// <summary>
		/// Shows the exception in an error dialog.
		/// </summary>
		public void ShowException(Exception ex)
		{
			MessageBox.Show(ExHandlerFunctions.ExMessage(ex, this._errorMessagesLevel), this.DialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion
	}
}
