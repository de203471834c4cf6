using System;
using System.Text;

namespace ZallaFen
{
	/// <summary>
	/// Text of an exception for dialogs and logs.
	/// </summary>
	public static class ExHandlerFunctions
	{
		/// <summary>
		/// The message; with <paramref name="detailed"/> also the inner exceptions and the stack
		/// trace.
		/// </summary>
		public static string ExMessage(Exception ex, bool detailed)
		{
			if (ex == null)
			{
				return "";
			}

			if (!detailed)
			{
				return ex.Message;
			}

			StringBuilder sbText = new StringBuilder();
			sbText.Append(ex.Message);
			sbText.Append(Environment.NewLine).Append("Typ: ").Append(ex.GetType().FullName);

			// Inner exceptions often hold the real cause (e.g. the IOException behind a failed
			// load), so each level is listed.
			for (Exception exInner = ex.InnerException; exInner != null; exInner = exInner.InnerException)
			{
				sbText.Append(Environment.NewLine).Append("Innere Ausnahme: ").Append(exInner.Message);
				sbText.Append(" (").Append(exInner.GetType().FullName).Append(")");
			}

			if (!string.IsNullOrEmpty(ex.StackTrace))
			{
				sbText.Append(Environment.NewLine).Append("Aufrufliste:").Append(Environment.NewLine).Append(ex.StackTrace);
			}

			return sbText.ToString();
		}

		/// <summary>
		/// The exception as <paramref name="level"/> asks: the message, or everything.
		/// </summary>
		public static string ExMessage(Exception ex, ExHandler.enuMessageLevel level)
		{
			return ExMessage(ex, level == ExHandler.enuMessageLevel.ShowAll);
		}
	}
}
