using System;
using System.Windows.Forms;

namespace EvveTia.Forms {
  partial class frmInputBoxAddIn {
    private Setting _settings;
    private string _result = "";
    // A prompt or caption given by the caller wins over the translated default.
    private bool _bPromptSet;
    private bool _bCaptionSet;

    /// <summary>
    /// Text above the input; an empty prompt keeps the default one.
    /// </summary>
    public string Prompt {
      get { return lblPrompt.Text; }
      set {
        if (string.IsNullOrEmpty(value) == false) {
          lblPrompt.Text = value;
          _bPromptSet = true;
        }
      }
    }

    public string Caption {
      get { return this.Text; }
      set { this.Text = value; _bCaptionSet = true; }
    }

    /// <summary>
    /// The text entered when the dialog was closed with OK; "" when it was cancelled.
    /// </summary>
    public string Result { get { return _result; } }

    #region Events handler

    private void frmInputBoxAddIn_Load(object sender, EventArgs e) {
      _settings.RestoreFormPosition(this);
      TranslateForm();
      txtInput.Focus();
    }

    private void frmInputBoxAddIn_FormClosing(object sender, FormClosingEventArgs e) {
      _settings.SaveFormPosition(this);
    }

    private void btnOk_Click(object sender, EventArgs e) {
      _result = txtInput.Text;
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void btnCancel_Click(object sender, EventArgs e) {
      _result = "";
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    #endregion

    #region Private Methods

    private void TranslateForm() {
      try {
        if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
          if (_bCaptionSet == false) {
            this.Text = _settings.Translate(this.Name + "_Text", this.Text);
          }
          if (_bPromptSet == false) {
            _settings.Translate(lblPrompt);
          }
          _settings.Translate(btnOk);
          _settings.Translate(btnCancel);
        }
      }
      catch (Exception ex) {
        _settings.ShowError(ex);
      }
    }

    #endregion
  }
}
