using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZallaFen
{
	/// <summary>
	/// Colours of the add-in's skins for controls that are not skinned themselves (the chat's
	/// flat buttons).
	/// </summary>
	public class SkinHelper
	{

		#region Class: Types

		/// <summary>
		/// Skin elements whose colour is asked for.
		/// </summary>
		public enum DevExpressColorElementType
		{
			/// <summary>Face of a button.</summary>
			Button,
			/// <summary>Lines between grid rows (used for borders).</summary>
			GridViewRowRules
		}

		#endregion

		#region Class: Members

		// Button face and row-rule colours per skin name.
		private static readonly Dictionary<string, Color[]> _skinColors = new Dictionary<string, Color[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Black", new Color[] { Color.FromArgb(71, 71, 71), Color.FromArgb(102, 102, 102) } }
		};

		private readonly string _skinName;

		#endregion

		#region Class: Constructors

		public SkinHelper(string skinName)
		{
			this._skinName = skinName ?? "";
		}

		#endregion

		#region Class: Methods

		/// <summary>
		/// Colour of the element in this skin; a skin without own colours gets the system's
		/// control colours.
		/// </summary>
		public Color GetBackColor(DevExpressColorElementType elementType)
		{
			Color[] aColors;
			if (_skinColors.TryGetValue(this._skinName, out aColors))
			{
				return elementType == DevExpressColorElementType.Button ? aColors[0] : aColors[1];
			}

			return elementType == DevExpressColorElementType.Button ? SystemColors.Control : SystemColors.ControlDark;
		}

		#endregion
	}
}
