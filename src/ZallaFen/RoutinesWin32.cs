using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZallaFen
{
	/// <summary>
	/// System helpers: user, network, processes and windows. Managed calls only, so they run on
	/// Windows and under Mono alike.
	/// </summary>
	public static class RoutinesWin32
	{

		#region Properties

		/// <summary>
		/// Name of the logged-on user.
		/// </summary>
		public static string WindowsUserName
		{
			get
			{
				return Environment.UserName;
			}
		}

		/// <summary>
		/// This machine's own IPv4 address as its network interfaces report it (the first
		/// interface that is up and not loopback); "" if there is none. No outside service is asked.
		/// </summary>
		public static string IPAddressExternal
		{
			get
			{
				try
				{
					foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
					{
						if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						{
							continue;
						}

						foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
						{
							if (address.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address.Address))
							{
								return address.Address.ToString();
							}
						}
					}
				}
				catch (Exception)
				{
				}

				return "";
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// True if a network connection is available.
		/// </summary>
		public static bool ConnectionExists()
		{
			try
			{
				return NetworkInterface.GetIsNetworkAvailable();
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Starts a program with the given command line; with <paramref name="waitForExit"/> it
		/// returns only when the program has ended.
		/// </summary>
		public static void ExecProgram(string path, string arguments, bool waitForExit)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(path, arguments ?? "");
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;

			using (Process process = Process.Start(startInfo))
			{
				if (waitForExit && process != null)
				{
					process.WaitForExit();
				}
			}
		}

		/// <summary>
		/// Joins "Key=Value" items into one command line, separated by spaces. Values that may hold
		/// spaces must already be quoted (StringUtilities.AddDoubleQuotes).
		/// </summary>
		public static string PrepareStartArgs(List<string> arguments)
		{
			List<string> lstArgs = new List<string>();
			if (arguments != null)
			{
				foreach (string sArg in arguments)
				{
					if (!string.IsNullOrEmpty(sArg))
					{
						lstArgs.Add(sArg);
					}
				}
			}

			return string.Join(" ", lstArgs);
		}

		/// <summary>
		/// Allows TLS 1.2 for the framework's web requests (older defaults would fail on HTTPS).
		/// </summary>
		public static void PrepareWebClientForSSL()
		{
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Operating system facts.
		/// </summary>
		public static class OSInfo
		{
			/// <summary>
			/// True on a Windows Server installation (registry InstallationType "Server" or
			/// "Server Core"); false on workstations and on other systems.
			/// </summary>
			public static bool IsWindowsServer()
			{
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					return false;
				}

				try
				{
					string sType = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallationType", ""));
					return sType.StartsWith("Server", StringComparison.OrdinalIgnoreCase);
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// A window of the add-in, given by its handle.
		/// </summary>
		public class Window
		{
			private readonly IntPtr _handle;

			public Window(IntPtr handle)
			{
				this._handle = handle;
			}

			/// <summary>
			/// Brings this window to the front.
			/// </summary>
			public void Activate()
			{
				Activate(this._handle);
			}

			/// <summary>
			/// Brings the add-in's form behind the handle to the front (restored if minimized).
			/// Handles of other programs' windows are left alone.
			/// </summary>
			public static void Activate(IntPtr handle)
			{
				Control control = Control.FromHandle(handle);
				Form form = control as Form ?? (control != null ? control.FindForm() : null);
				if (form == null || form.IsDisposed)
				{
					return;
				}

				// The wait form calls this from its own thread; the form is touched on its own.
				if (form.InvokeRequired)
				{
					form.BeginInvoke(new MethodInvoker(() => Activate(handle)));
					return;
				}

				if (form.WindowState == FormWindowState.Minimized)
				{
					form.WindowState = FormWindowState.Normal;
				}
				form.Activate();
			}
		}

		/// <summary>
		/// A window handle as an owner for dialogs (MessageBox.Show).
		/// </summary>
		public class WindowWrapper : IWin32Window
		{
			private readonly IntPtr _handle;

			public WindowWrapper(IntPtr handle)
			{
				this._handle = handle;
			}

			public IntPtr Handle
			{
				get
				{
					return this._handle;
				}
			}
		}

		#endregion
	}
}
