/*
 * Fills an about dialog from the shared settings: product name, license key and company. Load
 * restores the saved window position and Closing saves it again.
 */
using System;
using System.Windows.Forms;

namespace EvveTia.Forms {
  partial class frmProgramInfo {
    private Setting _settings;

    #region Events handler

    private void frmProgramInfo_Load(object sender, EventArgs e) {
      _settings.RestoreFormPosition(this);
      TranslateForm();
      // The display name carries the version ("BelmeTo 1.2.3"); an unlicensed add-in shows no key.
      lblProductName.Text = Setting.AddInDisplayName(_settings.AddInName);
      lblLicense.Text = _settings.LicenseKey;
      lblCompany.Text = _settings.LicenseCompanyName;
    }

    private void frmProgramInfo_FormClosing(object sender, FormClosingEventArgs e) {
      _settings.SaveFormPosition(this);
    }

    private void btnOk_Click(object sender, EventArgs e) {
      this.Close();
    }

    #endregion

    #region Private Methods

    private void TranslateForm() {
      try {
        // Without a language file the designer's German texts stay. The license and company values
        // are never translated, because Load fills them straight from the settings.
        if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
          this.Text = _settings.Translate(this.Name + "_Text", this.Text);
          _settings.Translate(lblLicenseCaption);
          _settings.Translate(lblCompanyCaption);
          _settings.Translate(btnOk);
        }
      }
      catch (Exception ex) {
        // A failure while translating is shown to the user, and the dialog still opens with the
        // texts it already had.
        _settings.ShowError(ex);
      }
    }

    #endregion
  }
}
