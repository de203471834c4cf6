// Stand-in for Word/NetOffice: the interfaces through which Word connects a COM add-in and asks
// for its ribbon. Only the members that Word (here examples/WordHost) calls are declared.
using System;

namespace Extensibility
{
	public enum ext_ConnectMode
	{
		ext_cm_AfterStartup = 0,
		ext_cm_Startup = 1
	}

	public enum ext_DisconnectMode
	{
		ext_dm_HostShutdown = 0
	}

	/// <summary>
	/// The connection of a COM add-in, as the host makes it.
	/// </summary>
	public interface IDTExtensibility2
	{
		void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
	}
}

namespace NetOffice.OfficeApi
{
	/// <summary>
	/// The ribbon control that the host hands to a ribbon callback.
	/// </summary>
	public interface IRibbonControl
	{
		string Id { get; }
		string Tag { get; }
	}
}

namespace NetOffice.OfficeApi.Native
{
	/// <summary>
	/// The host asks the add-in for its ribbon XML; the callbacks that the XML names are called by name.
	/// </summary>
	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}
}
