/*
 * Holds the add-in's runtime state and per-user settings for the Word VBA editor: INI-backed
 * options, license or trial state, the log writer, image lists, hotkeys and the VBE hooks.
 * InitSettings must run first, because it resolves paths, loads the INI files and opens the log,
 * and nearly every property and LogEvent read through the INI handler. Command-bar clicks and
 * global hotkeys go through parallel dispatchers that open forms or start completion requests.
 * Background requests are kept in a shared list, and their streaming and finish events find the
 * matching task by id and push results into the open code-completion form. VBE window and module
 * events switch hotkey registration on and off and refresh the cached VBE environment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using NetOffice.OfficeApi.Enums;
using NetOffice.VBIDEApi.Enums;
using NetOffice.WordApi.Enums;
using Microsoft.Win32;
using ZallaFen;
using ZallaFen.Encryption;
using ZallaFen.VBE;
using SDImages;
using BelmeTo;
using EvveTia.Forms;

namespace EvveTia
{
    public partial class Setting
    {

		#region Class: Members

		/// <summary>
		/// Set only by LoadLicense, for a valid license file or a running trial, or through the
		/// IsLicensed setter; it gates creation of the OpenAI client and the VBA class import.
		/// </summary>
		private bool _isLicensed;
        /// <summary>
        /// Last VBE active state seen by the window-status handler; hotkeys are registered or
        /// unregistered only when an event's IsActive differs from it.
        /// </summary>
        private bool _isVBEActive = false;


        private ImageList _imageList16;
        private ImageList _imageList32;

        private ExHandler _exHandler;
        private StreamWriter _logFileHandler;
        private LizenzDatei _lizFileHandler;
        private IniFileHandler _iniFileHandler;
        private IniFileHandler _winIniFileHandler;
        private IniFileHandler _languageFileHandler;
        /// <summary>
        /// Rebuilt from the shortcut settings by RefillHotKeyList; the hotkey handler itself
        /// re-reads the settings instead of using this list.
        /// </summary>
        private List<HotKey> _lstHotKeys;
        private List<NetOffice.OfficeApi.CommandBarButton> _lstButtons;
		/// <summary>
		/// Every background completion request started by GetOpenAICompletitionTaskBackground; the
		/// streaming and finish handlers scan it from the end for the task whose ThreadId matches
		/// the event id.
		/// </summary>
		List<OpenAIBackgroundTask> lstOpenAIBackgroundTask = new List<OpenAIBackgroundTask>();
		/// <summary>
		/// Created lazily and cached by the OpenAIClient getter.
		/// </summary>
		private OpenAIApiClient mclsOpenAI;
        /// <summary>
        /// Written by GetCompletitionMethod while the wait form runs, and read back by
        /// GetOpenAICompletitionTask once the dialog closes.
        /// </summary>
        private OpenAIResponse msResponse;

        private NetOffice.WordApi.Application _clsWordAppplication = null;
        private NetOffice.VBIDEApi.AddIn _AddInInst = null;
        VBEditor.Events.VbeNativeServices _vbServices = null;
        private VBEEnvironment _vbeEnvironment = null;

        private string _AddInPath = "";
        private string _AddInRegistryPath = "";
        private string _AddInProgId = "";

        private string _LicenseKey = "";
        /// <summary>
        /// Skin name reported by SkinName until a setter replaces it.
        /// </summary>
        private string _skinName = "Black";
		private string _AddInName = "";
        private string _LicenseCompanyName = "";

		#endregion

		#region Class: Constructors

		/// <summary>
		/// Configures the exception handler to show every message level under a fixed base name,
		/// which ShowError also uses as its title, and creates empty hotkey and button lists so
		/// they are never null. Paths, settings and the log are not loaded here; InitSettings does
		/// that.
		/// </summary>
		public Setting()
        {
            this._exHandler = new ZallaFen.ExHandler();
            this._exHandler.BaseName = "BelmeToAddIn";
            this._exHandler.DialogTitle = this._exHandler.BaseName;
            this._exHandler.ErrorMessagesLevel = ZallaFen.ExHandler.enuMessageLevel.ShowAll;
            _lstHotKeys = new List<HotKey>();
            _lstButtons = new List<NetOffice.OfficeApi.CommandBarButton>();

		}

        #endregion

        #region Class: Static Methods

        public static string AddInDisplayName(string _addinName)
        {
            string sVersion = "";
            Version oVersion = AddInVersion;

            sVersion = oVersion.Major.ToString() + "." + oVersion.Minor.ToString() + "." + oVersion.Build.ToString();
            return _addinName + " " + sVersion;
        }
        #endregion

        #region Class: Static Properties

        public static Version AddInVersion
        {
            get
            {
				// Returned when reading the assembly name throws, so callers always get a non-null
				// Version.
				Version oVersion = new Version(0, 0, 0); // Fallback value

				try
                {
                    oVersion = Assembly.GetExecutingAssembly().GetName().Version;
                }
                catch (Exception)
                {
                }

                return oVersion;

			}
        }

        /// <summary>
        /// CheckVBEGui rebuilds the GUI whenever no command bar with this name exists, and the
        /// window-status handler reads this bar's position.
        /// </summary>
        public static string AddInBarName
        {
            get
            {
                return "BelmeTo";
            }
        }


        #endregion

        #region Class: Properties        

        /// <summary>
        /// Created on first read; LoadLicense sets it back to null after reading the license file,
        /// so the next read gets a fresh instance.
        /// </summary>
        public LizenzDatei LizFileHandler
        {
            get
            {
                if (_lizFileHandler == null)
                {
                    _lizFileHandler = new LizenzDatei();
                }
                return _lizFileHandler;
            }

            set
            {
                _lizFileHandler = value;
            }
        }


		public NetOffice.WordApi.Application WordApplication
        {
            get
            {
                return this._clsWordAppplication;
            }
            set
            {
                this._clsWordAppplication = value;
            }
        }

        public NetOffice.VBIDEApi.AddIn AddInInst { get => _AddInInst; set => _AddInInst = value; }

		/// <summary>
		/// OpenAI API Key
		/// </summary>
		public String OpenAIApiKey
		{
			// Each settings getter here reads the INI handler on every call, so a value changed
			// through a setter is visible at once; the second argument passed to GetValue is the
			// fallback when the key is absent.
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("OpenAIApiKey", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("OpenAIApiKey", value);
            }
		}


		/// <summary>
		/// OpenAI OpenAIOrganisation
		/// </summary>
		public String OpenAIOrganisation
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("OpenAIOrganisation", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("OpenAIOrganisation", value);
            }
		}

		/// <summary>
		/// Stream Response on/off
		/// </summary>
		public Boolean OpenAIStreamResults
		{
			get
			{

                // Streaming is on unless the INI says otherwise;
                // GetOpenAICompletitionTaskBackground checks it for each request.
                return DataHandler.CBoolean(this.IniFileHandler.GetValue("OpenAIStreamResults", true));
			}
            set
            {
                this.IniFileHandler.SetValue("OpenAIStreamResults", value);
            }
		}

		/// <summary>
		/// OpenAI Client instance for all OpenAI-Operationss
		/// </summary>
		public OpenAIApiClient OpenAIClient
		{
			// The client is built only once, and only when an API key is set and IsLicensed is
			// true; until then the getter returns null, so callers such as GetCompletitionMethod
			// must check for null. Changing the key or organisation afterwards does not rebuild
			// the cached client.
			get
			{
				// check if Client instance must be initialized and API key is available
				if (this.mclsOpenAI == null && !string.IsNullOrEmpty(this.OpenAIApiKey) && this.IsLicensed)
				{
					// initialize Client instance
					this.mclsOpenAI = new OpenAIApiClient(this.OpenAIApiKey, this.OpenAIOrganisation);

					// assign default engine to Client instance

					this.mclsOpenAI.Engine = "gpt-4o-mini";

				}

				// clear question and answer texts of Client, because there is
				// no need to send previously requested questions and responses

				if (this.mclsOpenAI != null)
				{
					this.mclsOpenAI.ClearPromptsAndAnswers();
				}

				return this.mclsOpenAI;
			}
		}

		/// <summary>
		/// Default OpenAI Codeengine
		/// </summary>
		public String OpenAIDefaultCodeEngine
		{
			get
			{

                // Fallback engine name for this setting; it is separate from the engine assigned
                // when the client is first created.
                return DataHandler.CString(this.IniFileHandler.GetValue("OpenAIDefaultCodeEngine", "gpt-3.5-turbo"));
			}
            set
            {
                this.IniFileHandler.SetValue("OpenAIDefaultCodeEngine", value);
            }
		}

		/// <summary>
		/// Send Modulecontext during a code operation
		/// </summary>
		public Boolean OpenAI_UseCodeContext
		{
			get
			{

                // Stored under the INI key "OpenAI_UseModuleContext", not under a key matching the
                // property name; the custom-prompt paths pass it on as bUseCurrentContext.
                return DataHandler.CBoolean(this.IniFileHandler.GetValue("OpenAI_UseModuleContext", false));
			}
            set
            {
                this.IniFileHandler.SetValue("OpenAI_UseModuleContext", value);
            }
		}

		/// <summary>
		/// Position of command bar
		/// </summary>
		public String CommandBarPosition
		{
			// Filled by the window-status handler from the VBE command bar's current position each
			// time the VBE active state changes.
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("CommandBarPosition", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("CommandBarPosition", value);
            }
		}


		/// <summary>
		/// HotKeys
		/// </summary>

		public List<HotKey> HotKeyList
        {
            get
            {
                return this._lstHotKeys;
            }
            set
            {
                this._lstHotKeys = value;
            }
        }

        /// <summary>
        /// CommandBarButtons
        /// </summary>

        public List<NetOffice.OfficeApi.CommandBarButton> CommandBarButtonList
        {
            get
            {
                return this._lstButtons;
            }
            set
            {
                this._lstButtons = value;
            }
        }

        /// <summary>
        /// Sprachdatei
        /// </summary>
        public String LanguageFile
        {
            get
            {
                return DataHandler.CString(this.IniFileHandler.GetValue("LanguageFile", ""));
            }
            set
            {
                this.IniFileHandler.SetValue("LanguageFile", value);
            }
        }

		/// <summary>
		/// Ereignisse protokollieren
		/// </summary>
		public Boolean EnableLogging
		{
			get
			{

                return DataHandler.CBoolean(this.IniFileHandler.GetValue("EnableLogging", false));
			}
            set
            {
                this.IniFileHandler.SetValue("EnableLogging", value);
            }
		}

		/// <summary>
		/// BelmeTo Ribbon anzeigen
		/// </summary>
		public Boolean ShowUserRibbon
		{
			get
			{

                return DataHandler.CBoolean(this.IniFileHandler.GetValue("ShowUserRibbon", true));
			}
            set
            {
                this.IniFileHandler.SetValue("ShowUserRibbon", value);
            }
		}

		/// <summary>
		/// Alternativen verwenden
		/// </summary>
		public Boolean UseCodeAlternatives
		{
			get
			{

                return DataHandler.CBoolean(this.IniFileHandler.GetValue("UseCodeAlternatives", false));
			}
            set
            {
                this.IniFileHandler.SetValue("UseCodeAlternatives", value);
            }
		}

		/// <summary>
		/// The nine Shortcut_ properties hold hotkey strings that HotKey.Parse reads in
		/// RefillHotKeyList and in the hotkey handler; an empty value means that action has no
		/// hotkey.
		/// </summary>
		public String Shortcut_OpenAIChat
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("ShortcutVBE_BarButton_BelmeTo_Chat", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("ShortcutVBE_BarButton_BelmeTo_Chat", value);
            }
		}

		public String Shortcut_ExplainCode
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("ShortcutVBE_BarButton_Explain_Code", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("ShortcutVBE_BarButton_Explain_Code", value);
            }
		}

		public String Shortcut_CompleteCode
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("ShortcutVBE_BarButton_Complete_Code", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("ShortcutVBE_BarButton_Complete_Code", value);
            }
		}

		public String Shortcut_OptimizeCode
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("ShortcutVBE_BarButton_Optimize_Code", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("ShortcutVBE_BarButton_Optimize_Code", value);
            }
		}

		public String Shortcut_OpenCodeWindow
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("ShortcutVBE_BarButton_Open_CodeWindow", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("ShortcutVBE_BarButton_Open_CodeWindow", value);
            }
		}

		public String Shortcut_CopyCode
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("Shortcut_CopyCode", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("Shortcut_CopyCode", value);
            }
		}

		public String Shortcut_PasteCode
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("Shortcut_PasteCode", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("Shortcut_PasteCode", value);
            }
		}

		public String Shortcut_AddComments
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("Shortcut_AddComments", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("Shortcut_AddComments", value);
            }
		}

		public String Shortcut_CustomPrompt
		{
			get
			{

                return DataHandler.CString(this.IniFileHandler.GetValue("Shortcut_CustomPrompt", ""));
			}
            set
            {
                this.IniFileHandler.SetValue("Shortcut_CustomPrompt", value);
            }
		}


		/// <summary>
		/// 
		/// AddIn-Pfad
		/// 
		/// </summary>
		public String AddInPath
        {
            get
            {
                return this._AddInPath;
            }
            set
            {
                this._AddInPath = value;
            }
        }

        /// <summary> 
		/// Lizenzdatei 
		/// </summary>
		 
		/// <returns>Returns the AddInLicensePath value</returns>
        public String AddInLicensePath
        {
            // The add-in folder joined with "System.liz" through AddSlashToPath; LoadLicense takes
            // the license-file branch only when this file exists, and the trial branch otherwise.
            get
            {
                return Routines.AddSlashToPath(this._AddInPath, true) + "System.liz"; 
            }

        }

		/// <summary> 
		/// Registry-Pfad (für Settings) 
		/// </summary>
		 
		/// <returns>Returns the AddInRegistryPath value</returns>
		public String AddInRegistryPath
        {
            get
            {
                return this._AddInRegistryPath;
            }
            set
            {
                this._AddInRegistryPath = value;
            }
        }


        /// <summary> 
		/// ProgId (für Settings) 
		/// </summary>
		 
		/// <returns>Returns the AddInProgId value</returns>
		public String AddInProgId
        {
            get
            {
                return this._AddInProgId;
            }
            set
            {
                this._AddInProgId = value;
            }
        }



		/// <summary> 
		/// AddIn-Name (Z:B für Meldungen) 
		/// </summary>
		 
		/// <returns>Returns the AddInName value</returns>
		public String AddInName
		{
			get
			{
				return this._AddInName;
			}
			set
			{
				this._AddInName = value;
			}
		}


		/// <summary> 
		/// VBE-Status
		/// </summary>
		public Boolean IsVBEActive
		{
			// Read-only; only VbeNativeServices_OnVBEWindowStatusChanged updates the backing
			// field.
			get
			{
				return this._isVBEActive;
			}
		}

		/// <summary> 
		/// Gibt an ob das AddIn lizenziert ist 
		/// </summary>
		 
		/// <returns>Returns the IsLicensed value</returns>
		public Boolean IsLicensed
		{
			get
			{
				return this._isLicensed;
			}
			set
			{
				this._isLicensed = value;
			}
		}

		/// <summary> 
		/// Lizenzschlüssel 
		/// </summary>
		 
		/// <returns>Returns the LicenseKey value</returns>
		public String LicenseKey
		{
			get
			{
				return this._LicenseKey;
			}
			set
			{
				this._LicenseKey = value;
			}
		}

		/// <summary> 
		/// Firmenname in Lizenz-Datei 
		/// </summary>
		 
		/// <returns>Returns the LicenseCompanyName value</returns>
		public String LicenseCompanyName
		{
			get
			{
				return this._LicenseCompanyName;
			}
			set
			{
				this._LicenseCompanyName = value;
			}
		}



		/// <summary> 
		/// Name des AddIn-Skins 
		/// </summary>
		 
		/// <returns>Returns the SkinName value</returns>
		public String SkinName
		{
			get
			{
				return this._skinName;
			}
			set
			{
				this._skinName = value;
			}
		}

		/// <summary>
		/// Returns the ExHandler value
		/// </summary>
		public ExHandler ExHandler
		{
			get
			{
				return this._exHandler;
			}
			set
			{
				this._exHandler = value;
			}
		}
		/// <summary>
		/// Returns the ImageList16 value
		/// </summary>
		public ImageList ImageList16
        {
            get
            {
                return this._imageList16;
            }
            set
            {
                this._imageList16 = value;
            }
        }

		/// <summary>
		/// Returns the ImageList32 value
		/// </summary>
		public ImageList ImageList32
		{
			get
			{
				return this._imageList32;
			}
			set
			{
				this._imageList32 = value;
			}
		}
		/// <summary>
		/// Returns the LogFileHandler value
		/// </summary>
		public StreamWriter LogFileHandler
        {
            get
            {
                return this._logFileHandler;
            }
            set
            {
                this._logFileHandler = value;
            }
        }
    
        /// <summary>
		/// Returns the IniFileHandler value
		/// </summary>
		public IniFileHandler IniFileHandler
        {
            // Creates an empty handler on first access. If any INI-backed property or LogEvent is
            // read before InitSettings, the handler is created without reading a file, and
            // InitSettings then skips loading the INI because the field is no longer null.
            get
            {
                if (this._iniFileHandler == null)
                {
                    this._iniFileHandler = new IniFileHandler();
                }

                return _iniFileHandler;
            }

            set
            {
                this._iniFileHandler = value;
            }
        }

        /// <summary>
		/// Returns the WinIniFileHandler value
		/// </summary>
		public IniFileHandler WinIniFileHandler
        {
            // SaveFormPosition and RestoreFormPosition use the field, not this getter, and do
            // nothing while it is null; reading this getter before InitSettings leaves an unread
            // handler that InitSettings will not replace.
            get
            {
                if (this._winIniFileHandler == null)
                {
                    this._winIniFileHandler = new IniFileHandler();
                }

                return _winIniFileHandler;
            }

            set
            {
                this._winIniFileHandler = value;
            }
        }

        /// <summary>
        /// Translate creates and reads the language handler itself only while the field is null;
        /// reading this getter first creates an empty handler, after which Translate no longer
        /// loads the language file.
        /// </summary>
        public IniFileHandler LanguageFileHandler
        {
            get
            {
                if (this._languageFileHandler == null)
                {
                    this._languageFileHandler = new IniFileHandler();
                }

                return _languageFileHandler;
            }

            set
            {
                this._languageFileHandler = value;
            }
        }


		/// <summary>
		/// 
		/// VBEEnvironment.
		/// 
		/// </summary>
		public VBEEnvironment VBEEnvironment
        {
            get
            {
                return _vbeEnvironment;
            }
            set
            {
                this._vbeEnvironment = value;
            }
        }

        public VBEditor.Events.VbeNativeServices VBEServices
        {
            get
            {
                return _vbServices;
            }
            set
            {
                this._vbServices = value;
            }
        }

        #endregion

        #region Class: Methods

        /// <summary>
        /// Checks EnableLogging, an INI read, on every call, and writes only once InitSettings has
        /// opened the log writer. Each entry gets the current local time in parentheses and a
        /// dashed separator line; with bAddEndLine false, consecutive entries run together without
        /// a separator.
        /// </summary>
        public void LogEvent(String sEventMessage, Boolean bAddEndLine = true)
        {

            if (this.EnableLogging)
            {
                if (this._logFileHandler != null)
                {
                    _logFileHandler.WriteLine(sEventMessage + " (" + System.DateTime.Now.ToString() + ")");
                    if (bAddEndLine)
                    {
                        _logFileHandler.WriteLine("------------------------------------");
                    }
                }
            }
        }

        /// <summary>
		/// 
		/// Zeigt eine Fehlermeldung an.
		/// Die Methode sollte nur verwendet werden wenn keine weiteren
		/// Fehlermeldungen folgen.
		///
		/// </summary>
		/// <param name="ex">
		/// Wurfobjekt für die Fehlerbehandlung
		/// </param>
		public void ShowError(Exception ex)
        {
            // Formats the exception at the handler's configured level, ShowAll from the
            // constructor unless replaced, and uses its BaseName as the title; the call blocks
            // until the user closes the box.
            MessageBox.Show(ExHandlerFunctions.ExMessage(ex, this.ExHandler.ErrorMessagesLevel), this.ExHandler.BaseName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

		/// <summary>
		/// 
		/// Email-Nachricht versenden.
		/// 
		/// </summary>
		public void SendEmail(String subject, String body = "")
        {
            // Builds a mailto URI with the subject and body percent-encoded by
            // Uri.EscapeDataString, so spaces and line breaks survive: subject "My AddIn" becomes
            // "subject=My%20AddIn". A null subject becomes an empty one.
            string sRecipient = "office@vendor.example";

            string sMailto = "mailto:" + sRecipient + "?subject=" + Uri.EscapeDataString(subject ?? "");

            // An empty or null body adds no body parameter at all.
            if (!string.IsNullOrEmpty(body)){
                sMailto = sMailto + "&body=" + Uri.EscapeDataString(body);
            }

            // Hands the URI to the shell, which opens the mail client registered for mailto; an
            // exception from Process.Start is not caught here.
            System.Diagnostics.Process.Start(sMailto);
        }


		/// <summary>
		/// 
		/// SaveFormPosition.
		/// 
		/// </summary>
		/// <param name="frmX"></param>
		/// Description of param frmX
		public void SaveFormPosition(Form frmX)
        {
            // Does nothing until the window INI handler exists; errors are recorded through
            // AddInHelpers.StoreLastError, not shown to the user.
            try
            {
                if (this._winIniFileHandler != null)
                {
                    // Stored under the form's Name as "Top:Left:Width:Height": a form at top 120,
                    // left 300, 800 wide and 600 high gives "120:300:800:600".
                    String sPos = DataHandler.CString(frmX.Top) + ":" + DataHandler.CString(frmX.Left) + ":" + DataHandler.CString(frmX.Width) + ":" + DataHandler.CString(frmX.Height);

                    // A maximized form stores only "Maximized" and discards its bounds, so
                    // restoring brings back the maximized state but not the size it had before.
                    if (frmX.WindowState == FormWindowState.Maximized)
                    {
                        sPos = "Maximized";
                    }
                    this._winIniFileHandler.SetValue(frmX.Name, sPos);                       
                }
            }
            catch (Exception ex)
            {
				AddInHelpers.StoreLastError(ex, this, "SaveFormPosition");
			}
            
        }

		/// <summary>
		/// 
		/// RestoreFormPosition.
		/// 
		/// </summary>
		/// <param name="frmX"></param>
		/// Description of param frmX
		public void RestoreFormPosition(Form frmX)
        {
            // Reverses SaveFormPosition; when the form has no entry, its own start position and
            // size stay untouched.
            try
            {
                if (this._winIniFileHandler != null)
                {
                    var sPos = DataHandler.CString(this._winIniFileHandler.GetValue(frmX.Name, ""));
                    if (!string.IsNullOrEmpty(sPos))
                    {
                        if (sPos == "Maximized")
                        {
                            frmX.WindowState = FormWindowState.Maximized;
                        }
                        else
                        {
                            // The manual start position is needed, or Windows Forms would replace
                            // the Top and Left set below when the form is shown.
                            frmX.StartPosition = FormStartPosition.Manual;

                            var an = sPos.Split(':');
                            // Each part is applied only when positive, so 0 or a negative value
                            // keeps the form's own value: "0:-8:900:700" sets only Width 900 and
                            // Height 700. With fewer than four parts the indexing throws, and the
                            // catch records it.
                            if (DataHandler.CInt(an[0]) > 0)
                            {
                                frmX.Top = DataHandler.CInt(an[0]);
                            }
                            if (DataHandler.CInt(an[1]) > 0)
                            {
                                frmX.Left = DataHandler.CInt(an[1]);
                            }
                            if (DataHandler.CInt(an[2]) > 0)
                            {
                                frmX.Width = DataHandler.CInt(an[2]);
                            }
                            if (DataHandler.CInt(an[3]) > 0)
                            {
                                frmX.Height = DataHandler.CInt(an[3]);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
				AddInHelpers.StoreLastError(ex, this, "RestoreFormPosition");
			}

		}
        /// <summary>
        /// Builds the environment only when none exists or bForceReload is true, and then only when
        /// VBA project access is trusted and the active document has a VB project; otherwise the
        /// current environment, possibly null, is kept. The finished handler is attached before
        /// ReloadEnvironment starts, so the reload's completion is logged.
        /// </summary>
        public void LoadVBEEnvironment(bool bForceReload = false)
        {
            if (VBEEnvironment == null || bForceReload)
            {
                if (this.IsVBAProjectTrusted() && HasVBProject())
                {

                    this.LogEvent("Loading VBE Environment...");
                    VBEEnvironment = new ZallaFen.VBE.VBEEnvironment(this);
                    VBEEnvironment.LogFileHandler = this.LogFileHandler;
                    VBEEnvironment.ReloadEnvironmentTask_Finished += new EventHandler<System.EventArgs>(ReloadVBEEnvironmentTask_Finished);
                    VBEEnvironment.ReloadEnvironment();
                }

            }
        }

        /// <summary>
        /// False when there is no application or active document, and also when reading either
        /// throws; the error is recorded, not propagated.
        /// </summary>
        public bool HasVBProject()
        {
            bool bReturn = false;

			try
			{
				if (WordApplication != null && WordApplication.ActiveDocument != null)
				{
					bReturn = WordApplication.ActiveDocument.HasVBProject;
				}
			}

			catch (Exception ex)
			{
				AddInHelpers.StoreLastError(ex, this, "HasVBProject");
			}

			return bReturn;
		}

		/// <summary>
		/// 
		/// Ermittelt, ob der Zugriff auf das VBA-Projekt zulässig wird.
		/// 
		/// </summary>
		public bool IsVBAProjectTrusted()
        {
            // Reads the per-user Word security value AccessVBOM under HKEY_USERS for the current
            // user's SID: 1 means trusted, 0 means not, and any other value counts as untrusted,
            // including the -1 default returned when the value is missing. Each false result is
            // logged with its reason.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            string sUserSID = identity.User.ToString();
            if (string.IsNullOrEmpty(sUserSID))
            {
                this.LogEvent("IsVBAProjectTrusted: Cannot access User-SID");
                return false;
            }
            string registryKeyPath = @"HKEY_USERS\" + sUserSID + @"\SOFTWARE\Microsoft\Office\16.0\Word\Security";
            try
            {
                // Registry.GetValue returns null when the key path itself is absent; the cast then
                // throws and the catch returns false, so a missing Security key is treated like a
                // lack of access, as is a value that is not a DWORD.
                int iValue = (int)Microsoft.Win32.Registry.GetValue(registryKeyPath, "AccessVBOM", -1);
                if (iValue == 1)
                {
                    return true;
                }
                else
                {
                    if (iValue == 0)
                    {
                        this.LogEvent("IsVBAProjectTrusted: VBA Project not trustworthy");
                        return false;
                    }
                    else
                    {
                        this.LogEvent("IsVBAProjectTrusted: No access to registry");
                        return false;

                    }
                }
            }

            catch (Exception ex)
            {
				AddInHelpers.StoreLastError(ex, this, "IsVBAProjectTrusted");
				return false;
            }
        }

        /// <summary>
        /// Fills each still-empty identity setting (path, name, ProgId, registry path) from the
        /// EvveTia constants, loads the image lists and then opens the per-user files. Values
        /// assigned before the call are kept, and calling it again reopens nothing, because each
        /// step is skipped once its handler exists. It must run before other members read the INI.
        /// </summary>
        public void InitSettings()
        {
            try
            {

                if (string.IsNullOrEmpty(this.AddInPath))
                {
                    this.AddInPath = Setting.GetAddInPath();
                }
                if (string.IsNullOrEmpty(this.AddInName))
                {
                    this.AddInName = EvveTia._addinName;
                }
                if (string.IsNullOrEmpty(this.AddInProgId))
                {
                    this.AddInProgId = EvveTia._progId;
                }
                if (string.IsNullOrEmpty(this.AddInRegistryPath))
                {
                    this.AddInRegistryPath = EvveTia._addinRegistryKey;
                }

                if (this.ImageList16 == null)
                {
                    this.ImageList16 = ImageLoader.GetImageList16;
                }
                if (this.ImageList32 == null)
                {
                    this.ImageList32 = ImageLoader.GetImageList32;
                }

                var sWindowsUserName = ZallaFen.RoutinesWin32.WindowsUserName;
                if (this._iniFileHandler == null)
                {
                    // The settings file is per Windows user: with base name "cfg" and user "user1"
                    // it is "cfg_user1.ini" in the add-in folder, and the shared "cfg.ini" is read
                    // only when no per-user file exists.
                    string sIniFilePathMerged = Routines.AddSlashToPath(this.AddInPath, true) + EvveTia._iniFile + "_" + sWindowsUserName + ".ini";
                    string sIniFilePath = Routines.AddSlashToPath(this.AddInPath, true) + EvveTia._iniFile + ".ini";
                    if (File.Exists(sIniFilePathMerged))
                    {
                        this.IniFileHandler.Read(sIniFilePathMerged);
                    }
                    else if (File.Exists(sIniFilePath))
                    {
                        this.IniFileHandler.Read(sIniFilePath);
                    }
                    else
                    {
                        // With neither file present, Read still receives the per-user path, not
                        // the shared one.
                        this.IniFileHandler.Read(sIniFilePathMerged);
                    }
                }
                if (this._winIniFileHandler == null)
                {
                    // Window positions go to a separate per-user INI and are never taken from a
                    // shared file.
                    this.WinIniFileHandler.Read(Routines.AddSlashToPath(this.AddInPath, true) + EvveTia._winIniFile + "_" + sWindowsUserName + ".ini");
                }

                if (this.LogFileHandler == null)
                {
                    // Opened in append mode with UTF-8 and AutoFlush, so each log line reaches the
                    // file when it is written and entries from earlier sessions are kept.
                    this.LogFileHandler = new StreamWriter(Routines.AddSlashToPath(this.AddInPath, true) + EvveTia._logFile + "_" + sWindowsUserName + ".txt", true, System.Text.Encoding.UTF8);
                    this.LogFileHandler.AutoFlush = true;
                }


            }
            catch (Exception ex)
            {
                // The static StoreLastError receives the log writer, which is still null if the
                // failure happened before it was opened.
                StoreLastError(ex, "InitSettings", this.LogFileHandler);
            }
        }

        /// <summary>
        /// Opens the add-in's HKCU key, the registry path followed directly by the ProgId with no
        /// separator added, and creates it when it is missing. Returns true when a key object comes
        /// back and false on any exception, which is swallowed.
        /// </summary>
        public Boolean CheckDefaultRegistryKey()
        {
            Boolean bReturn = false;
            try
            {
                RegistryKey objAddInKey = Registry.CurrentUser.CreateSubKey(this._AddInRegistryPath + this._AddInProgId, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (objAddInKey != null)
                {
                    bReturn = true;
                }
            }
            catch (Exception)
            {
            }

            return bReturn;



        }


		/// <summary>
		/// Loads Lizenz-Datei and settings licence data
		/// </summary>
		public void LoadLicense(Boolean bShowMessage = true)
        {
			// Returns at once when already licensed. With a license file it checks the decrypted
			// entries; without one it runs a trial whose start date is kept encrypted in both the
			// INI and the registry, and the two copies must match. With bShowMessage false every
			// dialog is suppressed, so a failed check just leaves IsLicensed false.
			try
            {
				if (_isLicensed)
				{
					return;
				}

				this.LogEvent("Loading license file...");

				string sLizFilename = AddInLicensePath;


				// One SDEncryption instance decrypts the license entries and also encrypts and
				// decrypts the trial start date.
				var sCryptoKey = new SDEncryption();
                if (System.IO.File.Exists(sLizFilename))
                {
                    // The first entry is the company name with any "***" removed; entries two to
                    // five are stored encrypted.
                    this._LicenseCompanyName = LizFileHandler.ReadLine(sLizFilename, 1).Replace("***", "");

                    var sLizenzNr = sCryptoKey.Decrypt(LizFileHandler.ReadLine(sLizFilename, 2));
                    var sSystemNr = sCryptoKey.Decrypt(LizFileHandler.ReadLine(sLizFilename, 3));
                    var sModul = sCryptoKey.Decrypt(LizFileHandler.ReadLine(sLizFilename, 4));
                    var sValidationNumber = sCryptoKey.Decrypt(LizFileHandler.ReadLine(sLizFilename, 5));

                    // Dropped after reading; the getter creates a new handler on its next use.
                    LizFileHandler = null;


                    var iServernLizenz = 5;
                    if (RoutinesWin32.OSInfo.IsWindowsServer())
                    {
                        iServernLizenz = 10;
                    }

                    // Only the part of the module entry before the first dot counts. Example:
                    // module "3.2" and license number 1234 on a workstation give 3 × 5 × 1234 =
                    // 18510, so the fifth entry must decrypt to 18510; on a server the same data
                    // needs 37020. The product uses int arithmetic, so very large values wrap.
                    var iInternalLizenzValidationNumber = (DataHandler.CInt(sModul.Split('.')[0]) * iServernLizenz) * DataHandler.CInt(sLizenzNr);


                    // A mismatch falls through without a message and leaves the add-in unlicensed.
                    if (DataHandler.CInt(sValidationNumber) == iInternalLizenzValidationNumber)
                    {

                        this._LicenseKey = sLizenzNr;
                        this._isLicensed = true;
                    }


                }
                else
                {

                    string sIniFileKey_TrailStartDate = "TrailStartDate";
                    DateTime dtToday = System.DateTime.Today;

                    // Reads the field, not the lazy getter, so InitSettings must already have
                    // loaded the INI; a null field throws into the catch below.
                    string sTrailStartDate_Ini = DataHandler.CString(this._iniFileHandler.GetValue(sIniFileKey_TrailStartDate, ""));

                    string sTrailStartDate_Reg = "";
                    CheckDefaultRegistryKey();
                    // Opened writable because a new trial writes its start date back here.
                    RegistryKey objAddInKey = Registry.CurrentUser.OpenSubKey(this._AddInRegistryPath + this._AddInProgId, true);
                    if (objAddInKey != null)
                    {
                        sTrailStartDate_Reg = DataHandler.CString(objAddInKey.GetValue(sIniFileKey_TrailStartDate, ""));
                    }

                    //Neu Start, Demo starten...
                    if (string.IsNullOrEmpty(sTrailStartDate_Ini) && string.IsNullOrEmpty(sTrailStartDate_Reg))
                    {

                        // First run with neither copy present: today's date, encrypted, is written
                        // to both the INI and the registry, and the add-in is licensed as a demo
                        // whose key shows the date 30 days ahead.
                        LogEvent("Generate Demo - " + dtToday.AddDays(30).ToShortDateString());
                        string sCryptedDemoDate = sCryptoKey.Encrypt(dtToday.ToShortDateString());
                        this._iniFileHandler.SetValue(sIniFileKey_TrailStartDate, sCryptedDemoDate);
                        objAddInKey.SetValue(sIniFileKey_TrailStartDate, sCryptedDemoDate);                                                
                        this._LicenseKey = "DEMO - " + dtToday.AddDays(30).ToShortDateString();
                        this._isLicensed = true;
                    }

                    else
                    {
                        LogEvent("License Dates : (Ini-->" + sTrailStartDate_Ini + ", Registry-->" + sTrailStartDate_Reg + ")");                        
                        // The encrypted strings are compared directly, so a copy present in only
                        // one store, or two differing copies, goes to the licensing-failed branch.
                        if (sTrailStartDate_Ini == sTrailStartDate_Reg)
                        {

                            //Prüfen ob Demo abgelaufen ist...
                            DateTime dtDemoStarted = DataHandler.CDate(sCryptoKey.Decrypt(sTrailStartDate_Ini));
                            // The comparison is strict: a demo started on day 0 is still valid on
                            // day 30 and expires on day 31. After expiry IsLicensed stays false
                            // whether or not the message is shown.
                            if (dtDemoStarted.AddDays(30) < dtToday)
                            {
                                if (bShowMessage)
                                {
                                    if (MessageBox.Show("DEMO License expired !" + Environment.NewLine + "Please contact office@vendor.example" + Environment.NewLine + "Would you like to order a license ?", this._AddInName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    {
                                        //Email senden....                                    
                                        string sEdition = "Standard Edition";
                                        // The edition sent in the mail body depends only on
                                        // whether the operating system is a Windows Server
                                        // edition.
                                        if (RoutinesWin32.OSInfo.IsWindowsServer())
                                        {
                                            sEdition = "Server Edition";
                                        }

                                        this.SendEmail(this._AddInName, sEdition);
                                    }
                                }
                            }
                            else
                            {
                                this._LicenseKey = "DEMO - " + dtDemoStarted.AddDays(30).ToShortDateString();
                                this._isLicensed = true;
                            }                            
                        }
                        else
                        {
                            if (bShowMessage)
                            {
                                if (MessageBox.Show("Licensing failed !" + Environment.NewLine + "Please contact office@vendor.example" + Environment.NewLine + "Would you like to write an email ?", this._AddInName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    this.SendEmail(this._AddInName);
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {

                // Any exception in the whole check, such as an unreadable file, failed decryption
                // or a missing INI handler, ends here; with bShowMessage the user can send the
                // formatted error in the mail body.
                if (bShowMessage)
                {
                    if (MessageBox.Show("Licensing failed !" + Environment.NewLine + "Please contact office@vendor.example" + Environment.NewLine + "Would you like to write an email ?", this._AddInName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        string sError = "Error: " + ExHandlerFunctions.ExMessage(ex, ExHandler.ErrorMessagesLevel) + Environment.NewLine;
                        //Email senden....                                    
                        this.SendEmail(this._AddInName, sError);

                    }
                }
            }
        }

        /// <summary>
        /// Synchronous request: shows a modal wait form that runs GetCompletitionMethod on the
        /// message, then returns the trimmed response text, or an empty string when msResponse is
        /// null. The wait text is translated only when a language file is configured.
        /// </summary>
        public String GetOpenAICompletitionTask(String sMessage)
        {
            LogEvent("GetOpenAICompletitionTask: " + sMessage);

            String sWaitMessage = "Bitte warten ...";
            if (!string.IsNullOrEmpty(LanguageFile))
            {
                sWaitMessage = this.Translate("OpenAI_WaitMessage", sWaitMessage);
            }


            Action<String> WaitTask = this.GetCompletitionMethod;
            using (ZallaFen.frmWaitForm oForm = new ZallaFen.frmWaitForm(WaitTask, sMessage, sWaitMessage, _AddInName))
            {
                oForm.StartPosition = FormStartPosition.CenterScreen;
                oForm.ShowDialog();
            }

            if (msResponse != null)
            {
                return msResponse.ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Leaves msResponse as it was when OpenAIClient is null, that is, when no API key is set
        /// or the add-in is unlicensed.
        /// </summary>
        private void GetCompletitionMethod(string sMessage)
        {
            if (this.OpenAIClient != null)
            {

                this.msResponse = this.OpenAIClient.GetCompletionResult(sMessage);
            }

        }

        /// <summary>
        /// Asynchronous request for the code-completion form: opens that form, creates a task bound
        /// to context and selection, builds an optional code context to prefix, then starts a
        /// streaming or single-shot request and returns the task at once. Results arrive later
        /// through the handlers below, which act only when CurrentContext is the string
        /// "CodeCompletion".
        /// </summary>
        public OpenAIBackgroundTask GetOpenAICompletitionTaskBackground(String sMessage, Object context, VBECodeSelection codeSelection, Boolean bUseCurrentContext = false, string sOverrideContext = "")
        {


            AddInHelpers.ShowForm("frmCodeCompletion", this, null);

            OpenAIBackgroundTask newTask = new OpenAIBackgroundTask(this);
            newTask.CurrentContext = context;
            newTask.CurrentSelection = codeSelection;
            newTask.UseAlternative = this.UseCodeAlternatives == true ? true : false;

            string sContext = "";
            // With bUseCurrentContext the context is the code around the selection, or the whole
            // module's code when that comes back empty; a null selection gives no context.
            if (bUseCurrentContext && codeSelection != null)
            {
                sContext = AddInHelpers.GetCode_ContextFromSelection(this, codeSelection);
                if (string.IsNullOrEmpty(sContext)){
                    sContext = ZallaFen.NetOfficeHelpers.GetCode_ModuleCode(this, codeSelection.Modulename);
                }
            }

            // A non-empty override replaces any context built from the selection.
            if (!string.IsNullOrEmpty(sOverrideContext))
            {
                sContext = sOverrideContext;
            }


            if (!string.IsNullOrEmpty(sContext))
            {
                LogEvent("VBACodeCompletionContext: " + sContext);
                // The context becomes the StartMessage only when a prompt prefix exists, from the
                // Prompts table or the language file; with an empty prefix the context is logged
                // but not sent.
                String sPrompt = OpenAIHelpers.Prompts["VBACodeCompletionContext"];

                if (!string.IsNullOrEmpty(LanguageFile))
                {
                    sPrompt = this.Translate("OpenAI_Prompt_complete_context", sPrompt);
                }

                if (!string.IsNullOrEmpty(sPrompt))
                {
                    newTask.StartMessage = sPrompt + " " + sContext;
                }
            }

            // Streaming is used only when it is enabled and the client's engine name does not
            // start with "o1"; otherwise the single-shot path runs. Each streaming task gets a new
            // GUID, and its chunk and finish events are subscribed on the task's own client.
            if (this.OpenAIStreamResults && !newTask.Client.Engine.StartsWith("o1"))
            {
                String sID = Guid.NewGuid().ToString();
                newTask.UseStreaming = true;
                newTask.Client.OpenAIChunk_Recieved += new EventHandler<BelmeTo.OpenAIStreamingEventArgs>(this.Client_OpenAIChunk_Recieved);
                newTask.Client.OpenAIStreaming_Finished += new EventHandler<BelmeTo.OpenAIStreamingEventArgs>(this.Client_OpenAIStreaming_Finished);
                // Added to the list before the request starts, because the handlers find the task
                // in this list by id; events for a task missing from the list are ignored.
                this.lstOpenAIBackgroundTask.Add(newTask);
                newTask.StartOpenAICompletitionStreamBackground(sMessage, sID);
            }
            else
            {
                newTask.OpenAIBackgroundTask_Finished += new EventHandler<OpenAIBackgroundTaskEventArgs>(this.newTask_OpenAIBackgroundTask_Finished);
                this.lstOpenAIBackgroundTask.Add(newTask);
                newTask.StartOpenAICompletitionTaskBackground(sMessage);
            }
            return newTask;
        }

		/// <summary>
		/// Runs when a stream completes: finds the task, stores the first answer as the main answer
		/// and any others as alternatives, then, for CodeCompletion, gives the task to the open
		/// completion form, hides its progress bar, shows the client's last error if there is one
		/// and updates the switch-code button. Errors are only logged.
		/// </summary>
		private void Client_OpenAIStreaming_Finished(object sender, OpenAIStreamingEventArgs e)
		{
			try
			{

				LogEvent("OpenAIBackgroundStream_Finished, StreamId: " + e.ID, false);
				OpenAIBackgroundTask t = null;
				// Scanned from the end, so the most recently added task with that id wins.
				for (int i = this.lstOpenAIBackgroundTask.Count - 1; i >= 0; i--)
				{
					if (this.lstOpenAIBackgroundTask[i].ThreadId == e.ID)
					{
						t = this.lstOpenAIBackgroundTask[i];
						break;
					}
				}
				if (t != null)
				{
					// Assumes at least one answer; with none the index throws and the catch logs
					// it.
					t.Answer = e.Processor.Answers[0];

					// Example: three answers give Answer = answers[0] and AlternativeAnswers =
					// [answers[1], answers[2]]; with a single answer AlternativeAnswers is left
					// untouched.
					if (e.Processor.Answers.Count > 1)
					{
						List<String> lstAlternatives = new List<String>();
						for (int i = 0; i < e.Processor.Answers.Count; i++)
						{
							if (i > 0)
							{
								lstAlternatives.Add(e.Processor.Answers[i]);
							}

						}
						t.AlternativeAnswers = lstAlternatives;
					}



					String sContext = DataHandler.CString(t.CurrentContext);
					switch (sContext)
					{
						case "CodeCompletion":
							frmCodeCompletion frmCodeCompletion = null;
							Form fmCodeCompletion = AddInHelpers.GetOpenForm("frmCodeCompletion");
							if (fmCodeCompletion != null)
							{
								frmCodeCompletion = (frmCodeCompletion)fmCodeCompletion;
								frmCodeCompletion.CurrentTask = t;
								// Called with the finished task and true, whereas each chunk
								// during streaming was added with false.
								AddInHelpers.AssigneCodeToCompletionForm(frmCodeCompletion, t, this, true);
								frmCodeCompletion.SetProgressbarVisible(false);
								if (t.Client.Errors.Count > 0)
								{
									MessageBox.Show(t.Client.Errors[t.Client.Errors.Count - 1]);
								}
								frmCodeCompletion.SetSwitchCodeButtonVisible();

							}
							break;
						default:
							break;
					}
				}
			}
			catch (Exception ex)
			{
				this.LogEvent("Error on OpenAIBackgroundStream_Finished: " + ExHandlerFunctions.ExMessage(ex, true));
			}
		}

		/// <summary>
		/// Per-chunk handler: finds the task the same way as the finish handler and appends only
		/// e.Processor.CurrentChunk to the open completion form; chunks for other contexts, or when
		/// no form is open, are dropped.
		/// </summary>
		private void Client_OpenAIChunk_Recieved(object sender, OpenAIStreamingEventArgs e)
		{
			try
			{

				OpenAIBackgroundTask t = null;
				for (int i = this.lstOpenAIBackgroundTask.Count - 1; i >= 0; i--)
				{
					if (this.lstOpenAIBackgroundTask[i].ThreadId == e.ID)
					{
						t = this.lstOpenAIBackgroundTask[i];
						break;
					}
				}
				if (t != null)
				{
					String sContext = DataHandler.CString(t.CurrentContext);
					switch (sContext)
					{
						case "CodeCompletion":
							frmCodeCompletion frmCodeCompletion = null;
							Form fmCodeCompletion = AddInHelpers.GetOpenForm("frmCodeCompletion");
							if (fmCodeCompletion != null)
							{
								frmCodeCompletion = (frmCodeCompletion)fmCodeCompletion;
								AddInHelpers.AddCodeToCompletionForm(frmCodeCompletion, e.Processor.CurrentChunk, this, false);
								frmCodeCompletion.CurrentTask = t;
							}
							break;
						default:
							break;
					}

				}
			}
			catch (Exception ex)
			{
				this.LogEvent("Error on Client_OpenAIChunk_Recieved: " + ExHandlerFunctions.ExMessage(ex, true));
			}
		}


		/// <summary>
		/// Finish handler for single-shot requests, matched on e.ThreadId. A non-empty Answer is
		/// put into the completion form; an empty one hides the progress bar and shows the client's
		/// last error, if any.
		/// </summary>
		private void newTask_OpenAIBackgroundTask_Finished(object sender, OpenAIBackgroundTaskEventArgs e)
        {
            try
            {
				this.LogEvent("OpenAIBackgroundTask_Finished, ThreadId: " + e.ThreadId.ToString(), false);
				OpenAIBackgroundTask t = null;
				for (int i = this.lstOpenAIBackgroundTask.Count - 1; i >= 0; i--)
				{
					if (this.lstOpenAIBackgroundTask[i].ThreadId == e.ThreadId)
					{
						t = this.lstOpenAIBackgroundTask[i];
						break;
					}
				}
				if (t != null)
				{
					String sContext = DataHandler.CString(t.CurrentContext);
					LogEvent("Task found: " + t.Answer + " - Context: " + sContext, false);

					switch (sContext)
					{
						case "CodeCompletion":
							frmCodeCompletion frmCodeCompletion = null;
							Form fmCodeCompletion = AddInHelpers.GetOpenForm("frmCodeCompletion");
							if (fmCodeCompletion != null)
							{
								frmCodeCompletion = (frmCodeCompletion)fmCodeCompletion;

								if (!string.IsNullOrEmpty(t.Answer))
								{
									AddInHelpers.AssigneCodeToCompletionForm(frmCodeCompletion, t, this, true);
								}
								else
								{
									frmCodeCompletion.SetProgressbarVisible(false);
									if (t.Client.Errors.Count > 0)
									{
										MessageBox.Show(t.Client.Errors[t.Client.Errors.Count - 1]);
									}
								}
								frmCodeCompletion.SetSwitchCodeButtonVisible();

							}
							break;
						default:
							break;
					}
				}


            }
            catch (Exception ex)
            {
				this.LogEvent("Error on OpenAIBackgroundTask_Finished: " + ExHandlerFunctions.ExMessage(ex, true));
			}

        }


		/// <summary>
		/// Returns sDefaultText unless sMessageId is non-empty and the language INI gives a
		/// non-empty value for it. The language file is read once, on the first call after
		/// LanguageFile names an existing file, and changing LanguageFile afterwards does not
		/// reload it. Errors appear in a message box and the default is returned.
		/// </summary>
		public string Translate(String sMessageId, String sDefaultText)
        {
            String sReturn = sDefaultText;

			try
			{

				if (!string.IsNullOrEmpty(sMessageId))
				{
					if (this._languageFileHandler == null && !string.IsNullOrEmpty(this.LanguageFile) && System.IO.File.Exists(this.LanguageFile))
					{
						this.LogEvent("Initialize language: " + this.LanguageFile);
						this._languageFileHandler = new IniFileHandler();
						this._languageFileHandler.Read(this.LanguageFile);
					}

					if (this._languageFileHandler != null)
					{
						var sValue = DataHandler.CString(this._languageFileHandler.GetValue(sMessageId, ""));
						if (!string.IsNullOrEmpty(sValue))
						{
							sReturn = sValue;
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.ShowError(ex);
			}

            return sReturn;
        }

        /// <summary>
        /// 
        /// Method <c>Translate</c> translate control caption.
        /// 
        /// </summary>
        /// <param name="ctlX">
        /// Control to be translated 
        /// </param>
        public void Translate(Control ctlX)
        {
            // The key is "<form name>_<control name>": control "btnSave" on form "frmSettings"
            // looks up "frmSettings_btnSave", with the current Text as the default. The control
            // must already sit on a form, since FindForm's result is used directly, and Text is
            // set only when the translation differs.
            String sText = ctlX.Text;
            String FormName = ctlX.FindForm().Name;
            String ControlName = ctlX.Name;

            String sKey = FormName + "_" + ControlName;

            String sValue = this.Translate(sKey, sText);
            if (sValue != sText)
            {
                ctlX.Text = sValue;
            }

        }


        /// <summary>
        /// 
        /// Translates a control caption using the given form name.
        /// 
        /// </summary>
        /// <param name="ctlX"></param>
        /// Description of param ctlX
        /// <param name="sFormName"></param>
        /// Description of param sFormName

        public void Translate(Control ctlX, String sFormName)
        {

            // Same as the other overload but with the form name passed in, so it also works for a
            // control that is not yet on a form.
            String sText = ctlX.Text;
            String ControlName = ctlX.Name;
            String sKey = sFormName + "_" + ControlName;
            String sValue = this.Translate(sKey, sText);
            if (sValue != sText)
            {
                ctlX.Text = sValue;
            }
        }


		/// <summary>
		/// Rebuilds the GUI through SetupGui when there is an active document and no command bar
		/// named AddInBarName exists; any exception, including a null WordApplication, is recorded.
		/// </summary>
		public void CheckVBEGui()
        {

			try
			{
				this.LogEvent("Checking VBE GUI...");
				//Prüfen ob VBE-Bar existiert, bestimmte VBE-Operationen löschen die Commandbars...
				if (null != this.WordApplication.ActiveDocument)
				{
					if (!ZallaFen.NetOfficeHelpers.BarExists(this, AddInBarName))
					{
						this.LogEvent("Reloading VBE GUI...");
						SetupGui();
					}
				}
			}
			catch (Exception ex)
			{

				StoreLastError(ex, "CheckVBEGui", this.LogFileHandler);
			}
        }

		/// <summary>
		/// Stops an earlier hook set first, so events are not hooked twice. The two status events
		/// are static on VbeNativeServices, so these subscriptions are not tied to the instance and
		/// only StopVBEServices removes them.
		/// </summary>
		public void StartVBEServices()
		{
			try
			{
				if (_vbServices != null)
				{
					StopVBEServices();
				}

				_vbServices = new VBEditor.Events.VbeNativeServices(this);
				this.LogEvent("Starting VBE Hooks...");
				_vbServices.HookAllEvents();
				VBEditor.Events.VbeNativeServices.VBEWindowStatusChanged += this.VbeNativeServices_OnVBEWindowStatusChanged;
				VBEditor.Events.VbeNativeServices.VBEModuleStatusChanged += this.VbeNativeServices_VBEModuleStatusChanged;

			}
			catch (Exception ex)
			{
				StoreLastError(ex, "StartVBEServices", this.LogFileHandler);
			}
		}


		/// <summary>
		/// Unhooks the native events, drops the instance and removes both static subscriptions; it
		/// also works when nothing was started, because removing a handler that is not subscribed
		/// changes nothing.
		/// </summary>
		public void StopVBEServices()
		{
			try
			{
				this.LogEvent("Stopping VBE Hooks...",false);
				if (_vbServices != null)
				{
					_vbServices.UnhookAll();
				}

				_vbServices = null;


				VBEditor.Events.VbeNativeServices.VBEWindowStatusChanged -= this.VbeNativeServices_OnVBEWindowStatusChanged;
				VBEditor.Events.VbeNativeServices.VBEModuleStatusChanged -= this.VbeNativeServices_VBEModuleStatusChanged;
			}
			catch (Exception ex)
			{
				StoreLastError(ex, "StopVBEServices", this.LogFileHandler);
			}
		}




		/// <summary>
		/// Sends the add-in name, version, license company and key, an empty field and
		/// "&lt;application name&gt; &lt;version&gt;" to AzureDB.WriteLogInformation; the
		/// application name stays empty without WordApplication, and failures are recorded, not
		/// shown.
		/// </summary>
		public void WriteAzureLogInfos()
        {
			try
			{
				String applicationName = "";

				if (this.WordApplication != null)
				{
					applicationName = this.WordApplication.Name + " " + this.WordApplication.Version;
				}


				AzureDB.WriteLogInformation(this._AddInName, AddInVersion.ToString(), this.LicenseCompanyName, this.LicenseKey, "", applicationName);
			}
			catch (Exception ex)
			{
				StoreLastError(ex, "WriteLogInfos", this.LogFileHandler );
			}
        }
        /// <summary>
        /// Needs an active document. After building the GUI it rebuilds the hotkey list from the
        /// settings and subscribes the hotkey handler; removing it first keeps exactly one
        /// subscription, although SetupGui runs again whenever CheckVBEGui finds the bar missing.
        /// </summary>
        public void SetupGui()
        {
            try
            {
				if ((null != WordApplication.ActiveDocument))
				{

					SetupGuiInternal();

					//HotKeys aktualisieren...
					this.RefillHotKeyList();
					HotKeyManager.HotKeyPressed -= this.HotKeyManager_OnHotKeyPressed;
					HotKeyManager.HotKeyPressed += this.HotKeyManager_OnHotKeyPressed;
				}
            }
            catch (Exception ex)
            {
				StoreLastError(ex, "SetupGui", this.LogFileHandler);
			}
        }


		/// <summary>
		/// Creates a VBE tool window with the given caption and GUID that hosts the user control
		/// through the control-host ProgId and the AddInInst reference, then makes it visible.
		/// </summary>
		private void SetupToolWindow(String caption, String toolWindowGuid, System.Windows.Forms.UserControl toolWindowControl)
		{
			try
			{
				if (WordApplication != null)
				{
					this.LogEvent("Setup VBE SetupToolWindow",false);
					var x = new UserControlHost();
					var w = WordApplication.VBE.Windows.CreateToolWindow(this.AddInInst, EvveTia._progIdControlHost, caption, toolWindowGuid, toolWindowControl);
					w.Visible = true;
					this.LogEvent("Setup VBE SetupToolWindow - End");
				}
			}
			catch (Exception ex)
			{
				StoreLastError(ex, "SetupToolWindow", this.LogFileHandler);
			}
		}

		/// <summary>
		/// Command-bar click dispatcher keyed on the button's Tag; a toolbar button and its
		/// context-menu twin share one case. Unknown tags show the caption in a message box, and
		/// errors are recorded together with the tag.
		/// </summary>
		private void _barBtn_ClickEvent(NetOffice.OfficeApi.CommandBarButton Ctrl, ref Boolean CancelDefault)
        {
			try
			{
				VBECodePosition vbeCodepositionX = null;
				VBECodeSelection vbeCodeSelectionX = null;
				String sContext = "";

				LogEvent("Button Click: " + Ctrl.Tag);
				switch (Ctrl.Tag)
				{
					case "VBE_BarButton_Explain_Code":
					case "VBE_BarButton_BelmeTo_Chat":
					case "VBE_ContextMenu_BarButton_Explain_Code":
						// The code comes from the current selection first; when that is empty,
						// from the code found around the cursor position. The hotkey handler and
						// the custom-prompt case repeat this two-step lookup.
						vbeCodeSelectionX = ZallaFen.NetOfficeHelpers.GetCode_Context(this);
						if (vbeCodeSelectionX != null)
						{
							sContext = vbeCodeSelectionX.Code.Trim();
						}
						if (string.IsNullOrEmpty(sContext))
						{
							vbeCodepositionX = ZallaFen.NetOfficeHelpers.GetCode_Position(this);
							if (vbeCodepositionX != null)
							{
								vbeCodeSelectionX = ZallaFen.NetOfficeHelpers.GetCode_Context(this, vbeCodepositionX, true);
							}
							if (vbeCodeSelectionX != null)
							{
								sContext = vbeCodeSelectionX.Code.Trim();
							}
						}


						// Explain needs some code and does nothing without it, while chat opens
						// even with an empty context.
						if (Ctrl.Tag == "VBE_BarButton_Explain_Code" || Ctrl.Tag == "VBE_ContextMenu_BarButton_Explain_Code")
						{
							if (!string.IsNullOrEmpty(sContext))
							{
								AddInHelpers.ShowForm("frmOpenAI_Explain_Code", this, sContext);
							}
						}
						else
						{
							AddInHelpers.ShowForm("frmOpenAI", this, sContext);
						}

						break;
					case "VBE_BarButton_Complete_Code":
					case "VBE_ContextMenu_BarButton_Complete_Code":
						AddInHelpers.StartOpenAIBackgroundProcess(this);

						break;
					case "VBE_BarButton_Optimize_Code":
					case "VBE_ContextMenu_BarButton_Optimize_Code":
						AddInHelpers.StartOpenAIOptimizeBackgroundProcess(this);
						break;
					case "VBE_ContextMenu_BarButton_AddComments":
					case "VBE_BarButton_AddComments":

						AddInHelpers.StartOpenAIAddCommentsBackgroundProcess(this);

						break;
					case "VBE_ContextMenu_BarButton_Custom_Prompt":
					case "VBE_BarButton_Custom_Prompt":

						//Context sichern...
						vbeCodeSelectionX = ZallaFen.NetOfficeHelpers.GetCode_Context(this);
						if (vbeCodeSelectionX != null)
						{
							sContext = vbeCodeSelectionX.Code.Trim();
						}
						if (string.IsNullOrEmpty(sContext))
						{
							vbeCodepositionX = ZallaFen.NetOfficeHelpers.GetCode_Position(this);
							if (vbeCodepositionX != null)
							{
								vbeCodeSelectionX = ZallaFen.NetOfficeHelpers.GetCode_Context(this, vbeCodepositionX, true);
							}
							if (vbeCodeSelectionX != null)
							{
								sContext = vbeCodeSelectionX.Code.Trim();
							}
						}

						String sPrompt = AddInHelpers.GetValueFromInputBox("", this, "");
						if (!string.IsNullOrEmpty(sPrompt))
						{
							// Joins prompt and code with ": " unless the trimmed prompt already
							// ends in a colon: "Refactor" gives "Refactor: <code>" and "Refactor:"
							// also gives "Refactor: <code>". An empty prompt sends nothing;
							// otherwise the result goes to the completion form as a CodeCompletion
							// task.
							this.GetOpenAICompletitionTaskBackground(sPrompt + (sPrompt.TrimEnd().EndsWith(":") ? " " : ": ") + sContext, "CodeCompletion", vbeCodeSelectionX, OpenAI_UseCodeContext);
						}
						break;
					case "VBE_BarButton_VBAModule_Inspector":
						// Inspects the module shown in the active code pane; with no code pane
						// nothing opens.
						if (WordApplication.VBE.ActiveCodePane != null)
						{
							ZallaFen.VBE.VBECodeModule clsModule = new VBECodeModule(this.WordApplication, WordApplication.VBE.ActiveCodePane.CodeModule.Name);

							AddInHelpers.ShowForm("frmObjectProperties", this, clsModule);
						}

						break;
					case "VBE_BarButton_Open_CodeWindow":
						AddInHelpers.ShowForm("frmCodeCompletion", this, "NoProgressBar");
						break;
					case "VBE_BarButton_BelmeTo_Settings":
						AddInHelpers.ShowForm("frmSettings", this, null);
						break;
					// Importing the bundled VBA classes requires a license; without one a message
					// asks for it, in German when no language file is set and translated
					// otherwise.
					case "VBE_BarButton_Import_VBA_Classes":
						if (this.IsLicensed)
						{
							//Licensed
                            List<ParamString> paramList = new List<ParamString>();

                            String sDisclaimer = EvveTia.ReadTextFileFromRessource(EvveTia._DisclaimerFileName);

                            // Each entry is "FileName=<name>|Code=<text>", with the text read from
                            // embedded resources; only the second and third files get the
                            // disclaimer added, and the first is imported as it is.
                            paramList.Add(new ParamString($"FileName={EvveTia._openAIVBAFileName1}|Code=" + EvveTia.ReadTextFileFromRessource(EvveTia._openAIVBAFileName1)));
                            paramList.Add(new ParamString($"FileName={EvveTia._openAIVBAFileName2}|Code=" + AddInHelpers.AddDisclaimerInformation(sDisclaimer, EvveTia.ReadTextFileFromRessource(EvveTia._openAIVBAFileName2), this)));
                            paramList.Add(new ParamString($"FileName={EvveTia._openAIVBAFileName3}|Code=" + AddInHelpers.AddDisclaimerInformation(sDisclaimer, EvveTia.ReadTextFileFromRessource(EvveTia._openAIVBAFileName3), this)));

                            AddInHelpers.ImportVBAClasses(this, paramList);


						}
						else
						{
							//Not licensed
							if (string.IsNullOrEmpty(this.LanguageFile))
							{

								MessageBox.Show("Bitte hinterlegen Sie zuerst ihre Lizenz in den Einstellungen", this.AddInName);
							}
							else
							{
								MessageBox.Show(this.Translate("Message_NotLicensed", "Please first enter your license in the settings"), this.AddInName);
							}
						}
						break;
					default:
						MessageBox.Show("Unknown function: " + Ctrl.Caption);
						break;
				}
			}
			catch (Exception ex)
			{
				StoreLastError(ex,"barBtn_ClickEvent: " + Ctrl.Tag, this.LogFileHandler );
			}
        }


        /// <summary>
        /// Static, so it needs no instance; it records under the add-in's registry key and ProgId
        /// constants and writes to the given log when one is passed.
        /// </summary>
        private static void StoreLastError(Exception throwedException, String Function, StreamWriter logFileHandler = null)
        {


			AddInHelpers.StoreLastError(throwedException, EvveTia._addinRegistryKey, EvveTia._progId, Function, logFileHandler);
        }

        #region Class: - Eventhandlers



        /// <summary>
        /// Global hotkey dispatcher. The pressed key is rendered with HotKey.ToString and compared
        /// with each configured shortcut, parsed from the INI on every press, in this order:
        /// complete, optimize, copy, explain, chat, open window, paste, add comments, custom
        /// prompt. The first match runs and returns, so when two settings hold the same shortcut
        /// only the earlier one fires.
        /// </summary>
        internal void HotKeyManager_OnHotKeyPressed(object sender, HotKeyEventArgs e )
        {

            try
            {

                // Matching compares ToString forms, so two hotkeys match whenever their text is
                // equal.
                HotKey hkLast = new HotKey(e.Key, e.Modifiers);


                LogEvent("HotKeyManager_OnHotKeyPressed, Key: " + hkLast.ToString(), false);

                HotKey hotkeyX;
                VBECodePosition vbeCodepositionX = null;
                VBECodeSelection vbeCodeSelectionX = null;
                string sContext = "";


                if (!string.IsNullOrEmpty(this.Shortcut_CompleteCode))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_CompleteCode);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {
                        AddInHelpers.StartOpenAIBackgroundProcess(this);
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(this.Shortcut_OptimizeCode))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_OptimizeCode);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {
                        AddInHelpers.StartOpenAIOptimizeBackgroundProcess(this);

                        return;
                    }
                }


                // Copy and paste act only when the completion form is open; otherwise the match
                // returns without doing anything.
                if (!string.IsNullOrEmpty(this.Shortcut_CopyCode))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_CopyCode);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {

                        frmCodeCompletion frmCodeCompletion = null;
                        Form fmCodeCompletion = AddInHelpers.GetOpenForm("frmCodeCompletion");
                        if (fmCodeCompletion != null)
                        {
                            frmCodeCompletion = (frmCodeCompletion)fmCodeCompletion;
                            frmCodeCompletion.CopyCode();

                        }

                        return;
                    }
                }

                if (!string.IsNullOrEmpty(this.Shortcut_ExplainCode))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_ExplainCode);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {


                        vbeCodeSelectionX = NetOfficeHelpers.GetCode_Context(this);
                        if (vbeCodeSelectionX != null)
                        {
                            sContext = vbeCodeSelectionX.Code.Trim();
                        }
                        if (string.IsNullOrEmpty(sContext))
                        {
                            vbeCodepositionX = NetOfficeHelpers.GetCode_Position(this);
                            if (vbeCodepositionX != null)
                            {
                                vbeCodeSelectionX = NetOfficeHelpers.GetCode_Context(this, vbeCodepositionX, true);
                            }
                            if (vbeCodeSelectionX != null)
                            {
                                sContext = vbeCodeSelectionX.Code.Trim();
                            }
                        }

                        if (!string.IsNullOrEmpty(sContext))
                        {
                            AddInHelpers.ShowForm("frmOpenAI_Explain_Code", this, sContext);
                        }

                        return;
                    }
                }

                if (!string.IsNullOrEmpty(this.Shortcut_OpenAIChat))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_OpenAIChat);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {
                        AddInHelpers.ShowForm("frmOpenAI", this, null);

                        return;
                    }
                }

                if (!string.IsNullOrEmpty(this.Shortcut_OpenCodeWindow))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_OpenCodeWindow);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {
                        AddInHelpers.ShowForm("frmCodeCompletion", this, "NoProgressBar");
                        return;
                    }
                }


                if (!string.IsNullOrEmpty(this.Shortcut_PasteCode))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_PasteCode);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {

                        frmCodeCompletion  frmCodeCompletion = null;
                        Form fmCodeCompletion = AddInHelpers.GetOpenForm("frmCodeCompletion");
                        if (fmCodeCompletion != null)
                        {
                            frmCodeCompletion = (frmCodeCompletion)fmCodeCompletion;
                            AddInHelpers.ReplaceCode(frmCodeCompletion,this,true);
                        }

                        return;
                    }
                }

                if (!string.IsNullOrEmpty(this.Shortcut_AddComments))
                {

                    hotkeyX = HotKey.Parse(this.Shortcut_AddComments);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {

                        AddInHelpers.StartOpenAIAddCommentsBackgroundProcess(this);

                        return;
                    }
                }

        
                if (!string.IsNullOrEmpty(this.Shortcut_CustomPrompt))
                {
                    hotkeyX = HotKey.Parse(this.Shortcut_CustomPrompt);
                    if (hkLast.ToString() == hotkeyX.ToString())
                    {

                        vbeCodeSelectionX = NetOfficeHelpers.GetCode_Context(this);
                        if (vbeCodeSelectionX != null)
                        {
                            sContext = vbeCodeSelectionX.Code.Trim();
                        }
                        if (string.IsNullOrEmpty(sContext))
                        {
                            vbeCodepositionX = NetOfficeHelpers.GetCode_Position(this);
                            if (vbeCodepositionX != null)
                            {
                                vbeCodeSelectionX = NetOfficeHelpers.GetCode_Context(this, vbeCodepositionX, true);
                            }
                            if (vbeCodeSelectionX != null)
                            {
                                sContext = vbeCodeSelectionX.Code.Trim();
                            }
                        }

                        String sPrompt = AddInHelpers.GetValueFromInputBox("", this, "");
                        if (!string.IsNullOrEmpty(sPrompt))
                        {
                            this.GetOpenAICompletitionTaskBackground(sPrompt + (sPrompt.TrimEnd().EndsWith(":") ? " " : ": ") + sContext, "CodeCompletion", vbeCodeSelectionX, OpenAI_UseCodeContext);
                        }

                        return;
                    }
                }


            }
            catch (Exception ex)
            {
                this.LogEvent("Error on HotKeyManager_OnHotKeyPressed: " + ExHandlerFunctions.ExMessage(ex, true));
            }


        }


        /// <summary>
        /// Reacts only to a real change of VBE active state. Hotkeys are registered when the editor
        /// becomes active and unregistered when it is left; then the VBE environment is loaded if
        /// still missing, the command bar is checked and rebuilt if needed, and its current
        /// position is saved to the INI. Both transitions run these follow-up steps.
        /// </summary>
        internal void VbeNativeServices_OnVBEWindowStatusChanged(object sender, VBEditor.Events.VBEWindowStatusEventArgs e)
        {


            try
            {
                if (_isVBEActive != e.IsActive)
                {
                    if (e.IsActive)
                    {
                        AddInHelpers.RegisterAllHotkeys(this);
                        LogEvent("RegisterAllHotkeys", true);
                    }
                    else
                    {
                        AddInHelpers.UnRegisterAllHotkeys(this, true);
                        LogEvent("UnRegisterAllHotkeys", true);

                    }

                    // Updated before the follow-up steps, so a failure in them does not make the
                    // next event with the same state register or unregister the hotkeys again.
                    _isVBEActive = e.IsActive;

                    // LoadVBEEnvironment can still leave it null when access is untrusted or there
                    // is no VB project; it is tried again on the next transition.
                    if (_vbeEnvironment == null)
                    {
                        LoadVBEEnvironment(false);
                    }



                    //GUI-Prüfen                
                    this.CheckVBEGui();


                    //CommandBarPosition Laden und speichern...
                    ZallaFen.ParamString oPos = NetOfficeHelpers.GetCommandBarPosition(this, this.WordApplication.VBE.CommandBars[AddInBarName]);
                    // A null position leaves the stored CommandBarPosition unchanged.
                    if (oPos != null)
                    {
                        this.CommandBarPosition = oPos.String;
                    }

                }
            }
            catch (Exception ex)
            {
                this.LogEvent("Error on VbeNativeServices_OnVBEWindowStatusChanged: " + ExHandlerFunctions.ExMessage(ex, true));
            }

        }


        /// <summary>
        /// Each module change reloads just that module in the cached environment; nothing happens
        /// until an environment has been loaded.
        /// </summary>
        internal void VbeNativeServices_VBEModuleStatusChanged(object sender, VBEditor.Events.VBEModuleStatusEventArgs e)
        {


            try
            {

                if (_vbeEnvironment != null)
                {
                    // The handler is removed before it is added, so it is subscribed once however
                    // many module changes come.
                    _vbeEnvironment.ReloadSingleModuleTask_Finished -= new EventHandler<System.EventArgs>(ReloadSingleModuleTask_Finished);
                    _vbeEnvironment.ReloadSingleModuleTask_Finished += new EventHandler<System.EventArgs>(ReloadSingleModuleTask_Finished);
                    _vbeEnvironment.ReloadSingleModule(e.ModuleName);
                }
            }
            catch (Exception ex)
            {
                this.LogEvent("Error on VbeNativeServices_VBEModuleStatusChanged: " + ExHandlerFunctions.ExMessage(ex, true));
            }

        }


        /// <summary>
        /// Clears the list and rebuilds it from the current shortcut settings. Entries carry the
        /// ButtonTag of the matching command-bar button, except copy and paste, which get no tag.
        /// An exception while parsing stops the rebuild at that point; entries added so far stay
        /// and the error is logged.
        /// </summary>
        public void RefillHotKeyList()
        {

            try
            {
                this._lstHotKeys.Clear();
                HotKey hotkey = null;
                if (!string.IsNullOrEmpty(this.Shortcut_CompleteCode))
                {
                    hotkey = HotKey.Parse(this.Shortcut_CompleteCode);
                    hotkey.ButtonTag = "VBE_BarButton_Complete_Code";

                    this._lstHotKeys.Add(hotkey);
                }

                if (!string.IsNullOrEmpty(this.Shortcut_OptimizeCode))
                {
                    hotkey = HotKey.Parse(this.Shortcut_OptimizeCode);
                    hotkey.ButtonTag = "VBE_BarButton_Optimize_Code";

                    this._lstHotKeys.Add(hotkey);
                }
                if (!string.IsNullOrEmpty(this.Shortcut_ExplainCode))
                {
                    hotkey = HotKey.Parse(this.Shortcut_ExplainCode);
                    hotkey.ButtonTag = "VBE_BarButton_Explain_Code";

                    this._lstHotKeys.Add(hotkey);
                }

                if (!string.IsNullOrEmpty(this.Shortcut_OpenAIChat))
                {
                    hotkey = HotKey.Parse(this.Shortcut_OpenAIChat);
                    hotkey.ButtonTag = "VBE_BarButton_BelmeTo_Chat";
                    this._lstHotKeys.Add(hotkey);
                }


                if (!string.IsNullOrEmpty(this.Shortcut_OpenCodeWindow))
                {
                    hotkey = HotKey.Parse(this.Shortcut_OpenCodeWindow);
                    hotkey.ButtonTag = "VBE_BarButton_Open_CodeWindow";

                    this._lstHotKeys.Add(hotkey);
                }

                if (!string.IsNullOrEmpty(this.Shortcut_AddComments))
                {
                    hotkey = HotKey.Parse(this.Shortcut_AddComments);
                    hotkey.ButtonTag = "VBE_BarButton_AddComments";

                    this._lstHotKeys.Add(hotkey);
                }

				if (!string.IsNullOrEmpty(this.Shortcut_CustomPrompt))
				{
					hotkey = HotKey.Parse(this.Shortcut_CustomPrompt);
					hotkey.ButtonTag = "VBE_BarButton_Custom_Prompt";

					this._lstHotKeys.Add(hotkey);
				}

				if (!string.IsNullOrEmpty(this.Shortcut_CopyCode))
                {
                    hotkey = HotKey.Parse(this.Shortcut_CopyCode);
                    this._lstHotKeys.Add(hotkey);
                }

                if (!string.IsNullOrEmpty(this.Shortcut_PasteCode))
                {
                    hotkey = HotKey.Parse(this.Shortcut_PasteCode);
                    this._lstHotKeys.Add(hotkey);
                }


            }
            catch (Exception ex)
            {
                this.LogEvent("Error on RefillHotKeyList: " + ExHandlerFunctions.ExMessage(ex, true));
            }
        }

        /// <summary>
        /// Attached by LoadVBEEnvironment; it only writes a log entry.
        /// </summary>
        public void ReloadVBEEnvironmentTask_Finished(object sender, System.EventArgs e)
        {
            try
            {
                this.LogEvent("Reload VBE Environment Finished", true);
            }
            catch (Exception ex)
            {
				AddInHelpers.StoreLastError(ex, this, "ReloadVBEEnvironmentTask_Finished");
            }
        }

        private void ReloadSingleModuleTask_Finished(object sender, System.EventArgs e)
        {
            try
            {
                // The sender must be the VBEEnvironment that raised the event; its
                // LastLoadedModule names the module just reloaded.
                ZallaFen.VBE.VBEEnvironment clsVBEEnviroment = (ZallaFen.VBE.VBEEnvironment)sender;
                this.LogEvent("Reload VBE Single Module Finished: " + clsVBEEnviroment.LastLoadedModule, true);
            }
            catch (Exception ex)
            {
				AddInHelpers.StoreLastError(ex, this, "ReloadSingleModuleTask_Finished");
            }


        }


        #endregion

        /// <summary>
        /// Shows the dialog owned by the host process's main window, so it stays in front of that
        /// window; the temporary NativeWindow only borrows the handle and releases it afterwards
        /// without destroying the window.
        /// </summary>
        public static DialogResult ShowDialog(Form dialog)
		{
			NativeWindow oWindow = new NativeWindow();
			oWindow.AssignHandle(Process.GetCurrentProcess().MainWindowHandle);

			DialogResult dlgRes = dialog.ShowDialog(oWindow);

			oWindow.ReleaseHandle();

			return dlgRes;
		}


		public static String GetAddInPath()
        {

            string sReturn = "";

            Assembly assemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();
            string codeBase = assemblyInfo.Location;
            // The folder comes from the CodeBase URI converted to a local path, so a file URI
            // becomes a plain directory path without the assembly's file name.
            Uri uri = new Uri(assemblyInfo.CodeBase);

            sReturn = System.IO.Path.GetDirectoryName(uri.LocalPath.ToString());

            return sReturn;
        }
        #endregion
    }

}
