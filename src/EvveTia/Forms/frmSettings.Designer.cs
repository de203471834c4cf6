using System;
using System.Windows.Forms;

namespace EvveTia.Forms
{
    public partial class frmSettings : DevExpress.XtraEditors.XtraForm
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && components is object)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        // Requires Microsoft Windows Forms Designer
        // It can be modified using the Microsoft Windows Forms Designer.  
        // Modification with the code editor may cause errors in the Designer.
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            groupBoxLicense = new GroupBox();
            btnSetDefault = new Button();
            lblCompanyName = new Label();
            buttonCheckLicense = new Button();
            btnProgrammInfo = new Button();
            textBoxLicense = new TextBox();
            groupBoxOpenAI = new GroupBox();
            cmbDefaultEngine = new ComboBox();
            lblDefaultEngine = new Label();
            lblOrganisation = new Label();
            lblApiKey = new Label();
            textBoxAPIOrganisation = new TextBox();
            textBoxAPIKey = new TextBox();
            groupBoxLanguage = new GroupBox();
            btnAddLanguage = new Button();
            lblLanguage = new Label();
            cmbLanguage = new ComboBox();
            groupBoxOtherSettings = new GroupBox();
            checkBoxCodeAlternatives = new CheckBox();
            lblCodingAlternatives = new Label();
            checkBoxModuleContext = new CheckBox();
            lblUseModuleContext = new Label();
            checkBoxShowRibbon = new CheckBox();
            lblShowRibbon = new Label();
            checkBoxLogging = new CheckBox();
            lblLogging = new Label();
            toolTipControl = new ToolTip(components);
            groupBoxKeyboardShortcut = new GroupBox();
            btnClearCustomPrompt = new Button();
            txtCustomPrompt = new TextBox();
            lblCustomPrompt = new Label();
            btnClearComments = new Button();
            txtAddComments = new TextBox();
            lblAddComments = new Label();
            btnClearOptimize = new Button();
            txtOptimizeCode = new TextBox();
            lblOptimizeCode = new Label();
            btnClearPasteCode = new Button();
            txtPasteCode = new TextBox();
            lblPasteCode = new Label();
            btnClearCopyCode = new Button();
            txtCopyCode = new TextBox();
            lblCopyCode = new Label();
            btnClearOpenCode = new Button();
            txtOpenCodeWindow = new TextBox();
            lblOpenCodeWindow = new Label();
            btnClearComplete = new Button();
            txtCompleteCode = new TextBox();
            lblCompleteCode = new Label();
            btnClearExplain = new Button();
            txtExplainCode = new TextBox();
            lblExplainCode = new Label();
            btnClearChat = new Button();
            txtOpenAIHotKey = new TextBox();
            lblOpenChat = new Label();
            panelMain = new Panel();
            btnEditLanguage = new Button();
            groupBoxLicense.SuspendLayout();
            groupBoxOpenAI.SuspendLayout();
            groupBoxLanguage.SuspendLayout();
            groupBoxOtherSettings.SuspendLayout();
            groupBoxKeyboardShortcut.SuspendLayout();
            panelMain.SuspendLayout();
            SuspendLayout();
            // 
            // groupBoxLicense
            // 
            groupBoxLicense.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxLicense.Controls.Add(btnSetDefault);
            groupBoxLicense.Controls.Add(lblCompanyName);
            groupBoxLicense.Controls.Add(buttonCheckLicense);
            groupBoxLicense.Controls.Add(btnProgrammInfo);
            groupBoxLicense.Controls.Add(textBoxLicense);
            groupBoxLicense.Location = new System.Drawing.Point(5, 11);
            groupBoxLicense.Margin = new Padding(5);
            groupBoxLicense.Name = "groupBoxLicense";
            groupBoxLicense.Padding = new Padding(5);
            groupBoxLicense.Size = new System.Drawing.Size(731, 128);
            groupBoxLicense.TabIndex = 2;
            groupBoxLicense.TabStop = false;
            groupBoxLicense.Text = "Lizenz";
            // 
            // btnSetDefault
            // 
            btnSetDefault.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSetDefault.Location = new System.Drawing.Point(648, 76);
            btnSetDefault.Margin = new Padding(5);
            btnSetDefault.Name = "btnSetDefault";
            btnSetDefault.Size = new System.Drawing.Size(40, 40);
            btnSetDefault.TabIndex = 4;
            btnSetDefault.UseVisualStyleBackColor = true;
            btnSetDefault.Click += new EventHandler(btnSetDefault_Click);
            // 
            // lblCompanyName
            // 
            lblCompanyName.AutoSize = true;
            lblCompanyName.Location = new System.Drawing.Point(28, 92);
            lblCompanyName.Margin = new Padding(5, 0, 5, 0);
            lblCompanyName.Name = "lblCompanyName";
            lblCompanyName.Size = new System.Drawing.Size(0, 16);
            lblCompanyName.TabIndex = 2;
            // 
            // buttonCheckLicense
            // 
            buttonCheckLicense.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCheckLicense.Location = new System.Drawing.Point(566, 33);
            buttonCheckLicense.Margin = new Padding(5);
            buttonCheckLicense.Name = "buttonCheckLicense";
            buttonCheckLicense.Size = new System.Drawing.Size(50, 30);
            buttonCheckLicense.TabIndex = 0;
            buttonCheckLicense.Text = "...";
            buttonCheckLicense.UseVisualStyleBackColor = true;
            buttonCheckLicense.Click += new EventHandler(buttonCheckLicense_Click);
            // 
            // btnProgrammInfo
            // 
            btnProgrammInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnProgrammInfo.Location = new System.Drawing.Point(648, 26);
            btnProgrammInfo.Margin = new Padding(5);
            btnProgrammInfo.Name = "btnProgrammInfo";
            btnProgrammInfo.Size = new System.Drawing.Size(40, 40);
            btnProgrammInfo.TabIndex = 3;
            btnProgrammInfo.UseVisualStyleBackColor = true;
            btnProgrammInfo.Click += new EventHandler(btnProgrammInfo_Click);
            // 
            // textBoxLicense
            // 
            textBoxLicense.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxLicense.Location = new System.Drawing.Point(33, 38);
            textBoxLicense.Margin = new Padding(5);
            textBoxLicense.Name = "textBoxLicense";
            textBoxLicense.ReadOnly = true;
            textBoxLicense.Size = new System.Drawing.Size(523, 22);
            textBoxLicense.TabIndex = 1;
            // 
            // groupBoxOpenAI
            // 
            groupBoxOpenAI.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxOpenAI.Controls.Add(cmbDefaultEngine);
            groupBoxOpenAI.Controls.Add(lblDefaultEngine);
            groupBoxOpenAI.Controls.Add(lblOrganisation);
            groupBoxOpenAI.Controls.Add(lblApiKey);
            groupBoxOpenAI.Controls.Add(textBoxAPIOrganisation);
            groupBoxOpenAI.Controls.Add(textBoxAPIKey);
            groupBoxOpenAI.Location = new System.Drawing.Point(5, 149);
            groupBoxOpenAI.Margin = new Padding(5);
            groupBoxOpenAI.Name = "groupBoxOpenAI";
            groupBoxOpenAI.Padding = new Padding(5);
            groupBoxOpenAI.Size = new System.Drawing.Size(731, 126);
            groupBoxOpenAI.TabIndex = 1;
            groupBoxOpenAI.TabStop = false;
            groupBoxOpenAI.Text = "OpenAI Client";
            // 
            // cmbDefaultEngine
            // 
            cmbDefaultEngine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmbDefaultEngine.FormattingEnabled = true;
            cmbDefaultEngine.Location = new System.Drawing.Point(348, 92);
            cmbDefaultEngine.Margin = new Padding(5);
            cmbDefaultEngine.Name = "cmbDefaultEngine";
            cmbDefaultEngine.Size = new System.Drawing.Size(365, 24);
            cmbDefaultEngine.TabIndex = 2;
            // 
            // lblDefaultEngine
            // 
            lblDefaultEngine.AutoSize = true;
            lblDefaultEngine.Location = new System.Drawing.Point(30, 95);
            lblDefaultEngine.Margin = new Padding(5, 0, 5, 0);
            lblDefaultEngine.Name = "lblDefaultEngine";
            lblDefaultEngine.Size = new System.Drawing.Size(144, 16);
            lblDefaultEngine.TabIndex = 4;
            lblDefaultEngine.Text = "Standard Code Engine";
            // 
            // lblOrganisation
            // 
            lblOrganisation.AutoSize = true;
            lblOrganisation.Location = new System.Drawing.Point(28, 63);
            lblOrganisation.Margin = new Padding(5, 0, 5, 0);
            lblOrganisation.Name = "lblOrganisation";
            lblOrganisation.Size = new System.Drawing.Size(84, 16);
            lblOrganisation.TabIndex = 0;
            lblOrganisation.Text = "Organisation";
            // 
            // lblApiKey
            // 
            lblApiKey.AutoSize = true;
            lblApiKey.Location = new System.Drawing.Point(28, 33);
            lblApiKey.Margin = new Padding(5, 0, 5, 0);
            lblApiKey.Name = "lblApiKey";
            lblApiKey.Size = new System.Drawing.Size(55, 16);
            lblApiKey.TabIndex = 1;
            lblApiKey.Text = "API Key";
            // 
            // textBoxAPIOrganisation
            // 
            textBoxAPIOrganisation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxAPIOrganisation.Location = new System.Drawing.Point(348, 61);
            textBoxAPIOrganisation.Margin = new Padding(5);
            textBoxAPIOrganisation.Name = "textBoxAPIOrganisation";
            textBoxAPIOrganisation.Size = new System.Drawing.Size(365, 22);
            textBoxAPIOrganisation.TabIndex = 2;
            // 
            // textBoxAPIKey
            // 
            textBoxAPIKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxAPIKey.Location = new System.Drawing.Point(348, 28);
            textBoxAPIKey.Margin = new Padding(5);
            textBoxAPIKey.Name = "textBoxAPIKey";
            textBoxAPIKey.Size = new System.Drawing.Size(365, 22);
            textBoxAPIKey.TabIndex = 3;
            // 
            // groupBoxLanguage
            // 
            groupBoxLanguage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxLanguage.Controls.Add(btnEditLanguage);
            groupBoxLanguage.Controls.Add(btnAddLanguage);
            groupBoxLanguage.Controls.Add(lblLanguage);
            groupBoxLanguage.Controls.Add(cmbLanguage);
            groupBoxLanguage.Location = new System.Drawing.Point(5, 285);
            groupBoxLanguage.Margin = new Padding(5);
            groupBoxLanguage.Name = "groupBoxLanguage";
            groupBoxLanguage.Padding = new Padding(5);
            groupBoxLanguage.Size = new System.Drawing.Size(731, 71);
            groupBoxLanguage.TabIndex = 0;
            groupBoxLanguage.TabStop = false;
            groupBoxLanguage.Text = "Sprache";
            // 
            // btnAddLanguage
            // 
            btnAddLanguage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnAddLanguage.Location = new System.Drawing.Point(318, 34);
            btnAddLanguage.Margin = new Padding(5);
            btnAddLanguage.Name = "btnAddLanguage";
            btnAddLanguage.Size = new System.Drawing.Size(20, 20);
            btnAddLanguage.TabIndex = 25;
            btnAddLanguage.UseVisualStyleBackColor = true;
            btnAddLanguage.Click += new EventHandler(btnAddLanguage_Click);
            // 
            // lblLanguage
            // 
            lblLanguage.AutoSize = true;
            lblLanguage.Location = new System.Drawing.Point(28, 34);
            lblLanguage.Margin = new Padding(5, 0, 5, 0);
            lblLanguage.Name = "lblLanguage";
            lblLanguage.Size = new System.Drawing.Size(59, 16);
            lblLanguage.TabIndex = 1;
            lblLanguage.Text = "Sprache";
            // 
            // cmbLanguage
            // 
            cmbLanguage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmbLanguage.FormattingEnabled = true;
            cmbLanguage.Location = new System.Drawing.Point(348, 32);
            cmbLanguage.Margin = new Padding(5);
            cmbLanguage.Name = "cmbLanguage";
            cmbLanguage.Size = new System.Drawing.Size(365, 24);
            cmbLanguage.TabIndex = 0;
            // 
            // groupBoxOtherSettings
            // 
            groupBoxOtherSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxOtherSettings.Controls.Add(checkBoxCodeAlternatives);
            groupBoxOtherSettings.Controls.Add(lblCodingAlternatives);
            groupBoxOtherSettings.Controls.Add(checkBoxModuleContext);
            groupBoxOtherSettings.Controls.Add(lblUseModuleContext);
            groupBoxOtherSettings.Controls.Add(checkBoxShowRibbon);
            groupBoxOtherSettings.Controls.Add(lblShowRibbon);
            groupBoxOtherSettings.Controls.Add(checkBoxLogging);
            groupBoxOtherSettings.Controls.Add(lblLogging);
            groupBoxOtherSettings.Location = new System.Drawing.Point(5, 366);
            groupBoxOtherSettings.Margin = new Padding(5);
            groupBoxOtherSettings.Name = "groupBoxOtherSettings";
            groupBoxOtherSettings.Padding = new Padding(5);
            groupBoxOtherSettings.Size = new System.Drawing.Size(731, 88);
            groupBoxOtherSettings.TabIndex = 2;
            groupBoxOtherSettings.TabStop = false;
            groupBoxOtherSettings.Text = "Andere Einstellungen";
            // 
            // checkBoxCodeAlternatives
            // 
            checkBoxCodeAlternatives.AutoSize = true;
            checkBoxCodeAlternatives.Location = new System.Drawing.Point(698, 61);
            checkBoxCodeAlternatives.Margin = new Padding(5);
            checkBoxCodeAlternatives.Name = "checkBoxCodeAlternatives";
            checkBoxCodeAlternatives.Size = new System.Drawing.Size(15, 14);
            checkBoxCodeAlternatives.TabIndex = 9;
            checkBoxCodeAlternatives.UseVisualStyleBackColor = true;
            // 
            // lblCodingAlternatives
            // 
            lblCodingAlternatives.AutoSize = true;
            lblCodingAlternatives.Location = new System.Drawing.Point(384, 59);
            lblCodingAlternatives.Margin = new Padding(5, 0, 5, 0);
            lblCodingAlternatives.Name = "lblCodingAlternatives";
            lblCodingAlternatives.Size = new System.Drawing.Size(114, 16);
            lblCodingAlternatives.TabIndex = 8;
            lblCodingAlternatives.Text = "Code Alternativen";
            // 
            // checkBoxModuleContext
            // 
            checkBoxModuleContext.AutoSize = true;
            checkBoxModuleContext.Location = new System.Drawing.Point(698, 35);
            checkBoxModuleContext.Margin = new Padding(5);
            checkBoxModuleContext.Name = "checkBoxModuleContext";
            checkBoxModuleContext.Size = new System.Drawing.Size(15, 14);
            checkBoxModuleContext.TabIndex = 7;
            checkBoxModuleContext.UseVisualStyleBackColor = true;
            // 
            // lblUseModuleContext
            // 
            lblUseModuleContext.AutoSize = true;
            lblUseModuleContext.Location = new System.Drawing.Point(384, 33);
            lblUseModuleContext.Margin = new Padding(5, 0, 5, 0);
            lblUseModuleContext.Name = "lblUseModuleContext";
            lblUseModuleContext.Size = new System.Drawing.Size(87, 16);
            lblUseModuleContext.TabIndex = 6;
            lblUseModuleContext.Text = "Code Kontext";
            // 
            // checkBoxShowRibbon
            // 
            checkBoxShowRibbon.AutoSize = true;
            checkBoxShowRibbon.Location = new System.Drawing.Point(348, 61);
            checkBoxShowRibbon.Margin = new Padding(5);
            checkBoxShowRibbon.Name = "checkBoxShowRibbon";
            checkBoxShowRibbon.Size = new System.Drawing.Size(15, 14);
            checkBoxShowRibbon.TabIndex = 5;
            checkBoxShowRibbon.UseVisualStyleBackColor = true;
            // 
            // lblShowRibbon
            // 
            lblShowRibbon.AutoSize = true;
            lblShowRibbon.Location = new System.Drawing.Point(28, 59);
            lblShowRibbon.Margin = new Padding(5, 0, 5, 0);
            lblShowRibbon.Name = "lblShowRibbon";
            lblShowRibbon.Size = new System.Drawing.Size(110, 16);
            lblShowRibbon.TabIndex = 4;
            lblShowRibbon.Text = "Ribbon anzeigen";
            // 
            // checkBoxLogging
            // 
            checkBoxLogging.AutoSize = true;
            checkBoxLogging.Location = new System.Drawing.Point(348, 33);
            checkBoxLogging.Margin = new Padding(5);
            checkBoxLogging.Name = "checkBoxLogging";
            checkBoxLogging.Size = new System.Drawing.Size(15, 14);
            checkBoxLogging.TabIndex = 2;
            checkBoxLogging.UseVisualStyleBackColor = true;
            // 
            // lblLogging
            // 
            lblLogging.AutoSize = true;
            lblLogging.Location = new System.Drawing.Point(28, 33);
            lblLogging.Margin = new Padding(5, 0, 5, 0);
            lblLogging.Name = "lblLogging";
            lblLogging.Size = new System.Drawing.Size(57, 16);
            lblLogging.TabIndex = 1;
            lblLogging.Text = "Logging";
            // 
            // toolTipControl
            // 
            toolTipControl.ForeColor = System.Drawing.SystemColors.HotTrack;
            toolTipControl.ToolTipIcon = ToolTipIcon.Info;
            toolTipControl.ToolTipTitle = "Settings";
            // 
            // groupBoxKeyboardShortcut
            // 
            groupBoxKeyboardShortcut.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxKeyboardShortcut.Controls.Add(btnClearCustomPrompt);
            groupBoxKeyboardShortcut.Controls.Add(txtCustomPrompt);
            groupBoxKeyboardShortcut.Controls.Add(lblCustomPrompt);
            groupBoxKeyboardShortcut.Controls.Add(btnClearComments);
            groupBoxKeyboardShortcut.Controls.Add(txtAddComments);
            groupBoxKeyboardShortcut.Controls.Add(lblAddComments);
            groupBoxKeyboardShortcut.Controls.Add(btnClearOptimize);
            groupBoxKeyboardShortcut.Controls.Add(txtOptimizeCode);
            groupBoxKeyboardShortcut.Controls.Add(lblOptimizeCode);
            groupBoxKeyboardShortcut.Controls.Add(btnClearPasteCode);
            groupBoxKeyboardShortcut.Controls.Add(txtPasteCode);
            groupBoxKeyboardShortcut.Controls.Add(lblPasteCode);
            groupBoxKeyboardShortcut.Controls.Add(btnClearCopyCode);
            groupBoxKeyboardShortcut.Controls.Add(txtCopyCode);
            groupBoxKeyboardShortcut.Controls.Add(lblCopyCode);
            groupBoxKeyboardShortcut.Controls.Add(btnClearOpenCode);
            groupBoxKeyboardShortcut.Controls.Add(txtOpenCodeWindow);
            groupBoxKeyboardShortcut.Controls.Add(lblOpenCodeWindow);
            groupBoxKeyboardShortcut.Controls.Add(btnClearComplete);
            groupBoxKeyboardShortcut.Controls.Add(txtCompleteCode);
            groupBoxKeyboardShortcut.Controls.Add(lblCompleteCode);
            groupBoxKeyboardShortcut.Controls.Add(btnClearExplain);
            groupBoxKeyboardShortcut.Controls.Add(txtExplainCode);
            groupBoxKeyboardShortcut.Controls.Add(lblExplainCode);
            groupBoxKeyboardShortcut.Controls.Add(btnClearChat);
            groupBoxKeyboardShortcut.Controls.Add(txtOpenAIHotKey);
            groupBoxKeyboardShortcut.Controls.Add(lblOpenChat);
            groupBoxKeyboardShortcut.Location = new System.Drawing.Point(5, 464);
            groupBoxKeyboardShortcut.Margin = new Padding(5);
            groupBoxKeyboardShortcut.Name = "groupBoxKeyboardShortcut";
            groupBoxKeyboardShortcut.Padding = new Padding(5);
            groupBoxKeyboardShortcut.Size = new System.Drawing.Size(731, 182);
            groupBoxKeyboardShortcut.TabIndex = 6;
            groupBoxKeyboardShortcut.TabStop = false;
            groupBoxKeyboardShortcut.Text = "IDE Tastaturkürzel";
            // 
            // btnClearCustomPrompt
            // 
            btnClearCustomPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearCustomPrompt.Location = new System.Drawing.Point(675, 146);
            btnClearCustomPrompt.Margin = new Padding(5);
            btnClearCustomPrompt.Name = "btnClearCustomPrompt";
            btnClearCustomPrompt.Size = new System.Drawing.Size(20, 20);
            btnClearCustomPrompt.TabIndex = 31;
            btnClearCustomPrompt.UseVisualStyleBackColor = true;
            btnClearCustomPrompt.Click += new EventHandler(btnClearCustomPrompt_Click);
            // 
            // txtCustomPrompt
            // 
            txtCustomPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtCustomPrompt.Location = new System.Drawing.Point(522, 146);
            txtCustomPrompt.Margin = new Padding(5);
            txtCustomPrompt.Name = "txtCustomPrompt";
            txtCustomPrompt.ReadOnly = true;
            txtCustomPrompt.Size = new System.Drawing.Size(147, 21);
            txtCustomPrompt.TabIndex = 32;
            // 
            // lblCustomPrompt
            // 
            lblCustomPrompt.AutoSize = true;
            lblCustomPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblCustomPrompt.Location = new System.Drawing.Point(519, 125);
            lblCustomPrompt.Margin = new Padding(5, 0, 5, 0);
            lblCustomPrompt.Name = "lblCustomPrompt";
            lblCustomPrompt.Size = new System.Drawing.Size(93, 15);
            lblCustomPrompt.TabIndex = 33;
            lblCustomPrompt.Text = "Eigener Prompt";
            // 
            // btnClearComments
            // 
            btnClearComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearComments.Location = new System.Drawing.Point(430, 146);
            btnClearComments.Margin = new Padding(5);
            btnClearComments.Name = "btnClearComments";
            btnClearComments.Size = new System.Drawing.Size(20, 20);
            btnClearComments.TabIndex = 28;
            btnClearComments.UseVisualStyleBackColor = true;
            btnClearComments.Click += new EventHandler(btnClearComments_Click);
            // 
            // txtAddComments
            // 
            txtAddComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtAddComments.Location = new System.Drawing.Point(277, 146);
            txtAddComments.Margin = new Padding(5);
            txtAddComments.Name = "txtAddComments";
            txtAddComments.ReadOnly = true;
            txtAddComments.Size = new System.Drawing.Size(147, 21);
            txtAddComments.TabIndex = 29;
            // 
            // lblAddComments
            // 
            lblAddComments.AutoSize = true;
            lblAddComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblAddComments.Location = new System.Drawing.Point(274, 125);
            lblAddComments.Margin = new Padding(5, 0, 5, 0);
            lblAddComments.Name = "lblAddComments";
            lblAddComments.Size = new System.Drawing.Size(137, 15);
            lblAddComments.TabIndex = 30;
            lblAddComments.Text = "Ergänze Kommentare...";
            // 
            // btnClearOptimize
            // 
            btnClearOptimize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearOptimize.Location = new System.Drawing.Point(182, 146);
            btnClearOptimize.Margin = new Padding(5);
            btnClearOptimize.Name = "btnClearOptimize";
            btnClearOptimize.Size = new System.Drawing.Size(20, 20);
            btnClearOptimize.TabIndex = 22;
            btnClearOptimize.UseVisualStyleBackColor = true;
            btnClearOptimize.Click += new EventHandler(btnClearOptimize_Click);
            // 
            // txtOptimizeCode
            // 
            txtOptimizeCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtOptimizeCode.Location = new System.Drawing.Point(29, 146);
            txtOptimizeCode.Margin = new Padding(5);
            txtOptimizeCode.Name = "txtOptimizeCode";
            txtOptimizeCode.ReadOnly = true;
            txtOptimizeCode.Size = new System.Drawing.Size(147, 21);
            txtOptimizeCode.TabIndex = 23;
            // 
            // lblOptimizeCode
            // 
            lblOptimizeCode.AutoSize = true;
            lblOptimizeCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblOptimizeCode.Location = new System.Drawing.Point(28, 125);
            lblOptimizeCode.Margin = new Padding(5, 0, 5, 0);
            lblOptimizeCode.Name = "lblOptimizeCode";
            lblOptimizeCode.Size = new System.Drawing.Size(129, 15);
            lblOptimizeCode.TabIndex = 24;
            lblOptimizeCode.Text = "Optimiere den Code ...";
            // 
            // btnClearPasteCode
            // 
            btnClearPasteCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearPasteCode.Location = new System.Drawing.Point(675, 99);
            btnClearPasteCode.Margin = new Padding(5);
            btnClearPasteCode.Name = "btnClearPasteCode";
            btnClearPasteCode.Size = new System.Drawing.Size(20, 20);
            btnClearPasteCode.TabIndex = 19;
            btnClearPasteCode.UseVisualStyleBackColor = true;
            btnClearPasteCode.Click += new EventHandler(btnClearPasteCode_Click);
            // 
            // txtPasteCode
            // 
            txtPasteCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtPasteCode.Location = new System.Drawing.Point(522, 99);
            txtPasteCode.Margin = new Padding(5);
            txtPasteCode.Name = "txtPasteCode";
            txtPasteCode.ReadOnly = true;
            txtPasteCode.Size = new System.Drawing.Size(147, 21);
            txtPasteCode.TabIndex = 20;
            // 
            // lblPasteCode
            // 
            lblPasteCode.AutoSize = true;
            lblPasteCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblPasteCode.Location = new System.Drawing.Point(519, 78);
            lblPasteCode.Margin = new Padding(5, 0, 5, 0);
            lblPasteCode.Name = "lblPasteCode";
            lblPasteCode.Size = new System.Drawing.Size(95, 15);
            lblPasteCode.TabIndex = 21;
            lblPasteCode.Text = "Code ersetzen...";
            // 
            // btnClearCopyCode
            // 
            btnClearCopyCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearCopyCode.Location = new System.Drawing.Point(430, 99);
            btnClearCopyCode.Margin = new Padding(5);
            btnClearCopyCode.Name = "btnClearCopyCode";
            btnClearCopyCode.Size = new System.Drawing.Size(20, 20);
            btnClearCopyCode.TabIndex = 16;
            btnClearCopyCode.UseVisualStyleBackColor = true;
            btnClearCopyCode.Click += new EventHandler(btnClearCopyCode_Click);
            // 
            // txtCopyCode
            // 
            txtCopyCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtCopyCode.Location = new System.Drawing.Point(277, 99);
            txtCopyCode.Margin = new Padding(5);
            txtCopyCode.Name = "txtCopyCode";
            txtCopyCode.ReadOnly = true;
            txtCopyCode.Size = new System.Drawing.Size(147, 21);
            txtCopyCode.TabIndex = 17;
            // 
            // lblCopyCode
            // 
            lblCopyCode.AutoSize = true;
            lblCopyCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblCopyCode.Location = new System.Drawing.Point(274, 78);
            lblCopyCode.Margin = new Padding(5, 0, 5, 0);
            lblCopyCode.Name = "lblCopyCode";
            lblCopyCode.Size = new System.Drawing.Size(115, 15);
            lblCopyCode.TabIndex = 18;
            lblCopyCode.Text = "Kopiere den Code...";
            // 
            // btnClearOpenCode
            // 
            btnClearOpenCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearOpenCode.Location = new System.Drawing.Point(182, 99);
            btnClearOpenCode.Margin = new Padding(5);
            btnClearOpenCode.Name = "btnClearOpenCode";
            btnClearOpenCode.Size = new System.Drawing.Size(20, 20);
            btnClearOpenCode.TabIndex = 13;
            btnClearOpenCode.UseVisualStyleBackColor = true;
            btnClearOpenCode.Click += new EventHandler(btnClearOpenCode_Click);
            // 
            // txtOpenCodeWindow
            // 
            txtOpenCodeWindow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtOpenCodeWindow.Location = new System.Drawing.Point(29, 99);
            txtOpenCodeWindow.Margin = new Padding(5);
            txtOpenCodeWindow.Name = "txtOpenCodeWindow";
            txtOpenCodeWindow.ReadOnly = true;
            txtOpenCodeWindow.Size = new System.Drawing.Size(147, 21);
            txtOpenCodeWindow.TabIndex = 14;
            // 
            // lblOpenCodeWindow
            // 
            lblOpenCodeWindow.AutoSize = true;
            lblOpenCodeWindow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblOpenCodeWindow.Location = new System.Drawing.Point(28, 78);
            lblOpenCodeWindow.Margin = new Padding(5, 0, 5, 0);
            lblOpenCodeWindow.Name = "lblOpenCodeWindow";
            lblOpenCodeWindow.Size = new System.Drawing.Size(105, 15);
            lblOpenCodeWindow.TabIndex = 15;
            lblOpenCodeWindow.Text = "Öffne Codefenster";
            // 
            // btnClearComplete
            // 
            btnClearComplete.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearComplete.Location = new System.Drawing.Point(430, 52);
            btnClearComplete.Margin = new Padding(5);
            btnClearComplete.Name = "btnClearComplete";
            btnClearComplete.Size = new System.Drawing.Size(20, 20);
            btnClearComplete.TabIndex = 10;
            btnClearComplete.UseVisualStyleBackColor = true;
            btnClearComplete.Click += new EventHandler(btnClearComplete_Click);
            // 
            // txtCompleteCode
            // 
            txtCompleteCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtCompleteCode.Location = new System.Drawing.Point(277, 52);
            txtCompleteCode.Margin = new Padding(5);
            txtCompleteCode.Name = "txtCompleteCode";
            txtCompleteCode.ReadOnly = true;
            txtCompleteCode.Size = new System.Drawing.Size(147, 21);
            txtCompleteCode.TabIndex = 11;
            // 
            // lblCompleteCode
            // 
            lblCompleteCode.AutoSize = true;
            lblCompleteCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblCompleteCode.Location = new System.Drawing.Point(274, 31);
            lblCompleteCode.Margin = new Padding(5, 0, 5, 0);
            lblCompleteCode.Name = "lblCompleteCode";
            lblCompleteCode.Size = new System.Drawing.Size(118, 15);
            lblCompleteCode.TabIndex = 12;
            lblCompleteCode.Text = "Ergänze den Code...";
            // 
            // btnClearExplain
            // 
            btnClearExplain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearExplain.Location = new System.Drawing.Point(675, 52);
            btnClearExplain.Margin = new Padding(5);
            btnClearExplain.Name = "btnClearExplain";
            btnClearExplain.Size = new System.Drawing.Size(20, 20);
            btnClearExplain.TabIndex = 7;
            btnClearExplain.UseVisualStyleBackColor = true;
            btnClearExplain.Click += new EventHandler(btnClearExplain_Click);
            // 
            // txtExplainCode
            // 
            txtExplainCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtExplainCode.Location = new System.Drawing.Point(522, 52);
            txtExplainCode.Margin = new Padding(5);
            txtExplainCode.Name = "txtExplainCode";
            txtExplainCode.ReadOnly = true;
            txtExplainCode.Size = new System.Drawing.Size(147, 21);
            txtExplainCode.TabIndex = 8;
            // 
            // lblExplainCode
            // 
            lblExplainCode.AutoSize = true;
            lblExplainCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblExplainCode.Location = new System.Drawing.Point(519, 31);
            lblExplainCode.Margin = new Padding(5, 0, 5, 0);
            lblExplainCode.Name = "lblExplainCode";
            lblExplainCode.Size = new System.Drawing.Size(111, 15);
            lblExplainCode.TabIndex = 9;
            lblExplainCode.Text = "Erkläre den Code...";
            // 
            // btnClearChat
            // 
            btnClearChat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnClearChat.Location = new System.Drawing.Point(182, 52);
            btnClearChat.Margin = new Padding(5);
            btnClearChat.Name = "btnClearChat";
            btnClearChat.Size = new System.Drawing.Size(20, 20);
            btnClearChat.TabIndex = 4;
            btnClearChat.UseVisualStyleBackColor = true;
            btnClearChat.Click += new EventHandler(btnClearChat_Click);
            // 
            // txtOpenAIHotKey
            // 
            txtOpenAIHotKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtOpenAIHotKey.Location = new System.Drawing.Point(29, 52);
            txtOpenAIHotKey.Margin = new Padding(5);
            txtOpenAIHotKey.Name = "txtOpenAIHotKey";
            txtOpenAIHotKey.ReadOnly = true;
            txtOpenAIHotKey.Size = new System.Drawing.Size(147, 21);
            txtOpenAIHotKey.TabIndex = 4;
            // 
            // lblOpenChat
            // 
            lblOpenChat.AutoSize = true;
            lblOpenChat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            lblOpenChat.Location = new System.Drawing.Point(26, 31);
            lblOpenChat.Margin = new Padding(5, 0, 5, 0);
            lblOpenChat.Name = "lblOpenChat";
            lblOpenChat.Size = new System.Drawing.Size(75, 15);
            lblOpenChat.TabIndex = 6;
            lblOpenChat.Text = "OpenAI Chat";
            // 
            // panelMain
            // 
            panelMain.Controls.Add(groupBoxLicense);
            panelMain.Controls.Add(groupBoxKeyboardShortcut);
            panelMain.Controls.Add(groupBoxOpenAI);
            panelMain.Controls.Add(groupBoxOtherSettings);
            panelMain.Controls.Add(groupBoxLanguage);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Location = new System.Drawing.Point(0, 0);
            panelMain.Name = "panelMain";
            panelMain.Size = new System.Drawing.Size(741, 651);
            panelMain.TabIndex = 7;
            // 
            // btnEditLanguage
            // 
            btnEditLanguage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            btnEditLanguage.Location = new System.Drawing.Point(288, 34);
            btnEditLanguage.Margin = new Padding(5);
            btnEditLanguage.Name = "btnEditLanguage";
            btnEditLanguage.Size = new System.Drawing.Size(20, 20);
            btnEditLanguage.TabIndex = 28;
            btnEditLanguage.UseVisualStyleBackColor = true;
            btnEditLanguage.Click += new EventHandler(btnEditLanguage_Click);
            // 
            // frmSettings
            // 
            Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(8.0f, 16.0f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(741, 651);
            Controls.Add(panelMain);
            KeyPreview = true;
            Margin = new Padding(5);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSettings";
            Text = "Einstellungen";
            FormClosing += frmSettings_FormClosing;
            Load += frmSettings_Load;
            KeyDown += frmSettings_KeyDown;
            groupBoxLicense.ResumeLayout(false);
            groupBoxLicense.PerformLayout();
            groupBoxOpenAI.ResumeLayout(false);
            groupBoxOpenAI.PerformLayout();
            groupBoxLanguage.ResumeLayout(false);
            groupBoxLanguage.PerformLayout();
            groupBoxOtherSettings.ResumeLayout(false);
            groupBoxOtherSettings.PerformLayout();
            groupBoxKeyboardShortcut.ResumeLayout(false);
            groupBoxKeyboardShortcut.PerformLayout();
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }

        private GroupBox groupBoxLicense;
        private Button buttonCheckLicense;
        private TextBox textBoxLicense;
        private GroupBox groupBoxOpenAI;
        private Label lblOrganisation;
        private Label lblApiKey;
        private TextBox textBoxAPIOrganisation;
        private TextBox textBoxAPIKey;
        private GroupBox groupBoxLanguage;
        private Label lblLanguage;
        private ComboBox cmbLanguage;
        private GroupBox groupBoxOtherSettings;
        private CheckBox checkBoxLogging;
        private Label lblLogging;
        private Label lblCompanyName;
        private ToolTip toolTipControl;
        private Button btnProgrammInfo;
        private CheckBox checkBoxShowRibbon;
        private Label lblShowRibbon;
        private GroupBox groupBoxKeyboardShortcut;
        private TextBox txtOpenAIHotKey;
        private Label lblOpenChat;
        private Button btnClearChat;
        private Button btnClearExplain;
        private TextBox txtExplainCode;
        private Label lblExplainCode;
        private Button btnClearOpenCode;
        private TextBox txtOpenCodeWindow;
        private Label lblOpenCodeWindow;
        private Button btnClearComplete;
        private TextBox txtCompleteCode;
        private Label lblCompleteCode;
        private Button btnClearCopyCode;
        private TextBox txtCopyCode;
        private Label lblCopyCode;
        private Button btnClearPasteCode;
        private TextBox txtPasteCode;
        private Label lblPasteCode;
        private Panel panelMain;
        private ComboBox cmbDefaultEngine;
        private Label lblDefaultEngine;
        private CheckBox checkBoxModuleContext;
        private Label lblUseModuleContext;
        private Button btnSetDefault;
        private Button btnClearOptimize;
        private TextBox txtOptimizeCode;
        private Label lblOptimizeCode;
        private CheckBox checkBoxCodeAlternatives;
        private Label lblCodingAlternatives;
        private Button btnAddLanguage;
        private Button btnClearComments;
        private TextBox txtAddComments;
        private Label lblAddComments;
        private Button btnClearCustomPrompt;
        private TextBox txtCustomPrompt;
        private Label lblCustomPrompt;
        private Button btnEditLanguage;
    }
}
