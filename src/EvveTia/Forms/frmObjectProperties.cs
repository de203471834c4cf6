using System;
using System.Windows.Forms;

namespace EvveTia.Forms {
  partial class frmObjectProperties {
    private Setting _settings;
    private object _context;

    #region Events handler

    private void frmObjectProperties_Load(object sender, EventArgs e) {
      _settings.RestoreFormPosition(this);
      TranslateForm();
      try {
        // A VBECodeModule's procedures expand through ListConverter; they are opened at once, since
        // they are what the inspector is for.
        propertyGrid.SelectedObject = _context;
        ZallaFen.VBE.VBECodeModule module = _context as ZallaFen.VBE.VBECodeModule;
        if (module != null) {
          this.Text = this.Text + ": " + module.ModuleName;
          GridItem procedures = FindGridItem(propertyGrid.SelectedGridItem, "Procedures");
          if (procedures != null && procedures.Expandable) {
            procedures.Expanded = true;
          }
        }
      }
      catch (Exception ex) {
        _settings.ShowError(ex);
      }
    }

    private void frmObjectProperties_FormClosing(object sender, FormClosingEventArgs e) {
      _settings.SaveFormPosition(this);
    }

    private void frmObjectProperties_KeyDown(object sender, KeyEventArgs e) {
      if ((e.Handled == false) && (e.KeyCode == Keys.Escape)) {
        this.Close();
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The grid's row labelled <paramref name="label"/> (sorted alphabetically, the rows sit
    /// directly under the root).
    /// </summary>
    private static GridItem FindGridItem(GridItem item, string label) {
      if (item == null) {
        return null;
      }
      while (item.Parent != null) {
        item = item.Parent;
      }
      return item.GridItems[label];
    }

    private void TranslateForm() {
      if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
        this.Text = _settings.Translate(this.Name + "_Text", this.Text);
      }
    }

    #endregion
  }
}
