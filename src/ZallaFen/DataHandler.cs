using System;
using System.Globalization;

namespace ZallaFen
{
	/// <summary>
	/// VB-style conversions. Null, DBNull and text that does not convert give the empty value of
	/// the target type (0, false, "", DateTime.MinValue) instead of an exception, because the
	/// values come from ini files, data rows and controls that may hold anything.
	/// </summary>
	public static class DataHandler
	{

		#region Conversions

		/// <summary>
		/// Text of a value; null and DBNull give "".
		/// </summary>
		public static string CString(object value)
		{
			if (IsEmpty(value))
			{
				return "";
			}

			string sValue = value as string;
			if (sValue != null)
			{
				return sValue;
			}

			IFormattable formattable = value as IFormattable;
			if (formattable != null)
			{
				return formattable.ToString(null, CultureInfo.CurrentCulture);
			}

			return value.ToString();
		}

		/// <summary>
		/// Boolean of a value: "True"/"False" in any case, or a number (not 0 = true, as in VB).
		/// </summary>
		public static bool CBoolean(object value)
		{
			if (IsEmpty(value))
			{
				return false;
			}

			if (value is bool)
			{
				return (bool)value;
			}

			string sValue = CString(value).Trim();
			bool bResult;
			if (bool.TryParse(sValue, out bResult))
			{
				return bResult;
			}

			double dValue;
			if (TryParseDouble(sValue, out dValue))
			{
				return dValue != 0;
			}

			return false;
		}

		/// <summary>
		/// Integer of a value; fractions are rounded as VB's CInt does (to even on .5).
		/// </summary>
		public static int CInt(object value)
		{
			if (IsEmpty(value))
			{
				return 0;
			}

			if (value is int)
			{
				return (int)value;
			}

			if (value is bool)
			{
				// VB's True is -1.
				return (bool)value ? -1 : 0;
			}

			double dValue = CDouble(value);
			if (double.IsNaN(dValue) || dValue > int.MaxValue || dValue < int.MinValue)
			{
				return 0;
			}

			return (int)Math.Round(dValue, MidpointRounding.ToEven);
		}

		/// <summary>
		/// Double of a value; text is read in the current culture, else invariant (".").
		/// </summary>
		public static double CDouble(object value)
		{
			if (IsEmpty(value))
			{
				return 0;
			}

			if (value is double)
			{
				return (double)value;
			}

			if (value is bool)
			{
				return (bool)value ? -1 : 0;
			}

			if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime))
			{
				try
				{
					return Convert.ToDouble(value, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					return 0;
				}
			}

			double dValue;
			if (TryParseDouble(CString(value), out dValue))
			{
				return dValue;
			}

			return 0;
		}

		/// <summary>
		/// Date of a value; text is read in the current culture (as ToShortDateString writes it),
		/// else invariant. Otherwise DateTime.MinValue.
		/// </summary>
		public static DateTime CDate(object value)
		{
			if (IsEmpty(value))
			{
				return DateTime.MinValue;
			}

			if (value is DateTime)
			{
				return (DateTime)value;
			}

			string sValue = CString(value).Trim();
			DateTime dtValue;
			if (DateTime.TryParse(sValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtValue))
			{
				return dtValue;
			}

			if (DateTime.TryParse(sValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
			{
				return dtValue;
			}

			return DateTime.MinValue;
		}

		/// <summary>
		/// True if the value is a number or text that reads as one (surrounding spaces allowed).
		/// </summary>
		public static bool IsNumeric(object value)
		{
			if (IsEmpty(value) || value is bool || value is char || value is DateTime)
			{
				return false;
			}

			if (value is IConvertible && !(value is string))
			{
				return true;
			}

			double dValue;
			return TryParseDouble(CString(value), out dValue);
		}

		#endregion

		#region Helpers

		private static bool IsEmpty(object value)
		{
			return value == null || value is DBNull;
		}

		private static bool TryParseDouble(string text, out double result)
		{
			result = 0;
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}

			// Without thousands separators first, so "1.5" is not read as 15 in a culture whose
			// group separator is ".", then invariant, then the culture's full number format.
			NumberStyles styles = NumberStyles.Float;
			return double.TryParse(text, styles, CultureInfo.CurrentCulture, out result)
				|| double.TryParse(text, styles, CultureInfo.InvariantCulture, out result)
				|| double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out result);
		}

		#endregion
	}
}
