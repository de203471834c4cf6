using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Extensibility;
using NetOffice.OfficeApi;
using ZallaFen;

namespace EvveTia
{
	/// <summary>
	/// The add-in's connect class. Word creates it, connects it, asks it for its ribbon and calls
	/// the ribbon callbacks that the ribbon XML names.
	/// </summary>
	[ComVisible(true)]
	[Guid("13AB7F98-01AA-4138-87D7-C4F0C6D6BD10")]
	[ProgId(EvveTia._progId)]
	public class EvveTia : IDTExtensibility2, NetOffice.OfficeApi.Native.IRibbonExtensibility
	{

		#region Class: Constants

		public const string _addinName = "BelmeTo";
		public const string _progId = "BelmeToAddIn.EvveTia";

		/// <summary>
		/// Word finds its COM add-ins under this HKCU key; the add-in keeps its own values
		/// (trial date, last error) under its ProgId there.
		/// </summary>
		public const string _addinRegistryKey = @"Software\Microsoft\Office\Word\Addins\";

		// File-name stems in the add-in folder: "_<user>.ini" / "_<user>.txt" is appended.
		public const string _iniFile = "BelmeTo";
		public const string _winIniFile = "BelmeTo_Windows";
		public const string _logFile = "BelmeTo_Log";

		public const string _progIdControlHost = "BelmeToAddIn.UserControlHost";

		// Embedded resources: the disclaimer and the VBA files that "Import VBA classes" adds
		// (".bas" becomes a standard module, ".cls" a class module).
		public const string _DisclaimerFileName = "Disclaimer.txt";
		public const string _openAIVBAFileName1 = "modBelmeToAI.bas";
		public const string _openAIVBAFileName2 = "clsBelmeToAIClient.cls";
		public const string _openAIVBAFileName3 = "clsBelmeToAIJson.cls";

		private const string _ribbonFileName = "RibbonUI.xml";

		#endregion

		#region Class: Members

		private Setting _settings;

		#endregion

		#region Class: Constructors

		/// <summary>
		/// The constructor Word uses: the Setting is made on connection with its defaults.
		/// </summary>
		public EvveTia()
		{
		}

		/// <summary>
		/// Connects with a Setting prepared by the caller (e.g. its own AddInPath or registry
		/// key); InitSettings keeps the values set before it and fills the rest.
		/// </summary>
		public EvveTia(Setting settings)
		{
			this._settings = settings;
		}

		#endregion

		#region Class: Properties

		/// <summary>
		/// The add-in's settings, made on connection.
		/// </summary>
		public Setting Settings
		{
			get
			{
				return this._settings;
			}
		}

		#endregion

		#region Class: Static Methods

		/// <summary>
		/// Reads an embedded resource of src/EvveTia/Resources by its file name (e.g. "RibbonUI.xml").
		/// </summary>
		public static string ReadTextFileFromRessource(string resourceName)
		{
			using (Stream oStream = typeof(EvveTia).Assembly.GetManifestResourceStream(resourceName))
			{
				if (oStream == null)
				{
					throw new FileNotFoundException("Resource not found: " + resourceName, resourceName);
				}

				using (StreamReader oReader = new StreamReader(oStream, Encoding.UTF8, true))
				{
					return oReader.ReadToEnd();
				}
			}
		}

		#endregion

		#region IDTExtensibility2

		public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
		{
			try
			{
				if (this._settings == null)
				{
					this._settings = new Setting();
				}

				this._settings.WordApplication = new NetOffice.WordApi.Application(null, Application);
				this._settings.InitSettings();
				this._settings.LogEvent("OnConnection: " + Setting.AddInDisplayName(_addinName));
				this._settings.LoadLicense();

				// Loaded by the user while Word runs: Word sends no OnStartupComplete then.
				if (ConnectMode == ext_ConnectMode.ext_cm_AfterStartup)
				{
					this.OnStartupComplete(ref custom);
				}
			}
			catch (Exception ex)
			{
				this.StoreLastError(ex, "OnConnection");
			}
		}

		public void OnStartupComplete(ref Array custom)
		{
			try
			{
				this._settings.LogEvent("OnStartupComplete");
				this._settings.SetupGui();
				this._settings.StartVBEServices();
				this._settings.WriteAzureLogInfos();
			}
			catch (Exception ex)
			{
				this.StoreLastError(ex, "OnStartupComplete");
			}
		}

		public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
		{
			try
			{
				this._settings.LogEvent("OnDisconnection", false);
				this._settings.StopVBEServices();
				// Word is going away: failures here are expected and not worth an entry.
				AddInHelpers.UnRegisterAllHotkeys(this._settings, false);
				// The hotkey event is static and would keep this Setting alive.
				HotKeyManager.HotKeyPressed -= this._settings.HotKeyManager_OnHotKeyPressed;

				NetOfficeHelpers.DeleteBar(this._settings, Setting.AddInBarName);
				this._settings.DeleteContextMenuEntries();

				if (this._settings.LogFileHandler != null)
				{
					this._settings.LogFileHandler.Close();
					this._settings.LogFileHandler = null;
				}
			}
			catch (Exception ex)
			{
				this.StoreLastError(ex, "OnDisconnection");
			}
		}

		#endregion

		#region IRibbonExtensibility

		/// <summary>
		/// The ribbon XML: the .xml beside the chosen language file (.lng and .xml come in pairs),
		/// else the embedded German one.
		/// </summary>
		public string GetCustomUI(string RibbonID)
		{
			string sXml = "";
			try
			{
				if (this._settings != null && !string.IsNullOrEmpty(this._settings.LanguageFile))
				{
					string sXmlFile = Path.ChangeExtension(this._settings.LanguageFile, ".xml");
					if (File.Exists(sXmlFile))
					{
						// As the language file itself: UTF-8, or code page 1252 as frmSettings writes it.
						Encoding oEncoding;
						sXml = IniFileHandler.ReadAllText(sXmlFile, out oEncoding);
					}
				}

				if (string.IsNullOrEmpty(sXml))
				{
					sXml = ReadTextFileFromRessource(_ribbonFileName);
				}
			}
			catch (Exception ex)
			{
				this.StoreLastError(ex, "GetCustomUI");
			}

			return sXml;
		}

		#endregion

		#region Ribbon callbacks

		/// <summary>
		/// getVisible of the add-in's tab.
		/// </summary>
		public bool Ribbon_GetVisible(IRibbonControl control)
		{
			return this._settings != null && this._settings.ShowUserRibbon;
		}

		/// <summary>
		/// onAction of a text action button: its tag is the key of the action's prompt in
		/// OpenAIHelpers.Prompts (e.g. "Reformulate").
		/// </summary>
		public void Ribbon_TextAction(IRibbonControl control)
		{
			try
			{
				this._settings.LogEvent("Ribbon: " + control.Id);
				AddInHelpers.DoOpenAITextAction(control.Tag, this._settings);
			}
			catch (Exception ex)
			{
				this.StoreLastError(ex, "Ribbon_TextAction: " + control.Id);
			}
		}

		/// <summary>
		/// onAction of the "Custom prompt" button: asks for the prompt and applies it to the
		/// selected text (or the whole document).
		/// </summary>
		public void Ribbon_CustomPrompt(IRibbonControl control)
		{
			try
			{
				this._settings.LogEvent("Ribbon: " + control.Id);
				string sPrompt = AddInHelpers.GetValueFromInputBox(
					this._settings.Translate("Ribbon_CustomPrompt_Prompt", "Ihre Anweisung für den markierten Text:"),
					this._settings,
					this._settings.Translate("Ribbon_CustomPrompt_Caption", "Eigene Anweisung"));
				if (!string.IsNullOrEmpty(sPrompt))
				{
					AddInHelpers.DoOpenAITextAction(control.Tag, this._settings, sPrompt);
				}
			}
			catch (Exception ex)
			{
				this.StoreLastError(ex, "Ribbon_CustomPrompt: " + control.Id);
			}
		}

		#endregion

		#region Class: Methods

		private void StoreLastError(Exception ex, string function)
		{
			if (this._settings != null)
			{
				AddInHelpers.StoreLastError(ex, this._settings, function);
			}
			else
			{
				AddInHelpers.StoreLastError(ex, _addinRegistryKey, _progId, function);
			}
		}

		#endregion
	}
}
