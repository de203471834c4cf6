namespace EvveTia.Forms {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  public partial class frmCodeCompletion : Form {
    #region Controls
    private ScintillaNET.Scintilla codeControl;
    private System.Windows.Forms.Panel panelButtons;
    private System.Windows.Forms.Button btnCopyCode;
    private System.Windows.Forms.Button btnNew;
    private System.Windows.Forms.ProgressBar progressBar;
    private System.Windows.Forms.Button btnReplaceCode;
    private System.Windows.Forms.Button btnReload;
    private IContainer components;
    private ToolTip toolTipControl;
    private System.Windows.Forms.Button btnSwitchCode;
    #endregion
    #region Constructor
    public frmCodeCompletion(Setting clsSettings) : base() {
      this.InitializeComponent();
      _settings = clsSettings;
    }  
    #endregion
    #region Designer
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.codeControl = new ScintillaNET.Scintilla();
      this.panelButtons = new System.Windows.Forms.Panel();
      this.btnReload = new System.Windows.Forms.Button();
      this.btnReplaceCode = new System.Windows.Forms.Button();
      this.btnNew = new System.Windows.Forms.Button();
      this.btnCopyCode = new System.Windows.Forms.Button();
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.toolTipControl = new System.Windows.Forms.ToolTip(this.components);
      this.btnSwitchCode = new System.Windows.Forms.Button();
      this.panelButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // codeControl
      // 
      this.codeControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.codeControl.Location = new System.Drawing.Point(0, 0);
      this.codeControl.Name = "codeControl";
      this.codeControl.Size = new System.Drawing.Size(554, 184);
      this.codeControl.TabIndex = 0;
      // 
      // panelButtons
      // 
      this.panelButtons.Controls.Add(this.btnSwitchCode);
      this.panelButtons.Controls.Add(this.btnReload);
      this.panelButtons.Controls.Add(this.btnReplaceCode);
      this.panelButtons.Controls.Add(this.btnNew);
      this.panelButtons.Controls.Add(this.btnCopyCode);
      this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelButtons.Location = new System.Drawing.Point(0, 199);
      this.panelButtons.Name = "panelButtons";
      this.panelButtons.Size = new System.Drawing.Size(554, 42);
      this.panelButtons.TabIndex = 1;
      // 
      // btnReload
      // 
      this.btnReload.Location = new System.Drawing.Point(58, 1);
      this.btnReload.Name = "btnReload";
      this.btnReload.Size = new System.Drawing.Size(40, 40);
      this.btnReload.TabIndex = 3;
      this.btnReload.UseVisualStyleBackColor = true;
      this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
      // 
      // btnReplaceCode
      // 
      this.btnReplaceCode.Location = new System.Drawing.Point(171, 1);
      this.btnReplaceCode.Name = "btnReplaceCode";
      this.btnReplaceCode.Size = new System.Drawing.Size(40, 40);
      this.btnReplaceCode.TabIndex = 2;
      this.btnReplaceCode.UseVisualStyleBackColor = true;
      this.btnReplaceCode.Click += new System.EventHandler(this.btnReplaceCode_Click);
      // 
      // btnNew
      // 
      this.btnNew.Location = new System.Drawing.Point(12, 1);
      this.btnNew.Name = "btnNew";
      this.btnNew.Size = new System.Drawing.Size(40, 40);
      this.btnNew.TabIndex = 1;
      this.btnNew.UseVisualStyleBackColor = true;
      this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
      // 
      // btnCopyCode
      // 
      this.btnCopyCode.Location = new System.Drawing.Point(125, 1);
      this.btnCopyCode.Name = "btnCopyCode";
      this.btnCopyCode.Size = new System.Drawing.Size(40, 40);
      this.btnCopyCode.TabIndex = 0;
      this.btnCopyCode.UseVisualStyleBackColor = true;
      this.btnCopyCode.Click += new System.EventHandler(this.btnCopyCode_Click);
      // 
      // progressBar
      // 
      this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.progressBar.Location = new System.Drawing.Point(0, 184);
      this.progressBar.MarqueeAnimationSpeed = 50;
      this.progressBar.Name = "progressBar";
      this.progressBar.Size = new System.Drawing.Size(554, 15);
      this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.progressBar.TabIndex = 2;
      this.progressBar.Visible = false;
      // 
      // toolTipControl
      // 
      this.toolTipControl.ForeColor = System.Drawing.SystemColors.HotTrack;
      this.toolTipControl.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
      this.toolTipControl.ToolTipTitle = "Code";
      // 
      // btnSwitchCode
      // 
      this.btnSwitchCode.Location = new System.Drawing.Point(275, 1);
      this.btnSwitchCode.Name = "btnSwitchCode";
      this.btnSwitchCode.Size = new System.Drawing.Size(40, 40);
      this.btnSwitchCode.TabIndex = 4;
      this.btnSwitchCode.UseVisualStyleBackColor = true;
      this.btnSwitchCode.Click += new System.EventHandler(this.btnSwitchCode_Click);
      // 
      // frmCodeCompletion
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(554, 241);
      this.Controls.Add(this.codeControl);
      this.Controls.Add(this.progressBar);
      this.Controls.Add(this.panelButtons);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(570, 280);
      this.Name = "frmCodeCompletion";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Code";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCodeCompletion_FormClosing);
      this.Load += new System.EventHandler(this.frmCodeCompletion_Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCodeCompletion_KeyDown);
      this.panelButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
