namespace EvveTia.Forms {
  using System;
  using System.Windows.Forms;

  public partial class frmObjectProperties : Form {
    #region Controls
    private System.ComponentModel.IContainer components = null;
    private PropertyGrid propertyGrid;
    #endregion
    #region Constructor
    public frmObjectProperties(Setting settings, object context) : base() {
      this.InitializeComponent();
      _settings = settings;
      _context = context;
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
      this.propertyGrid = new System.Windows.Forms.PropertyGrid();
      this.SuspendLayout();
      // 
      // propertyGrid
      // 
      this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.propertyGrid.Location = new System.Drawing.Point(0, 0);
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
      this.propertyGrid.Size = new System.Drawing.Size(434, 461);
      this.propertyGrid.TabIndex = 0;
      this.propertyGrid.ToolbarVisible = false;
      // 
      // frmObjectProperties
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(434, 461);
      this.Controls.Add(this.propertyGrid);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.KeyPreview = true;
      this.MinimumSize = new System.Drawing.Size(300, 300);
      this.Name = "frmObjectProperties";
      this.Text = "Modul-Inspektor";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmObjectProperties_FormClosing);
      this.Load += new System.EventHandler(this.frmObjectProperties_Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmObjectProperties_KeyDown);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
