namespace EvveTia.Forms {
  using System;
  using System.Windows.Forms;

  public partial class frmInputBoxAddIn : Form {
    #region Controls
    private System.ComponentModel.IContainer components = null;
    private Label lblPrompt;
    private TextBox txtInput;
    private Button btnOk;
    private Button btnCancel;
    #endregion
    #region Constructor
    public frmInputBoxAddIn(Setting settings) : base() {
      this.InitializeComponent();
      _settings = settings;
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
      this.lblPrompt = new System.Windows.Forms.Label();
      this.txtInput = new System.Windows.Forms.TextBox();
      this.btnOk = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lblPrompt
      // 
      this.lblPrompt.Location = new System.Drawing.Point(12, 9);
      this.lblPrompt.Name = "lblPrompt";
      this.lblPrompt.Size = new System.Drawing.Size(460, 36);
      this.lblPrompt.TabIndex = 0;
      this.lblPrompt.Text = "Bitte geben Sie Ihre Anweisung ein:";
      // 
      // txtInput
      // 
      this.txtInput.Location = new System.Drawing.Point(12, 48);
      this.txtInput.Multiline = true;
      this.txtInput.Name = "txtInput";
      this.txtInput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtInput.Size = new System.Drawing.Size(460, 80);
      this.txtInput.TabIndex = 1;
      // 
      // btnOk
      // 
      this.btnOk.Location = new System.Drawing.Point(286, 138);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(90, 28);
      this.btnOk.TabIndex = 2;
      this.btnOk.Text = "OK";
      this.btnOk.UseVisualStyleBackColor = true;
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(382, 138);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(90, 28);
      this.btnCancel.TabIndex = 3;
      this.btnCancel.Text = "Abbrechen";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // frmInputBoxAddIn
      // 
      this.AcceptButton = this.btnOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(484, 178);
      this.Controls.Add(this.lblPrompt);
      this.Controls.Add(this.txtInput);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.btnCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmInputBoxAddIn";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Eingabe";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmInputBoxAddIn_FormClosing);
      this.Load += new System.EventHandler(this.frmInputBoxAddIn_Load);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
