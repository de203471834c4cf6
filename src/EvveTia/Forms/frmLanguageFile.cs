using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace EvveTia.Forms {
  partial class frmLanguageFile {
    private Setting _settings;
    private string _languageName;
    private string _languageFile;
    // The file's lines as read; lines that are no "key=text" pair (comments, blanks) are written
    // back unchanged.
    private List<string> _lines = new List<string>();
    // Saved in the encoding it was read in (frmSettings writes new files with code page 1252).
    private Encoding _encoding = Encoding.GetEncoding(1252);

    #region Events handler

    private void frmLanguageFile_Load(object sender, EventArgs e) {
      _settings.RestoreFormPosition(this);
      TranslateForm();
      this.Text = this.Text + ": " + _languageName;
      LoadFile();
    }

    private void frmLanguageFile_FormClosing(object sender, FormClosingEventArgs e) {
      _settings.SaveFormPosition(this);
    }

    private void btnSave_Click(object sender, EventArgs e) {
      if (SaveFile()) {
        this.Close();
      }
    }

    private void btnCancel_Click(object sender, EventArgs e) {
      this.Close();
    }

    #endregion

    #region Private Methods

    private void LoadFile() {
      try {
        gridTexts.Rows.Clear();
        string sText = ZallaFen.IniFileHandler.ReadAllText(_languageFile, out _encoding);
        _lines = new List<string>(sText.Replace("\r\n", "\n").Split('\n'));
        if (_lines[_lines.Count - 1].Length == 0) {
          _lines.RemoveAt(_lines.Count - 1);
        }
        for (int i = 0; i < _lines.Count; i++) {
          // Pairs as IniFileHandler reads them: comments (";", "#") and sections ("[") are no keys.
          int iPos = _lines[i].IndexOf('=');
          string sKey = iPos > 0 ? _lines[i].Substring(0, iPos).Trim() : "";
          if (sKey.Length > 0 && !sKey.StartsWith(";") && !sKey.StartsWith("#") && !sKey.StartsWith("[")) {
            // The row's Tag is its line, so a save writes each text back where it was read.
            int iRow = gridTexts.Rows.Add(sKey, _lines[i].Substring(iPos + 1));
            gridTexts.Rows[iRow].Tag = i;
          }
        }
      }
      catch (Exception ex) {
        _settings.ShowError(ex);
      }
    }

    private bool SaveFile() {
      try {
        gridTexts.EndEdit();
        foreach (DataGridViewRow row in gridTexts.Rows) {
          if (row.Tag is int) {
            string sText = Convert.ToString(row.Cells[colText.Index].Value) ?? "";
            // A text is one line of the file: line breaks typed into a cell become spaces.
            sText = sText.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            _lines[(int)row.Tag] = Convert.ToString(row.Cells[colKey.Index].Value) + "=" + sText;
          }
        }
        File.WriteAllLines(_languageFile, _lines, _encoding);
        return true;
      }
      catch (Exception ex) {
        _settings.ShowError(ex);
        return false;
      }
    }

    private void TranslateForm() {
      try {
        if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
          string sFormName = this.Name;
          this.Text = _settings.Translate(sFormName + "_Text", this.Text);
          colKey.HeaderText = _settings.Translate(sFormName + "_colKey", colKey.HeaderText);
          colText.HeaderText = _settings.Translate(sFormName + "_colText", colText.HeaderText);
          _settings.Translate(btnSave);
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
