// Stand-in for Word/NetOffice: the enums of Office, the VBA editor and Word that the add-in uses,
// with the values of the real object model.

namespace NetOffice.OfficeApi.Enums
{
	public enum MsoBarPosition
	{
		msoBarLeft = 0,
		msoBarTop = 1,
		msoBarBottom = 3,
		msoBarFloating = 4,
		msoBarPopup = 5
	}

	public enum MsoControlType
	{
		msoControlButton = 1,
		msoControlPopup = 10
	}
}

namespace NetOffice.VBIDEApi.Enums
{
	public enum vbext_ComponentType
	{
		vbext_ct_StdModule = 1,
		vbext_ct_ClassModule = 2
	}

	public enum vbext_ProcKind
	{
		vbext_pk_Proc = 0,
		vbext_pk_Let = 1,
		vbext_pk_Set = 2,
		vbext_pk_Get = 3
	}
}

namespace NetOffice.WordApi.Enums
{
	public enum WdFindWrap
	{
		wdFindStop = 0,
		wdFindContinue = 1
	}
}
