using ZallaFen;
using ZallaFen.FlatControls;

namespace BelmeTo
{
	partial class frmOpenAI
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelInput = new DevExpress.XtraEditors.PanelControl();
			this.btnFile = new System.Windows.Forms.Button();
			this.txtInput = new ZallaFen.FlatControls.SDFlatTextBox();
			this.ptxtMessagesCount = new ZallaFen.FlatControls.SDFlatTextBox();
			this.buttonGoOn = new ZallaFen.FlatControls.SDFlatButton();
			this.buttonClearClient = new ZallaFen.FlatControls.SDFlatButton();
			this.buttonSend = new ZallaFen.FlatControls.SDFlatButton();
			this.contextMenuInput = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.MenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.panelControlEngine = new DevExpress.XtraEditors.PanelControl();
			this.lblTemperature = new System.Windows.Forms.Label();
			this.trackBarTemperature = new System.Windows.Forms.TrackBar();
			this.comboBoxEngines = new System.Windows.Forms.ComboBox();
			this.labelControlEngine = new System.Windows.Forms.Label();
			this.toolTipControl = new System.Windows.Forms.ToolTip(this.components);
			this.panelMessages = new ZallaFen.Controls.IO.SDFlowLayoutPanel();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			((System.ComponentModel.ISupportInitialize)(this.panelInput)).BeginInit();
			this.panelInput.SuspendLayout();
			this.contextMenuInput.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControlEngine)).BeginInit();
			this.panelControlEngine.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarTemperature)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelInput
			// 
			this.panelInput.Controls.Add(this.btnFile);
			this.panelInput.Controls.Add(this.txtInput);
			this.panelInput.Controls.Add(this.ptxtMessagesCount);
			this.panelInput.Controls.Add(this.buttonGoOn);
			this.panelInput.Controls.Add(this.buttonClearClient);
			this.panelInput.Controls.Add(this.buttonSend);
			this.panelInput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelInput.Location = new System.Drawing.Point(0, 0);
			this.panelInput.Name = "panelInput";
			this.panelInput.Size = new System.Drawing.Size(534, 80);
			this.panelInput.TabIndex = 1;
			// 
			// btnFile
			// 
			this.btnFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFile.BackColor = System.Drawing.Color.White;
			this.btnFile.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.btnFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnFile.Location = new System.Drawing.Point(424, 27);
			this.btnFile.Name = "btnFile";
			this.btnFile.Size = new System.Drawing.Size(40, 40);
			this.btnFile.TabIndex = 8;
			this.btnFile.UseVisualStyleBackColor = false;
			this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
			// 
			// txtInput
			// 
			this.txtInput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtInput.BackColor = System.Drawing.Color.White;
			this.txtInput.BorderColor = System.Drawing.Color.MediumSlateBlue;
			this.txtInput.BorderFocusColor = System.Drawing.Color.CornflowerBlue;
			this.txtInput.BorderRadius = 5;
			this.txtInput.BorderSize = 1;
			this.txtInput.DataField = "";
			this.txtInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtInput.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.txtInput.Location = new System.Drawing.Point(62, 4);
			this.txtInput.Margin = new System.Windows.Forms.Padding(4);
			this.txtInput.MaxLength = 32767;
			this.txtInput.Multiline = true;
			this.txtInput.Name = "txtInput";
			this.txtInput.Padding = new System.Windows.Forms.Padding(10, 7, 10, 7);
			this.txtInput.PasswordChar = false;
			this.txtInput.PlaceholderAllwaysVisible = true;
			this.txtInput.PlaceholderColor = System.Drawing.Color.DarkGray;
			this.txtInput.PlaceholderText = "Fragen Sie mich etwas ...";
			this.txtInput.Size = new System.Drawing.Size(408, 70);
			this.txtInput.TabIndex = 1;
			this.txtInput.Texts = "";
			this.txtInput.TypeCode = enuTypeCodes.None;
			this.txtInput.UnderlinedStyle = false;
			this.txtInput._TextChanged += new System.EventHandler(this.txtInput_TextChanged);
			this.txtInput.TextChanged += new System.EventHandler(this.txtInput_TextChanged);
			// 
			// ptxtMessagesCount
			// 
			this.ptxtMessagesCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ptxtMessagesCount.BackColor = System.Drawing.Color.CornflowerBlue;
			this.ptxtMessagesCount.BorderColor = System.Drawing.Color.LightSteelBlue;
			this.ptxtMessagesCount.BorderFocusColor = System.Drawing.Color.LightSteelBlue;
			this.ptxtMessagesCount.BorderRadius = 5;
			this.ptxtMessagesCount.BorderSize = 1;
			this.ptxtMessagesCount.DataField = "";
			this.ptxtMessagesCount.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ptxtMessagesCount.ForeColor = System.Drawing.Color.White;
			this.ptxtMessagesCount.Location = new System.Drawing.Point(477, 5);
			this.ptxtMessagesCount.Margin = new System.Windows.Forms.Padding(4);
			this.ptxtMessagesCount.MaxLength = 32767;
			this.ptxtMessagesCount.Multiline = false;
			this.ptxtMessagesCount.Name = "ptxtMessagesCount";
			this.ptxtMessagesCount.Padding = new System.Windows.Forms.Padding(5);
			this.ptxtMessagesCount.PasswordChar = false;
			this.ptxtMessagesCount.PlaceholderAllwaysVisible = false;
			this.ptxtMessagesCount.PlaceholderColor = System.Drawing.Color.DarkGray;
			this.ptxtMessagesCount.PlaceholderText = "";
			this.ptxtMessagesCount.Size = new System.Drawing.Size(50, 21);
			this.ptxtMessagesCount.TabIndex = 4;
			this.ptxtMessagesCount.Texts = " 1 / 20";
			this.ptxtMessagesCount.TypeCode = enuTypeCodes.None;
			this.ptxtMessagesCount.UnderlinedStyle = false;
			// 
			// buttonGoOn
			// 
			this.buttonGoOn.BackColor = System.Drawing.Color.CornflowerBlue;
			this.buttonGoOn.BackgroundColor = System.Drawing.Color.CornflowerBlue;
			this.buttonGoOn.BorderColor = System.Drawing.Color.LightSteelBlue;
			this.buttonGoOn.BorderRadius = 5;
			this.buttonGoOn.BorderSize = 1;
			this.buttonGoOn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonGoOn.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonGoOn.ForeColor = System.Drawing.Color.White;
			this.buttonGoOn.Location = new System.Drawing.Point(5, 4);
			this.buttonGoOn.Name = "buttonGoOn";
			this.buttonGoOn.Size = new System.Drawing.Size(50, 22);
			this.buttonGoOn.TabIndex = 3;
			this.buttonGoOn.Text = "Weiter";
			this.buttonGoOn.TextColor = System.Drawing.Color.White;
			this.buttonGoOn.UseVisualStyleBackColor = false;
			this.buttonGoOn.Click += new System.EventHandler(this.btnGoOn_Click);
			// 
			// buttonClearClient
			// 
			this.buttonClearClient.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonClearClient.BackColor = System.Drawing.Color.MediumSlateBlue;
			this.buttonClearClient.BackgroundColor = System.Drawing.Color.MediumSlateBlue;
			this.buttonClearClient.BorderColor = System.Drawing.Color.LightSteelBlue;
			this.buttonClearClient.BorderRadius = 5;
			this.buttonClearClient.BorderSize = 1;
			this.buttonClearClient.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonClearClient.ForeColor = System.Drawing.Color.White;
			this.buttonClearClient.Location = new System.Drawing.Point(5, 34);
			this.buttonClearClient.Name = "buttonClearClient";
			this.buttonClearClient.Size = new System.Drawing.Size(50, 40);
			this.buttonClearClient.TabIndex = 2;
			this.buttonClearClient.TextColor = System.Drawing.Color.White;
			this.buttonClearClient.UseVisualStyleBackColor = false;
			this.buttonClearClient.Click += new System.EventHandler(this.btnClearClient_Click);
			// 
			// buttonSend
			// 
			this.buttonSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSend.BackColor = System.Drawing.Color.MediumSlateBlue;
			this.buttonSend.BackgroundColor = System.Drawing.Color.MediumSlateBlue;
			this.buttonSend.BorderColor = System.Drawing.Color.LightSteelBlue;
			this.buttonSend.BorderRadius = 5;
			this.buttonSend.BorderSize = 1;
			this.buttonSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSend.ForeColor = System.Drawing.Color.White;
			this.buttonSend.Location = new System.Drawing.Point(477, 34);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new System.Drawing.Size(50, 40);
			this.buttonSend.TabIndex = 0;
			this.buttonSend.TextColor = System.Drawing.Color.White;
			this.buttonSend.UseVisualStyleBackColor = false;
			this.buttonSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// contextMenuInput
			// 
			this.contextMenuInput.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MenuItemPaste});
			this.contextMenuInput.Name = "contextMenuInput";
			this.contextMenuInput.Size = new System.Drawing.Size(122, 26);
			// 
			// MenuItemPaste
			// 
			this.MenuItemPaste.Name = "MenuItemPaste";
			this.MenuItemPaste.Size = new System.Drawing.Size(121, 22);
			this.MenuItemPaste.Text = "Einfügen";
			this.MenuItemPaste.Click += new System.EventHandler(this.MenuItemPaste_Click);
			// 
			// panelControlEngine
			// 
			this.panelControlEngine.Controls.Add(this.lblTemperature);
			this.panelControlEngine.Controls.Add(this.trackBarTemperature);
			this.panelControlEngine.Controls.Add(this.comboBoxEngines);
			this.panelControlEngine.Controls.Add(this.labelControlEngine);
			this.panelControlEngine.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControlEngine.Location = new System.Drawing.Point(0, 0);
			this.panelControlEngine.Name = "panelControlEngine";
			this.panelControlEngine.Size = new System.Drawing.Size(534, 63);
			this.panelControlEngine.TabIndex = 2;
			// 
			// lblTemperature
			// 
			this.lblTemperature.AutoSize = true;
			this.lblTemperature.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTemperature.Location = new System.Drawing.Point(221, 12);
			this.lblTemperature.Name = "lblTemperature";
			this.lblTemperature.Size = new System.Drawing.Size(87, 16);
			this.lblTemperature.TabIndex = 3;
			this.lblTemperature.Text = "Ausgewogen";
			// 
			// trackBarTemperature
			// 
			this.trackBarTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.trackBarTemperature.Location = new System.Drawing.Point(321, 4);
			this.trackBarTemperature.Name = "trackBarTemperature";
			this.trackBarTemperature.Size = new System.Drawing.Size(208, 45);
			this.trackBarTemperature.TabIndex = 2;
			this.trackBarTemperature.Value = 5;
			this.trackBarTemperature.ValueChanged += new System.EventHandler(this.trackBarTemperature_EditValueChanged);
			// 
			// comboBoxEngines
			// 
			this.comboBoxEngines.DropDownHeight = 100;
			this.comboBoxEngines.DropDownWidth = 250;
			this.comboBoxEngines.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.comboBoxEngines.IntegralHeight = false;
			this.comboBoxEngines.Location = new System.Drawing.Point(80, 9);
			this.comboBoxEngines.Name = "comboBoxEngines";
			this.comboBoxEngines.Size = new System.Drawing.Size(127, 24);
			this.comboBoxEngines.TabIndex = 1;
			this.comboBoxEngines.SelectedIndexChanged += new System.EventHandler(this.comboBoxEngines_SelectedIndexChanged);
			// 
			// labelControlEngine
			// 
			this.labelControlEngine.AutoSize = true;
			this.labelControlEngine.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControlEngine.Location = new System.Drawing.Point(8, 12);
			this.labelControlEngine.Name = "labelControlEngine";
			this.labelControlEngine.Size = new System.Drawing.Size(49, 16);
			this.labelControlEngine.TabIndex = 0;
			this.labelControlEngine.Text = "Model:";
			// 
			// toolTipControl
			// 
			this.toolTipControl.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.toolTipControl.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.toolTipControl.ToolTipTitle = "OpenAI Client";
			// 
			// panelMessages
			// 
			this.panelMessages.AutoScroll = true;
			this.panelMessages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMessages.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.panelMessages.Location = new System.Drawing.Point(0, 0);
			this.panelMessages.Name = "panelMessages";
			this.panelMessages.Size = new System.Drawing.Size(534, 318);
			this.panelMessages.TabIndex = 3;
			this.panelMessages.WrapContents = false;
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 63);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.panelMessages);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.panelInput);
			this.splitContainer.Panel2MinSize = 80;
			this.splitContainer.Size = new System.Drawing.Size(534, 402);
			this.splitContainer.SplitterDistance = 318;
			this.splitContainer.TabIndex = 4;
			this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer_SplitterMoved);
			this.splitContainer.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer_Paint);
			// 
			// frmOpenAI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(534, 465);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.panelControlEngine);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(550, 500);
			this.Name = "frmOpenAI";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "OpenAI Client";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmOpenAI_FormClosing);
			this.Load += new System.EventHandler(this.frmOpenAI_Load);
			this.ResizeEnd += new System.EventHandler(this.frmOpenAI_ResizeEnd);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmOpenAI_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.panelInput)).EndInit();
			this.panelInput.ResumeLayout(false);
			this.contextMenuInput.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControlEngine)).EndInit();
			this.panelControlEngine.ResumeLayout(false);
			this.panelControlEngine.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarTemperature)).EndInit();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraEditors.PanelControl panelInput;
		private ZallaFen.FlatControls.SDFlatButton buttonSend;
		private ZallaFen.FlatControls.SDFlatTextBox txtInput;
		private ZallaFen.FlatControls.SDFlatButton buttonClearClient;
		private DevExpress.XtraEditors.PanelControl panelControlEngine;
		private System.Windows.Forms.ComboBox comboBoxEngines;
		private System.Windows.Forms.Label labelControlEngine;
		private ZallaFen.FlatControls.SDFlatButton buttonGoOn;
		private ZallaFen.FlatControls.SDFlatTextBox ptxtMessagesCount;
		private ZallaFen.Controls.IO.SDFlowLayoutPanel panelMessages;
		private System.Windows.Forms.Label lblTemperature;
		private System.Windows.Forms.TrackBar trackBarTemperature;
		private System.Windows.Forms.ToolTip toolTipControl;
		private System.Windows.Forms.ContextMenuStrip contextMenuInput;
		private System.Windows.Forms.ToolStripMenuItem MenuItemPaste;
		private System.Windows.Forms.Button btnFile;
		private System.Windows.Forms.SplitContainer splitContainer;
	}
}
