namespace EvveTia.Forms {
  using System;
  using System.Windows.Forms;

  public partial class frmProgramInfo : Form {
    #region Controls
    private System.ComponentModel.IContainer components = null;
    private Label lblProductName;
    private Label lblLicenseCaption;
    private Label lblLicense;
    private Label lblCompanyCaption;
    private Label lblCompany;
    private Button btnOk;
    #endregion
    #region Constructor
    public frmProgramInfo(Setting settings) : base() {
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
      this.lblProductName = new System.Windows.Forms.Label();
      this.lblLicenseCaption = new System.Windows.Forms.Label();
      this.lblLicense = new System.Windows.Forms.Label();
      this.lblCompanyCaption = new System.Windows.Forms.Label();
      this.lblCompany = new System.Windows.Forms.Label();
      this.btnOk = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lblProductName
      // 
      this.lblProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
      this.lblProductName.Location = new System.Drawing.Point(12, 12);
      this.lblProductName.Name = "lblProductName";
      this.lblProductName.Size = new System.Drawing.Size(370, 30);
      this.lblProductName.TabIndex = 0;
      this.lblProductName.Text = "BelmeTo";
      // 
      // lblLicenseCaption
      // 
      this.lblLicenseCaption.Location = new System.Drawing.Point(12, 56);
      this.lblLicenseCaption.Name = "lblLicenseCaption";
      this.lblLicenseCaption.Size = new System.Drawing.Size(90, 20);
      this.lblLicenseCaption.TabIndex = 1;
      this.lblLicenseCaption.Text = "Lizenz:";
      // 
      // lblLicense
      // 
      this.lblLicense.Location = new System.Drawing.Point(108, 56);
      this.lblLicense.Name = "lblLicense";
      this.lblLicense.Size = new System.Drawing.Size(274, 20);
      this.lblLicense.TabIndex = 2;
      // 
      // lblCompanyCaption
      // 
      this.lblCompanyCaption.Location = new System.Drawing.Point(12, 82);
      this.lblCompanyCaption.Name = "lblCompanyCaption";
      this.lblCompanyCaption.Size = new System.Drawing.Size(90, 20);
      this.lblCompanyCaption.TabIndex = 3;
      this.lblCompanyCaption.Text = "Firma:";
      // 
      // lblCompany
      // 
      this.lblCompany.Location = new System.Drawing.Point(108, 82);
      this.lblCompany.Name = "lblCompany";
      this.lblCompany.Size = new System.Drawing.Size(274, 20);
      this.lblCompany.TabIndex = 4;
      // 
      // btnOk
      // 
      this.btnOk.Location = new System.Drawing.Point(297, 116);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(85, 28);
      this.btnOk.TabIndex = 5;
      this.btnOk.Text = "OK";
      this.btnOk.UseVisualStyleBackColor = true;
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // frmProgramInfo
      // 
      this.AcceptButton = this.btnOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnOk;
      this.ClientSize = new System.Drawing.Size(394, 156);
      this.Controls.Add(this.lblProductName);
      this.Controls.Add(this.lblLicenseCaption);
      this.Controls.Add(this.lblLicense);
      this.Controls.Add(this.lblCompanyCaption);
      this.Controls.Add(this.lblCompany);
      this.Controls.Add(this.btnOk);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmProgramInfo";
      this.Text = "Programminfo";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmProgramInfo_FormClosing);
      this.Load += new System.EventHandler(this.frmProgramInfo_Load);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
