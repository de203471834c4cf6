using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.VBIDEApi.Enums;

namespace WordHost
{
	/// <summary>
	/// Word's part for the add-in and no more: a document with its VBA project, the connection
	/// of the add-in, clicks on its command bar buttons and ribbon controls, and the disconnection.
	/// </summary>
	public class Host
	{
		#region Class: Members

		private readonly NetOffice.WordApi.Application _word;
		private readonly EvveTia.EvveTia _addIn;
		private XDocument _ribbon;

		#endregion

		#region Class: Constructors

		public Host(NetOffice.WordApi.Application word, EvveTia.EvveTia addIn)
		{
			this._word = word;
			this._addIn = addIn;
		}

		#endregion

		#region Class: Properties

		public NetOffice.WordApi.Application Word
		{
			get { return this._word; }
		}

		public EvveTia.EvveTia AddIn
		{
			get { return this._addIn; }
		}

		/// <summary>
		/// The ribbon XML the add-in gave on connection.
		/// </summary>
		public string RibbonXml { get; private set; }

		#endregion

		#region Class: Static Methods

		/// <summary>
		/// Word with one document holding <paramref name="text"/> (selection START-END, default a
		/// caret at 0) and one VBA component per file (".bas" a standard module, else a class
		/// module, named after the file). The code pane of <paramref name="codeSelect"/>
		/// ("MODULE:LINE[-LINE]") is the active one with those lines selected, else the first module's.
		/// </summary>
		public static NetOffice.WordApi.Application NewWord(string text, string select, IList<string> moduleFiles, string codeSelect)
		{
			NetOffice.WordApi.Application word = new NetOffice.WordApi.Application();
			NetOffice.WordApi.Document doc = word.Documents.Add();
			doc.Content.Text = text ?? "";
			if (!string.IsNullOrEmpty(select))
			{
				int[] range = ParseRange(select, "--select");
				word.Selection.SetRange(range[0], range[1]);
			}

			foreach (string file in moduleFiles ?? new string[0])
			{
				vbext_ComponentType type = file.EndsWith(".bas", StringComparison.OrdinalIgnoreCase) ? vbext_ComponentType.vbext_ct_StdModule : vbext_ComponentType.vbext_ct_ClassModule;
				var component = doc.VBProject.VBComponents.Add(type);
				component.Name = Path.GetFileNameWithoutExtension(file);
				component.CodeModule.AddFromString(File.ReadAllText(file));
			}

			if (!string.IsNullOrEmpty(codeSelect))
			{
				int colon = codeSelect.LastIndexOf(':');
				if (colon <= 0)
				{
					throw new ArgumentException("--code-select expects MODULE:LINE[-LINE]: " + codeSelect);
				}
				var codeModule = doc.VBProject.VBComponents[codeSelect.Substring(0, colon)].CodeModule;
				int[] lines = ParseRange(codeSelect.Substring(colon + 1), "--code-select");
				codeModule.CodePane.Show();
				// Whole lines: from the first column of the first line to the end of the last.
				codeModule.CodePane.SetSelection(lines[0], 1, lines[1], codeModule.Lines(lines[1], 1).Length + 1);
			}
			else if (moduleFiles != null && moduleFiles.Count > 0)
			{
				doc.VBProject.VBComponents[Path.GetFileNameWithoutExtension(moduleFiles[0])].CodeModule.CodePane.Show();
			}
			return word;
		}

		private static int[] ParseRange(string value, string option)
		{
			string[] parts = value.Split('-');
			int start;
			int end;
			if (parts.Length > 2 || !int.TryParse(parts[0], out start) || !int.TryParse(parts[parts.Length - 1], out end) || end < start)
			{
				throw new ArgumentException(option + " expects START[-END]: " + value);
			}
			return new int[] { start, end };
		}

		#endregion

		#region Class: Methods

		/// <summary>
		/// Connects the add-in as Word does at its start: connection, ribbon, startup complete.
		/// </summary>
		public void Connect()
		{
			Array custom = new object[0];
			this._addIn.OnConnection(this._word.UnderlyingObject, ext_ConnectMode.ext_cm_Startup, null, ref custom);
			this.RibbonXml = this._addIn.GetCustomUI("Microsoft.Word.Document");
			this._ribbon = XDocument.Parse(this.RibbonXml);
			this._addIn.OnStartupComplete(ref custom);
		}

		/// <summary>
		/// Clicks a command bar button (by its tag, on the add-in's bar or in the code window's
		/// context menu) or a ribbon control (by its id: the callback its onAction names).
		/// </summary>
		public void Click(string click)
		{
			CommandBarControl control = null;
			foreach (string barName in new string[] { EvveTia.Setting.AddInBarName, "Code Window" })
			{
				CommandBar bar = this._word.VBE.CommandBars[barName];
				if (control == null && bar != null)
				{
					control = bar.FindControl(MsoControlType.msoControlButton, Type.Missing, click);
				}
			}
			if (control != null)
			{
				new CommandBarButton(control, control.UnderlyingObject).Execute();
				return;
			}

			XElement element = this._ribbon == null ? null : this._ribbon.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == click);
			if (element == null || element.Attribute("onAction") == null)
			{
				throw new ArgumentException("No command bar button or ribbon control: " + click);
			}
			// Word shows no control of a hidden tab or group, so nothing can click it.
			foreach (XElement parent in element.AncestorsAndSelf().Where(e => e.Attribute("getVisible") != null))
			{
				if (!(bool)this.CallRibbon((string)parent.Attribute("getVisible"), parent))
				{
					throw new InvalidOperationException("The ribbon control is not visible: " + click);
				}
			}
			this.CallRibbon((string)element.Attribute("onAction"), element);
		}

		private object CallRibbon(string callback, XElement element)
		{
			MethodInfo method = this._addIn.GetType().GetMethod(callback);
			if (method == null)
			{
				throw new MissingMethodException(this._addIn.GetType().FullName, callback);
			}
			return method.Invoke(this._addIn, new object[] { new RibbonControl((string)element.Attribute("id"), (string)element.Attribute("tag")) });
		}

		/// <summary>
		/// Runs the message loop while the add-in has forms open and then while it still changes
		/// the document or the modules (e.g. a streamed answer), until <paramref name="quietMilliseconds"/>
		/// pass without a change.
		/// </summary>
		public void RunUntilIdle(int quietMilliseconds = 3000)
		{
			string last = this.Output();
			DateTime lastChange = DateTime.Now;
			while (Application.OpenForms.Count > 0 || (DateTime.Now - lastChange).TotalMilliseconds < quietMilliseconds)
			{
				Application.DoEvents();
				Thread.Sleep(20);
				string now;
				try
				{
					now = this.Output();
				}
				catch (Exception)
				{
					// The add-in writes streamed answers from a worker thread; Word would marshal
					// that to its own thread, the in-memory stand-in doesn't: read again next time.
					now = null;
				}
				if (now != last)
				{
					last = now;
					lastChange = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Disconnects the add-in as Word does when it closes.
		/// </summary>
		public void Disconnect()
		{
			Array custom = new object[0];
			this._addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		}

		/// <summary>
		/// The document's text and each module's code.
		/// </summary>
		public string Output()
		{
			StringBuilder output = new StringBuilder();
			NetOffice.WordApi.Document doc = this._word.ActiveDocument;
			output.AppendLine("=== Document ===");
			output.AppendLine(doc.Content.Text);
			foreach (NetOffice.VBIDEApi.VBComponent component in doc.VBProject.VBComponents)
			{
				var codeModule = component.CodeModule;
				output.AppendLine("=== Module " + component.Name + " ===");
				output.AppendLine(codeModule.CountOfLines > 0 ? codeModule.Lines(1, codeModule.CountOfLines) : "");
			}
			return output.ToString();
		}

		#endregion

		/// <summary>
		/// The control Word hands to a ribbon callback.
		/// </summary>
		private class RibbonControl : IRibbonControl
		{
			public RibbonControl(string id, string tag)
			{
				this.Id = id;
				this.Tag = tag ?? "";
			}

			public string Id { get; private set; }

			public string Tag { get; private set; }
		}
	}

	internal static class Program
	{
		private const string Usage = "WordHost.exe [--doc FILE] [--select START-END] [--module FILE]... [--code-select MODULE:LINE[-LINE]] [CLICK]...";

		[STAThread]
		private static int Main(string[] args)
		{
			string text = "";
			string select = null;
			string codeSelect = null;
			List<string> modules = new List<string>();
			List<string> clicks = new List<string>();
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i])
					{
						case "--doc":
							text = File.ReadAllText(Value(args, ++i));
							break;
						case "--select":
							select = Value(args, ++i);
							break;
						case "--module":
							modules.Add(Value(args, ++i));
							break;
						case "--code-select":
							codeSelect = Value(args, ++i);
							break;
						default:
							if (args[i].StartsWith("--"))
							{
								throw new ArgumentException("unknown option " + args[i]);
							}
							clicks.Add(args[i]);
							break;
					}
				}

				Application.EnableVisualStyles();
				Host host = new Host(Host.NewWord(text, select, modules, codeSelect), new EvveTia.EvveTia());
				host.Connect();
				foreach (string click in clicks)
				{
					Console.WriteLine("Click: " + click);
					host.Click(click);
				}
				host.RunUntilIdle();
				host.Disconnect();
				Console.Write(host.Output());
				return 0;
			}
			catch (ArgumentException ex)
			{
				Console.Error.WriteLine(ex.Message);
				Console.Error.WriteLine("usage: " + Usage);
				return 2;
			}
			catch (InvalidOperationException ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 1;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				return 1;
			}
		}

		private static string Value(string[] args, int i)
		{
			if (i >= args.Length)
			{
				throw new ArgumentException(args[i - 1] + " needs a value");
			}
			return args[i];
		}
	}
}
