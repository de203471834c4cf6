namespace EvveTia.Forms {
  using System;
  using System.IO;
  using System.Windows.Forms;

  public partial class frmLanguageFile : Form {
    #region Controls
    private System.ComponentModel.IContainer components = null;
    private DataGridView gridTexts;
    private DataGridViewTextBoxColumn colKey;
    private DataGridViewTextBoxColumn colText;
    private Panel panelButtons;
    private Button btnSave;
    private Button btnCancel;
    #endregion
    #region Constructor
    /// <summary>
    /// Edits the file "<paramref name="languageName"/>.lng" in the add-in's folder.
    /// </summary>
    public frmLanguageFile(Setting settings, string languageName) : base() {
      this.InitializeComponent();
      _settings = settings;
      _languageName = languageName;
      _languageFile = Path.Combine(settings.AddInPath, languageName + ".lng");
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
      this.gridTexts = new System.Windows.Forms.DataGridView();
      this.colKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.colText = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.panelButtons = new System.Windows.Forms.Panel();
      this.btnSave = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.gridTexts)).BeginInit();
      this.panelButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // gridTexts
      // 
      this.gridTexts.AllowUserToAddRows = false;
      this.gridTexts.AllowUserToDeleteRows = false;
      this.gridTexts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
      this.colKey,
      this.colText});
      this.gridTexts.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridTexts.Location = new System.Drawing.Point(0, 0);
      this.gridTexts.Name = "gridTexts";
      this.gridTexts.RowHeadersVisible = false;
      this.gridTexts.Size = new System.Drawing.Size(684, 415);
      this.gridTexts.TabIndex = 0;
      // 
      // colKey
      // 
      this.colKey.HeaderText = "Schlüssel";
      this.colKey.Name = "colKey";
      this.colKey.ReadOnly = true;
      this.colKey.Width = 240;
      // 
      // colText
      // 
      this.colText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.colText.HeaderText = "Text";
      this.colText.Name = "colText";
      // 
      // panelButtons
      // 
      this.panelButtons.Controls.Add(this.btnSave);
      this.panelButtons.Controls.Add(this.btnCancel);
      this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelButtons.Location = new System.Drawing.Point(0, 415);
      this.panelButtons.Name = "panelButtons";
      this.panelButtons.Size = new System.Drawing.Size(684, 46);
      this.panelButtons.TabIndex = 1;
      // 
      // btnSave
      // 
      this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSave.Location = new System.Drawing.Point(486, 9);
      this.btnSave.Name = "btnSave";
      this.btnSave.Size = new System.Drawing.Size(90, 28);
      this.btnSave.TabIndex = 0;
      this.btnSave.Text = "Speichern";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.Location = new System.Drawing.Point(582, 9);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(90, 28);
      this.btnCancel.TabIndex = 1;
      this.btnCancel.Text = "Abbrechen";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // frmLanguageFile
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(684, 461);
      this.Controls.Add(this.gridTexts);
      this.Controls.Add(this.panelButtons);
      this.MinimumSize = new System.Drawing.Size(400, 300);
      this.Name = "frmLanguageFile";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Sprachdatei";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmLanguageFile_FormClosing);
      this.Load += new System.EventHandler(this.frmLanguageFile_Load);
      ((System.ComponentModel.ISupportInitialize)(this.gridTexts)).EndInit();
      this.panelButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
