namespace ZallaFen.VBE
{
	/// <summary>
	/// Kind of a VBA procedure, read from its declaration line.
	/// </summary>
	public enum MemberType
	{
		mt_Unknown,
		mt_Sub,
		mt_Function,
		mt_PropertyGetter,
		mt_PropertyLetter,
		mt_PropertySetter
	}
}
