/*
 * Shows code text from a background completion task in a Scintilla editor and lets the user copy
 * it, clear it, request it again, replace the task's selection with it, or cycle through
 * alternative answers. The CurrentTask property ties the form to an OpenAIBackgroundTask; setting
 * it resets the alternative index and re-checks the Replace button. Methods that update buttons or
 * copy code marshal themselves onto the UI thread, so they may be called from another thread. On
 * load the form restores its saved position, styles the editor for VBA, applies tooltips and sets
 * button state; closing saves the position again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvveTia.Forms {
  partial class frmCodeCompletion {
    private Setting _settings;
    private BelmeTo.OpenAIBackgroundTask _currentTask;
    private bool _bUseCodeContext;
    /// <summary>
    /// 0 means the task's main Answer is shown; a value n above 0 means AlternativeAnswers[n-1] is
    /// shown and index n is the next one to show.
    /// </summary>
    private int _iCurrentAnswer;

    public bool UseCodeContext { get { return _bUseCodeContext; } set { _bUseCodeContext = value; } }

    public ScintillaNET.Scintilla CodeControl { get { return codeControl; } set { codeControl = value; } }

    public BelmeTo.OpenAIBackgroundTask CurrentTask { 
      get { return _currentTask; } 
      // Setting a task re-evaluates whether Replace is allowed, because that depends on the task's
      // CurrentSelection, and lets the switch button start again at the first alternative.
      set { _currentTask = value; _iCurrentAnswer = 0; ValidateReplaceCodeButton(); }    
    }

    #region Events handler

    private void frmCodeCompletion_Load(object sender, EventArgs e) {
      #region Load images to buttons
      this.btnCopyCode.Image = SDImages.ImageLoader.GetImageFromList(_settings.ImageList32, 18);
      this.btnNew.Image = SDImages.ImageLoader.GetImageFromList(_settings.ImageList32, 38);
      this.btnReplaceCode.Image = SDImages.ImageLoader.GetImageFromList(_settings.ImageList32, 22);
      this.btnReload.Image = SDImages.ImageLoader.GetImageFromList(_settings.ImageList32, 46);
      this.btnSwitchCode.Image = SDImages.ImageLoader.GetImageFromList(_settings.ImageList32, 96);
      #endregion

      // The CurrentTask setter only refreshes the Replace button, so the Switch button's
      // visibility is first decided here; both run after the controls exist.
      _settings.RestoreFormPosition(this);
      SetupScintilla();
      TranslateForm();
      ValidateReplaceCodeButton();
      SetSwitchCodeButtonVisible();
    }

    private void btnCopyCode_Click(object sender, EventArgs e) {
      CopyCode();
    }

    private void btnNew_Click(object sender, EventArgs e) {
      // Only the editor text is cleared; the current task and the alternative index stay as they
      // are.
      codeControl.ClearAll();
    }

    private void frmCodeCompletion_FormClosing(object sender, FormClosingEventArgs e) {
      _settings.SaveFormPosition(this);
    }

    private void btnReplaceCode_Click(object sender, EventArgs e) {
      // Reachable only while the button is enabled, which ValidateReplaceCodeButton allows only
      // when the task holds a CurrentSelection.
      AddInHelpers.ReplaceCode(this, _settings, true);
    }

    private void btnReload_Click(object sender, EventArgs e) {
      ReloadCode();
    }

    private void frmCodeCompletion_KeyDown(object sender, KeyEventArgs e) {
      // KeyPreview lets the form see Escape before the editor does; a key another handler already
      // marked as handled does not close the form.
      if ((e.Handled == false) && (e.KeyCode == Keys.Escape)) {
        this.Close();
      }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Enabled only when a task exists and its CurrentSelection is not null. Off the UI thread the
    /// call is queued with BeginInvoke and returns at once, so the change happens later.
    /// </summary>
    public void ValidateReplaceCodeButton() {
      if (this.btnReplaceCode.InvokeRequired) {
        this.btnReplaceCode.BeginInvoke(new MethodInvoker(() => { ValidateReplaceCodeButton(); }));
      }
      else {
        this.btnReplaceCode.Enabled = false;
        if ((_currentTask != null) && (_currentTask.CurrentSelection != null)) {
          this.btnReplaceCode.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Visible whenever the task has a non-null AlternativeAnswers list, even an empty one; in that
    /// case SwitchCode does nothing.
    /// </summary>
    public void SetSwitchCodeButtonVisible() {
      if (this.btnSwitchCode.InvokeRequired) {
        this.btnSwitchCode.BeginInvoke(new MethodInvoker(() => { SetSwitchCodeButtonVisible(); }));
      }
      else {
        this.btnSwitchCode.Visible = false;
        if ((_currentTask != null) && (_currentTask.AlternativeAnswers != null)) {
          this.btnSwitchCode.Visible = true;
        }
      }
    }

    /// <summary>
    /// Copies the whole editor text by selecting all and copying, then collapses the selection to
    /// position 1 so nothing stays highlighted. With empty text the clipboard is left untouched.
    /// </summary>
    public void CopyCode()
    {
      if (CodeControl.InvokeRequired) {
        CodeControl.BeginInvoke(new MethodInvoker(() => { CopyCode(); }));
      }
      else {
        if (string.IsNullOrEmpty(CodeControl.Text) == false) {
          Clipboard.Clear();
          codeControl.SelectAll();
          codeControl.Copy();
          codeControl.SelectionStart = 1;
          codeControl.SelectionEnd = 1;
        }
      }
    }

    /// <summary>
    /// Runs on the calling thread without marshalling. With three alternatives, successive calls
    /// show A0 (index 1), A1 (2), A2 (3), then the main Answer (back to 0). If AlternativeAnswers
    /// becomes null while the index is above 0, calls do nothing.
    /// </summary>
    public void SwitchCode() {
      if (string.IsNullOrEmpty(CodeControl.Text) == false) {
        if (string.IsNullOrEmpty(CodeControl.Text) == false) {
          if (_currentTask != null) {
            switch (_iCurrentAnswer) {
              case 0:
                if ((_currentTask.AlternativeAnswers != null) && (_currentTask.AlternativeAnswers.Count >0)){
                  _iCurrentAnswer = 1;
                  AddInHelpers.AssigneCodeToCompletionForm(this, _currentTask.AlternativeAnswers[0], _settings, true);
                }
                break;
              default:
                if (_currentTask.AlternativeAnswers != null) {
                  if (_currentTask.AlternativeAnswers.Count > _iCurrentAnswer) {
                    AddInHelpers.AssigneCodeToCompletionForm(this, _currentTask.AlternativeAnswers[_iCurrentAnswer], _settings, true);
                    _iCurrentAnswer++;
                  }
                  else {
                    _iCurrentAnswer = 0;
                    AddInHelpers.AssigneCodeToCompletionForm(this, _currentTask.Answer, _settings, true);
                  }
                }
                break;
            }


          }
        }
      }
    }

    private void TranslateForm() {
      try {

        // These built-in texts are used as is when no language file is set.
        string sTooltipCopySelected = "aktuellen Code kopieren";
        string sTooltipNew = "Neu";
        string sTooltipReactivate = "Code neu generieren";
        string sTooltipReplaceSelection = "Code mit aktueller Selektion ersetzen";
        string sTooltipSwitchCode = "alternativen Code verwenden";

        if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
          string sFormName = this.Name;
          // Keys combine the form name and button, e.g.
          // "frmCodeCompletion_buttonCopyCode_Tooltip", with the built-in text passed as the
          // default.
          sTooltipCopySelected = _settings.Translate(sFormName + "_buttonCopyCode_Tooltip", sTooltipCopySelected);
          sTooltipNew = _settings.Translate(sFormName + "_buttonNew_Tooltip", sTooltipNew);
          sTooltipReactivate = _settings.Translate(sFormName + "_buttonReload_Tooltip", sTooltipReactivate);
          sTooltipReplaceSelection = _settings.Translate(sFormName + "_buttonReplaceCode_Tooltip", sTooltipReplaceSelection);
          sTooltipSwitchCode = _settings.Translate(sFormName + "_buttonSwitchCode_Tooltip", sTooltipSwitchCode);
        }

        toolTipControl.SetToolTip(btnCopyCode, sTooltipCopySelected);
        toolTipControl.SetToolTip(btnNew, sTooltipNew);
        toolTipControl.SetToolTip(btnReload, sTooltipReactivate);
        toolTipControl.SetToolTip(btnReplaceCode, sTooltipReplaceSelection);
        toolTipControl.SetToolTip(btnSwitchCode, sTooltipSwitchCode);

      }
      catch (Exception ex) {
        _settings.ShowError(ex);
      }
    }

    /// <summary>
    /// The Switch button is hidden first and shown again only through SetSwitchCodeButtonVisible.
    /// Without a task, the editor text plus context goes through the settings to a new background
    /// request named "CodeCompletion"; with a task, the same task is reused after clearing its
    /// client's earlier prompts and answers. In both cases the request is the prompt, a space, then
    /// the editor text.
    /// </summary>
    private void ReloadCode() {
      this.btnSwitchCode.Visible = false;
      try {
        if (_currentTask == null) {
          string sSelection = codeControl.Text;
          if (string.IsNullOrEmpty(sSelection) == false) {
            string sContext = AddInHelpers.GetCode_ContextFromSelection(_settings, sSelection, "");

            string sRequestprompt = BelmeTo.OpenAIHelpers.Prompts["VBACodeCompletion"];
            if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
              sRequestprompt = _settings.Translate("OpenAI_Prompt_complete", sRequestprompt);
            }

            if (string.IsNullOrEmpty(sRequestprompt) == false) {
              // The editor is cleared only once a non-empty prompt is found, so a missing prompt
              // leaves the text in place.
              codeControl.Text = "";
              _settings.GetOpenAICompletitionTaskBackground(sRequestprompt + " " + sSelection, "CodeCompletion", null, false, sContext);
            }
          }
        }
        else {
          if (string.IsNullOrEmpty(CodeControl.Text) == false) {
            string sSelection = CodeControl.Text;
            _currentTask.Client.ClearPromptsAndAnswers();

            string sRequestprompt = BelmeTo.OpenAIHelpers.Prompts["VBACodeCompletion"];
            if (string.IsNullOrEmpty(_settings.LanguageFile) == false) {
              sRequestprompt = _settings.Translate("OpenAI_Prompt_complete", sRequestprompt);
            }

            if (string.IsNullOrEmpty(sRequestprompt) == false) {
              SetProgressbarVisible(true);
              codeControl.Text = "";
              // Streaming is used only when enabled in the settings and the engine name does not
              // start with "o1"; the streaming call also passes the task's ThreadId.
              if ((_settings.OpenAIStreamResults) && (_currentTask.Client.Engine.StartsWith("o1") == false)) {
                _currentTask.StartOpenAICompletitionStreamBackground(sRequestprompt + " " + sSelection, _currentTask.ThreadId);
              }
              else {
                _currentTask.StartOpenAICompletitionTaskBackground(sRequestprompt + " " + sSelection);
              }
            }
          }
        }
      }
      catch (Exception ex) {
        _settings.ShowError(ex);
      }
    }

    /// <summary>
    /// Unlike the other public helpers this does not marshal to the UI thread, so it must be called
    /// on it.
    /// </summary>
    public void SetProgressbarVisible(bool bVisible) {
      progressBar.Visible = bVisible;
    }

    private void SetupScintilla() {
      try {
        codeControl.WrapMode = ScintillaNET.WrapMode.None;
        codeControl.IndentationGuides = ScintillaNET.IndentView.LookBoth;

        ScintillaHelpers.ScintillaHelper.Prepare(codeControl, "vba", true);
        // Set after Prepare so these colors are the ones that remain for the default style.
        codeControl.Styles[ScintillaNET.Style.Default].BackColor = Color.White;
        codeControl.Styles[ScintillaNET.Style.Default].ForeColor = Color.Black;

      }
      catch (Exception ex) {
        _settings.ShowError(ex);
      }    
    }

    
    #endregion
    private void btnSwitchCode_Click(object sender, EventArgs e) {
      SwitchCode();
    }
  }
}
