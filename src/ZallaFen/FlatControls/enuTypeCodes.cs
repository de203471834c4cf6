namespace ZallaFen.FlatControls
{
	/// <summary>
	/// Kind of value an SDFlatTextBox takes; None is free text.
	/// </summary>
	public enum enuTypeCodes
	{
		None
	}
}
