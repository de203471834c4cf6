/*
 * Edits the add-in's settings object in a dialog. On load it fills the language and engine lists,
 * translates captions when a language file is set, and copies each stored value into its control;
 * on closing it writes every control value back into the same object and re-registers the IDE
 * hotkeys. The Setting instance given to the constructor is the only shared state and is changed
 * in place, so the caller sees the new values once the dialog has closed. Shortcut boxes are
 * read-only and are filled from form-level key presses, which depend on KeyPreview being set in
 * the designer. The language buttons create or edit .lng/.xml file pairs in the add-in folder and
 * pass the editing on to another form.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace EvveTia.Forms
{
    public partial class frmSettings : DevExpress.XtraEditors.XtraForm
    {
        public frmSettings(Setting settings)
        {
            // Controls are built first; the settings object is only stored here and is first read
            // in the Load handler, so no control is touched before it exists.
            InitializeComponent();
            _clsSettings = settings;
        }

        /// <summary>
        /// Shared by every method of the form; it is written back to directly, with no copy to roll
        /// back to, so there is no cancel path once values are stored.
        /// </summary>
        private Setting _clsSettings;

        /// <summary>
        /// The order matters: both combo lists must be filled before a stored language or engine is
        /// selected in them, because a value that is not among the Items cannot become the selected
        /// item.
        /// </summary>
        private void frmSettings_Load(object sender, EventArgs e)
        {
            SetLicenseValues();
            FillComboLanguages();
            FillComboEngines();
            TranslateForm();
            if (!string.IsNullOrEmpty(_clsSettings.LanguageFile))
            {
                // StoreSettings later rebuilds the path as add-in folder + combo text + ".lng", so
                // the text shown here has to be the bare language name for that round trip to give
                // back the same file.
                string LanguageName = ZallaFen.Routines.FileName(_clsSettings.LanguageFile, false);
                cmbLanguage.Text = LanguageName;
            }

            textBoxAPIKey.Text = _clsSettings.OpenAIApiKey;
            textBoxAPIOrganisation.Text = _clsSettings.OpenAIOrganisation;

            checkBoxLogging.Checked = _clsSettings.EnableLogging;
            checkBoxShowRibbon.Checked = _clsSettings.ShowUserRibbon;
            checkBoxCodeAlternatives.Checked = _clsSettings.UseCodeAlternatives;

            txtCompleteCode.Text = _clsSettings.Shortcut_CompleteCode;
            txtOptimizeCode.Text = _clsSettings.Shortcut_OptimizeCode;
            txtExplainCode.Text = _clsSettings.Shortcut_ExplainCode;
            txtOpenAIHotKey.Text = _clsSettings.Shortcut_OpenAIChat;
            txtOpenCodeWindow.Text = _clsSettings.Shortcut_OpenCodeWindow;
            txtPasteCode.Text = _clsSettings.Shortcut_PasteCode;
            txtCopyCode.Text = _clsSettings.Shortcut_CopyCode;
            txtAddComments.Text = _clsSettings.Shortcut_AddComments;
            txtCustomPrompt.Text = _clsSettings.Shortcut_CustomPrompt;

            // Selection is matched against the fixed engine names added by FillComboEngines; a
            // stored name that is not in that list finds no matching item.
            cmbDefaultEngine.SelectedItem = _clsSettings.OpenAIDefaultCodeEngine;
            checkBoxModuleContext.Checked = _clsSettings.OpenAI_UseCodeContext;

            // Button images are picked by index from the image lists held by the settings object;
            // the clear buttons below all reuse the single image loaded for btnClearChat.
            btnProgrammInfo.Image = SDImages.ImageLoader.GetImageFromList(_clsSettings.ImageList32, 31);
            btnSetDefault.Image = SDImages.ImageLoader.GetImageFromList(_clsSettings.ImageList32, 59);
            btnAddLanguage.Image = SDImages.ImageLoader.GetImageFromList(_clsSettings.ImageList16, 18);
            btnClearChat.Image = SDImages.ImageLoader.GetImageFromList(_clsSettings.ImageList16, 15);
            btnEditLanguage.Image = SDImages.ImageLoader.GetImageFromList(_clsSettings.ImageList16, 22);
            btnClearComplete.Image = btnClearChat.Image;
            btnClearCopyCode.Image = btnClearChat.Image;
            btnClearExplain.Image = btnClearChat.Image;
            btnClearOpenCode.Image = btnClearChat.Image;
            btnClearOptimize.Image = btnClearChat.Image;
            btnClearPasteCode.Image = btnClearChat.Image;
            btnClearComments.Image = btnClearChat.Image;
            btnClearCustomPrompt.Image = btnClearChat.Image;

            // Enter and Leave are wired here rather than in the designer; both go to one handler
            // that recolors all nine shortcut boxes, so only the focused one stands out.
            txtCompleteCode.Enter += HotKeyControl_FocusChanged;
            txtExplainCode.Enter += HotKeyControl_FocusChanged;
            txtOptimizeCode.Enter += HotKeyControl_FocusChanged;
            txtOpenAIHotKey.Enter += HotKeyControl_FocusChanged;
            txtOpenCodeWindow.Enter += HotKeyControl_FocusChanged;
            txtPasteCode.Enter += HotKeyControl_FocusChanged;
            txtCopyCode.Enter += HotKeyControl_FocusChanged;
            txtAddComments.Enter += HotKeyControl_FocusChanged;
            txtCustomPrompt.Enter += HotKeyControl_FocusChanged;

            txtCompleteCode.Leave += HotKeyControl_FocusChanged;
            txtExplainCode.Leave += HotKeyControl_FocusChanged;
            txtOptimizeCode.Leave += HotKeyControl_FocusChanged;
            txtOpenAIHotKey.Leave += HotKeyControl_FocusChanged;
            txtOpenCodeWindow.Leave += HotKeyControl_FocusChanged;
            txtPasteCode.Leave += HotKeyControl_FocusChanged;
            txtCopyCode.Leave += HotKeyControl_FocusChanged;
            txtAddComments.Leave += HotKeyControl_FocusChanged;
            txtCustomPrompt.Leave += HotKeyControl_FocusChanged;
        }
        /// <summary>
        /// Closing always commits: the dialog values are stored first, so the hotkey list rebuilt
        /// next reflects the new shortcuts rather than the old ones.
        /// </summary>
        private void frmSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            StoreSettings();

            try
            {
                _clsSettings.RefillHotKeyList();

                // Hotkeys are only re-registered when the IDE is active; all are unregistered
                // before registering again, so a shortcut that was cleared or changed does not
                // stay bound.
                if (_clsSettings.IsVBEActive)
                {
                    AddInHelpers.UnRegisterAllHotkeys(_clsSettings, true);
                    AddInHelpers.RegisterAllHotkeys(_clsSettings);
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Copies each control back into the settings object; any exception is shown through
        /// ShowError and not rethrown, so values assigned before the failing step remain stored.
        /// </summary>
        private void StoreSettings()
        {
            try
            {
                _clsSettings.OpenAIApiKey = textBoxAPIKey.Text;
                _clsSettings.OpenAIOrganisation = textBoxAPIOrganisation.Text;

                _clsSettings.OpenAIDefaultCodeEngine = ZallaFen.DataHandler.CString(cmbDefaultEngine.SelectedItem);

                _clsSettings.EnableLogging = checkBoxLogging.Checked;
                _clsSettings.ShowUserRibbon = checkBoxShowRibbon.Checked;

                _clsSettings.Shortcut_CompleteCode = txtCompleteCode.Text;
                _clsSettings.Shortcut_OptimizeCode = txtOptimizeCode.Text;
                _clsSettings.Shortcut_ExplainCode = txtExplainCode.Text;
                _clsSettings.Shortcut_OpenAIChat = txtOpenAIHotKey.Text;
                _clsSettings.Shortcut_OpenCodeWindow = txtOpenCodeWindow.Text;
                _clsSettings.Shortcut_CopyCode = txtCopyCode.Text;
                _clsSettings.Shortcut_PasteCode = txtPasteCode.Text;
                _clsSettings.Shortcut_AddComments = txtAddComments.Text;
                _clsSettings.Shortcut_CustomPrompt = txtCustomPrompt.Text;

                _clsSettings.OpenAI_UseCodeContext = checkBoxModuleContext.Checked;
                _clsSettings.UseCodeAlternatives = checkBoxCodeAlternatives.Checked;

                // An empty selection and the built-in "Deutsch" entry both map to an empty
                // LanguageFile, the state in which TranslateForm leaves the designer's German
                // texts in place.
                string LanguageName = cmbLanguage.Text;

                if (string.IsNullOrEmpty(LanguageName) || LanguageName == "Deutsch")
                {
                    _clsSettings.LanguageFile = "";
                }
                else
                {
                    // For example, the combo text "English" becomes the file English.lng inside
                    // the add-in folder; the matching .xml is not stored but is expected next to
                    // it.
                    string NewLanguageFile = ZallaFen.Routines.AddSlashToPath(_clsSettings.AddInPath, true) + cmbLanguage.Text + ".lng";
                    _clsSettings.LanguageFile = NewLanguageFile;
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Creates a new custom language pair (.lng and .xml) in the add-in folder and opens the
        /// language editor on it. German or an empty selection starts from embedded templates; any
        /// other language is copied from its existing file pair.
        /// </summary>
        private void AddLanguageFile()
        {
            try
            {
                // Prepare file paths
                string NewLanguageFile = "";
                string NewLanguageXmlFile = "";
                string NewLanguage = "";
                string LanguageName = cmbLanguage.Text;
                string BaseFileName;
                int NewFileNumber = 0;

                if (!string.IsNullOrEmpty(LanguageName) && LanguageName != "Deutsch")
                {
                    string LanguageFile = ZallaFen.Routines.AddSlashToPath(_clsSettings.AddInPath, true) + LanguageName + ".lng";
                    string LanguageXmlFile = ZallaFen.Routines.AddSlashToPath(_clsSettings.AddInPath, true) + LanguageName + ".xml";

                    // A copy is only made when both files of the selected language exist; if
                    // either is missing, NewLanguageFile stays empty and no editor is opened.
                    if (File.Exists(LanguageFile) && File.Exists(LanguageXmlFile))
                    {
                        // Searches numbers 1 to 99 for the first free name. If
                        // Custom_English_1.lng exists and Custom_English_2.lng does not, i = 2 is
                        // chosen; if all 99 are taken, NewFileNumber stays 0 and nothing is
                        // created.
                        for (int i = 1; i < 100; i++)
                        {
                            NewLanguage = ZallaFen.Routines.AddSlashToPath(_clsSettings.AddInPath, true) + "Custom_" + LanguageName + "_" + i.ToString() + ".lng";
                            if (!File.Exists(NewLanguage))
                            {
                                NewFileNumber = i;
                                break;
                            }
                        }

                        if (NewFileNumber != 0)
                        {
                            NewLanguageFile = NewLanguage;
                            // Cuts the three letters "lng" and keeps the dot, so
                            // ...\Custom_English_2.lng becomes ...\Custom_English_2.xml.
                            NewLanguageXmlFile = NewLanguageFile.Substring(0, NewLanguageFile.Length - 3) + "xml";
                            File.Copy(LanguageFile, NewLanguageFile);
                            File.Copy(LanguageXmlFile, NewLanguageXmlFile);
                        }
                    }
                }
                else
                {
                    // German has no file of its own on disk, so the same free-number search runs
                    // on the Custom_Deutsch_ prefix.
                    for (int i = 1; i < 100; i++)
                    {
                        NewLanguage = ZallaFen.Routines.AddSlashToPath(_clsSettings.AddInPath, true) + "Custom_Deutsch_" + i.ToString() + ".lng";
                        if (!File.Exists(NewLanguage))
                        {
                            NewFileNumber = i;
                            break;
                        }
                    }

                    if (NewFileNumber != 0)
                    {
                        NewLanguageFile = NewLanguage;
                        NewLanguageXmlFile = NewLanguageFile.Substring(0, NewLanguageFile.Length - 3) + "xml";

                        string xml = EvveTia.ReadTextFileFromRessource("RibbonUI.xml");
                        string lng = EvveTia.ReadTextFileFromRessource("Deutsch_Template.lng");
                        // Both templates are written with code page 1252 (Windows-1252) rather
                        // than the UTF-8 default of File.WriteAllText.
                        File.WriteAllText(NewLanguageFile, lng, System.Text.Encoding.GetEncoding(1252));
                        File.WriteAllText(NewLanguageXmlFile, xml, System.Text.Encoding.GetEncoding(1252));
                    }
                }

                // Only reached with a name when a file pair was actually created; the list is
                // refilled so the new entry, which now has its .xml partner, shows up.
                if (!string.IsNullOrEmpty(NewLanguageFile))
                {
                    FillComboLanguages();
                    BaseFileName = ZallaFen.Routines.FileName(NewLanguageFile, false);
                    AddInHelpers.ShowForm("frmLanguageFile", _clsSettings, BaseFileName);
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// The built-in German entry has no file to edit, so only a named language opens the
        /// editor; the combo text is passed as the language name.
        /// </summary>
        private void EditLanguageFile()
        {
            try
            {
                string LanguageName = cmbLanguage.Text;
                if (!string.IsNullOrEmpty(LanguageName) && LanguageName != "Deutsch")
                {
                    AddInHelpers.ShowForm("frmLanguageFile", _clsSettings, LanguageName);
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Saves the current dialog values to the active ini file and copies it to BelmeTo.ini in
        /// the add-in folder.
        /// </summary>
        private void SetSettingsToDefault()
        {
            try
            {
                // Runs only when an ini file is loaded and has a path; without one the method does
                // nothing.
                if (_clsSettings.IniFileHandler is object)
                {
                    string ActFileName = _clsSettings.IniFileHandler.FilePath;
                    if (!string.IsNullOrEmpty(ActFileName))
                    {
                        // Dialog values go into the settings object first so that the write below
                        // saves what is shown in the form, not what was loaded.
                        StoreSettings();

                        _clsSettings.IniFileHandler.Write(ZallaFen.IniFileHandler.enuExHandling.ExReturn);
                        // The file just written is read back from the same path before it is
                        // copied.
                        _clsSettings.IniFileHandler.Read(ActFileName, ZallaFen.IniFileHandler.enuExHandling.ExReturn);
                        string DefaultIniFile = ZallaFen.Routines.AddSlashToPath(_clsSettings.AddInPath, true) + "BelmeTo.ini";
                        // File.Copy without the overwrite flag throws if the target exists, so the
                        // old default file is removed first, unless it is the active file itself.
                        if (File.Exists(DefaultIniFile) && ActFileName != DefaultIniFile)
                        {
                            File.Delete(DefaultIniFile);
                        }

                        // When the active file already is the default file, writing it above is
                        // enough and no copy is made.
                        if (ActFileName != DefaultIniFile)
                        {
                            System.IO.File.Copy(ActFileName, DefaultIniFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Clears the key and company name first, so an unlicensed state shows blank fields on the
        /// normal control color; only a valid license fills them and turns the box light green.
        /// </summary>
        private void SetLicenseValues()
        {
            textBoxLicense.BackColor = System.Drawing.SystemColors.Control;
            textBoxLicense.Text = "";
            lblCompanyName.Text = "";
            if (_clsSettings.IsLicensed)
            {
                textBoxLicense.Text = _clsSettings.LicenseKey;
                textBoxLicense.BackColor = System.Drawing.Color.LightGreen;
                lblCompanyName.Text = _clsSettings.LicenseCompanyName;
            }
        }

        /// <summary>
        /// The engine names are a fixed list in code; this list limits what can be chosen and what
        /// a stored engine can be matched against on load.
        /// </summary>
        private void FillComboEngines()
        {
            try
            {
                cmbDefaultEngine.Items.Clear();
                cmbDefaultEngine.Items.Add("gpt-3.5-turbo");
                cmbDefaultEngine.Items.Add("gpt-3.5-turbo-16k");
                cmbDefaultEngine.Items.Add("gpt-4");
                cmbDefaultEngine.Items.Add("gpt-4-32k");
                cmbDefaultEngine.Items.Add("gpt-4-turbo");
                cmbDefaultEngine.Items.Add("gpt-4o");
                cmbDefaultEngine.Items.Add("gpt-4o-mini");
                cmbDefaultEngine.Items.Add("o1-mini");
                cmbDefaultEngine.Items.Add("o1-preview");
                cmbDefaultEngine.Items.Add("o3-mini");
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// "Deutsch" is always the first entry and needs no file; after it, a .lng file from the
        /// add-in folder is listed only if a .xml file with the same name lies next to it, so
        /// half-finished pairs are hidden.
        /// </summary>
        private void FillComboLanguages()
        {
            try
            {
                cmbLanguage.Items.Clear();
                // Add default Language
                cmbLanguage.Items.Add("Deutsch");

                DirectoryInfo dirInfo = new DirectoryInfo(_clsSettings.AddInPath);
                var fileInfos = dirInfo.GetFiles("*.lng");
                for (int i = 0, loopTo = fileInfos.Length - 1; i <= loopTo; i++)
                {
                    string ActFileName = ZallaFen.Routines.FileName(fileInfos[i].FullName, false);
                    if (File.Exists(fileInfos[i].FullName.Replace(".lng", ".xml")))
                    {
                        cmbLanguage.Items.Add(ActFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Resets every shortcut box to the control color and then highlights whichever one has
        /// focus, so at most one stays highlighted after any focus change.
        /// </summary>
        private void DrawShortcutBackground()
        {
            System.Drawing.Color BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
            System.Drawing.Color HighlightColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.LightBlue);
            txtCompleteCode.BackColor = BackColor;
            txtCopyCode.BackColor = BackColor;
            txtExplainCode.BackColor = BackColor;
            txtOpenAIHotKey.BackColor = BackColor;
            txtOpenCodeWindow.BackColor = BackColor;
            txtPasteCode.BackColor = BackColor;
            txtOptimizeCode.BackColor = BackColor;
            txtAddComments.BackColor = BackColor;
            txtCustomPrompt.BackColor = BackColor;

            if (txtCompleteCode.Focused)
                txtCompleteCode.BackColor = HighlightColor;
            if (txtCopyCode.Focused)
                txtCopyCode.BackColor = HighlightColor;
            if (txtExplainCode.Focused)
                txtExplainCode.BackColor = HighlightColor;
            if (txtOpenAIHotKey.Focused)
                txtOpenAIHotKey.BackColor = HighlightColor;
            if (txtOpenCodeWindow.Focused)
                txtOpenCodeWindow.BackColor = HighlightColor;
            if (txtPasteCode.Focused)
                txtPasteCode.BackColor = HighlightColor;
            if (txtOptimizeCode.Focused)
                txtOptimizeCode.BackColor = HighlightColor;
            if (txtAddComments.Focused)
                txtAddComments.BackColor = HighlightColor;
            if (txtCustomPrompt.Focused)
                txtCustomPrompt.BackColor = HighlightColor;
        }

        /// <summary>
        /// Captions are only translated when a language file is set; otherwise the German texts
        /// from the designer stay. The tooltips are set in both cases, using German defaults unless
        /// translated.
        /// </summary>
        private void TranslateForm()
        {
            try
            {
                string ButtonCheckLicenseText = "Lizenz installieren";
                string ButtonSetDefaultText = "als Standard setzen";
                if (!string.IsNullOrEmpty(_clsSettings.LanguageFile))
                {
                    // Keys for this form are prefixed with the form's Name, for example
                    // "frmSettings_Text" for the window title; the current text is passed as the
                    // fallback.
                    string Section = this.Name;
                    this.Text = _clsSettings.Translate(Section + "_Text", this.Text);
                    _clsSettings.Translate(groupBoxLicense, Section);
                    _clsSettings.Translate(lblApiKey, Section);
                    _clsSettings.Translate(lblLanguage, Section);
                    _clsSettings.Translate(lblOrganisation, Section);
                    _clsSettings.Translate(groupBoxLanguage, Section);
                    _clsSettings.Translate(groupBoxOtherSettings, Section);
                    _clsSettings.Translate(groupBoxKeyboardShortcut, Section);
                    _clsSettings.Translate(lblLogging, Section);
                    _clsSettings.Translate(lblShowRibbon, Section);
                    _clsSettings.Translate(lblDefaultEngine, Section);
                    _clsSettings.Translate(lblUseModuleContext, Section);
                    _clsSettings.Translate(lblCodingAlternatives, Section);

                    ButtonCheckLicenseText = _clsSettings.Translate(Section + "_buttonCheckLicense_Tooltip", ButtonCheckLicenseText);
                    ButtonSetDefaultText = _clsSettings.Translate(Section + "_buttonSetDefault_Tooltip", ButtonSetDefaultText);

                    // The shortcut labels reuse keys of the IDE toolbar buttons and of another
                    // form's tooltips, so each label reads like the command it binds.
                    lblExplainCode.Text = _clsSettings.Translate("VBE_BarButton_Explain_Code", lblExplainCode.Text);
                    lblCompleteCode.Text = _clsSettings.Translate("VBE_BarButton_Complete_Code", lblCompleteCode.Text);
                    lblOptimizeCode.Text = _clsSettings.Translate("VBE_BarButton_Optimize_Code", lblOptimizeCode.Text);
                    lblOpenChat.Text = _clsSettings.Translate("VBE_BarButton_BelmeTo_Chat", lblOpenChat.Text);
                    lblOpenCodeWindow.Text = _clsSettings.Translate("VBE_BarButton_Open_CodeWindow", lblOpenCodeWindow.Text);
                    lblAddComments.Text = _clsSettings.Translate("VBE_BarButton_AddComments", lblAddComments.Text);
                    lblCustomPrompt.Text = _clsSettings.Translate("VBE_BarButton_Custom_Prompt", lblCustomPrompt.Text);
                    lblCopyCode.Text = _clsSettings.Translate("frmCodeCompletion_buttonCopyCode_Tooltip", lblCopyCode.Text);
                    lblPasteCode.Text = _clsSettings.Translate("frmCodeCompletion_buttonReplaceCode_Tooltip", lblPasteCode.Text);
                }

                toolTipControl.SetToolTip(buttonCheckLicense, ButtonCheckLicenseText);
                toolTipControl.SetToolTip(btnSetDefault, ButtonSetDefaultText);
                toolTipControl.SetToolTip(btnProgrammInfo, "Program Info");
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        private void HotKeyControl_FocusChanged(object sender, EventArgs e)
        {
            DrawShortcutBackground();
        }
        private void btnProgrammInfo_Click(object sender, EventArgs e)
        {
            try
            {
                AddInHelpers.ShowForm("frmProgramInfo", _clsSettings, null);
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Replaces the installed license with the chosen .liz file and reloads it; if the dialog
        /// returns an empty name, the current license is left untouched.
        /// </summary>
        private void buttonCheckLicense_Click(object sender, EventArgs e)
        {
            try
            {
                string LicenseFile = ZallaFen.Routines.FileOpenDialog("Licensefile (*.liz)|*.liz");
                if (!string.IsNullOrEmpty(LicenseFile))
                {
                    // The old license file is deleted first because File.Copy without the
                    // overwrite flag throws when the target already exists.
                    if (File.Exists(_clsSettings.AddInLicensePath))
                    {
                        File.Delete(_clsSettings.AddInLicensePath);
                    }

                    File.Copy(LicenseFile, _clsSettings.AddInLicensePath);
                    _clsSettings.LoadLicense(true);
                    // Refreshes the license fields so the result of LoadLicense is visible at
                    // once.
                    SetLicenseValues();
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }
        /// <summary>
        /// Receives key presses before the focused control because KeyPreview is set on the form;
        /// the shortcut boxes are read-only, so this handler is the only way their text changes
        /// apart from the clear buttons.
        /// </summary>
        private void frmSettings_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // Each check is independent, but since only one box can have focus, at most one
                // box is overwritten with the parsed key combination per key press.
                ZallaFen.HotKey HK = null;
                if (txtOpenAIHotKey.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtOpenAIHotKey.Text = HK.ToString();
                }

                if (txtExplainCode.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtExplainCode.Text = HK.ToString();
                }

                if (txtCompleteCode.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtCompleteCode.Text = HK.ToString();
                }

                if (txtCopyCode.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtCopyCode.Text = HK.ToString();
                }

                if (txtOpenCodeWindow.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtOpenCodeWindow.Text = HK.ToString();
                }

                if (txtPasteCode.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtPasteCode.Text = HK.ToString();
                }

                if (txtOptimizeCode.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtOptimizeCode.Text = HK.ToString();
                }

                if (txtAddComments.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtAddComments.Text = HK.ToString();
                }

                if (txtCustomPrompt.Focused)
                {
                    HK = ZallaFen.HotKey.Parse(e);
                    txtCustomPrompt.Text = HK.ToString();
                }
            }
            catch (Exception ex)
            {
                _clsSettings.ShowError(ex);
            }
        }

        /// <summary>
        /// Each clear button empties its shortcut box; the empty text is stored as that shortcut
        /// when the dialog closes.
        /// </summary>
        private void btnClearChat_Click(object sender, EventArgs e)
        {
            txtOpenAIHotKey.Text = "";
        }

        private void btnClearExplain_Click(object sender, EventArgs e)
        {
            txtExplainCode.Text = "";
        }

        private void btnClearComplete_Click(object sender, EventArgs e)
        {
            txtCompleteCode.Text = "";
        }

        private void btnClearOpenCode_Click(object sender, EventArgs e)
        {
            txtOpenCodeWindow.Text = "";
        }

        private void btnClearCopyCode_Click(object sender, EventArgs e)
        {
            txtCopyCode.Text = "";
        }

        private void btnClearPasteCode_Click(object sender, EventArgs e)
        {
            txtPasteCode.Text = "";
        }

        /// <summary>
        /// Writes the current values and makes that ini file the default copy in the add-in folder.
        /// </summary>
        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            SetSettingsToDefault();
        }

        private void btnClearOptimize_Click(object sender, EventArgs e)
        {
            txtOptimizeCode.Text = "";
        }

        /// <summary>
        /// Creates a new language file pair from the current selection and opens it for editing.
        /// </summary>
        private void btnAddLanguage_Click(object sender, EventArgs e)
        {
            AddLanguageFile();
        }

        private void btnClearComments_Click(object sender, EventArgs e)
        {
            txtAddComments.Text = "";
        }

        private void btnClearCustomPrompt_Click(object sender, EventArgs e)
        {
            txtCustomPrompt.Text = "";
        }

        /// <summary>
        /// Opens the editor on the selected language; the built-in German entry is skipped.
        /// </summary>
        private void btnEditLanguage_Click(object sender, EventArgs e)
        {
            EditLanguageFile();
        }
    }
}
