using TXTextControl;

namespace ZallaFen.Controls.IO
{
	/// <summary>
	/// Conversions through a TX Text Control server control.
	/// </summary>
	public static class SDTextControlFunctions
	{
		/// <summary>
		/// Loads plain <paramref name="text"/> into <paramref name="serverControl"/> and gives it back
		/// saved as <paramref name="streamType"/> (e.g. HTML).
		/// </summary>
		public static string ConvertTextTo(string text, ServerTextControl serverControl, StringStreamType streamType)
		{
			string result;
			serverControl.Load(text ?? "", StringStreamType.PlainText);
			serverControl.Save(out result, streamType);
			return result;
		}
	}
}
