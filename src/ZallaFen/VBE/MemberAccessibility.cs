namespace ZallaFen.VBE
{
	/// <summary>
	/// Accessibility of a VBA procedure, read from its declaration line.
	/// </summary>
	public enum MemberAccessibility
	{
		ma_Unknown,
		ma_Public,
		ma_Private,
		ma_Friend
	}
}
