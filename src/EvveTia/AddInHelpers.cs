/*
 * Static helpers that connect a Word VBA add-in to an OpenAI-backed assistant. ShowForm opens the
 * add-in's forms after license and API-key checks. The Start…BackgroundProcess methods read the
 * procedure at the VBE cursor and hand it, with a prompt, to a background completion task. The
 * AssigneCode/AddCode methods put answers into the code-completion form, reposting themselves to
 * the UI thread when needed, and ReplaceCode writes that form's code back over the selected module
 * lines. DoOpenAITextAction rewrites selected Word text either with one blocking call or by
 * streaming chunks through two event handlers that share a StreamingContext stored on the task.
 * The remaining helpers build mapping-table filters to gather called procedures as context,
 * register hotkeys, find open forms, import modules and record errors.
 */
using Microsoft.Win32;
using NetOffice.OfficeApi;
using SDImages;
using BelmeTo;
using EvveTia.Forms;
using ZallaFen;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ParamString = ZallaFen.ParamString;

namespace EvveTia
{

	/// <summary>
	/// Static class with no instance state. Its only field is the fence constant, and most methods
	/// take the Setting object, which carries configuration, the Word application, logging and
	/// error display.
	/// </summary>
	public class AddInHelpers
	{



		#region Konstanten, Variablen, ...

		/// <summary>
		/// Three-backtick fence that opens and closes code blocks in model answers. It is used both
		/// to find code blocks and to strip them out again.
		/// </summary>
		private const string _CodeMarkup = "```";

		#endregion

		/// <summary>
		/// Builds the preset that is inserted as an answer before a chat starts. With no language
		/// file the German text is returned. Otherwise Translate is asked for the key
		/// VBABasePrompt, and the English text is passed to it only as the fallback.
		/// </summary>
		public static string VBABasePrompt(Setting settings)
		{
			string sPrompt = "";
			if (string.IsNullOrEmpty(settings.LanguageFile))
			{
				sPrompt = "Du bist ein sehr erfahrener VBA Programmierer mit vielen Jahren Erfahrung und versuchst deine Antworten immer mit Codebeispielen zu erweitern. ";
				sPrompt += "Du versuchst auch komplexe Zusammenhänge in einer leicht verständlichen Sprache zu erläutern. Aktuell bist du in einem MS Word Dokument.";
			}
			else
			{
				sPrompt = settings.Translate("VBABasePrompt", "You are a very experienced VBA programmer with many years of experience and always try to expand your answers with code examples. You allways try to explain even complex tasks as simple as possible. Currently you are in a MS Word document.");
			}
			return sPrompt;
		}


		/// <summary>
		/// Opens the form chosen by its name string; any unknown name falls through the switch and
		/// nothing happens. The use of context depends on the case: prompt text for the chat forms,
		/// the object to inspect for frmObjectProperties, a text argument for the language-file
		/// form, or the flag NoProgressBar for code completion. Exceptions are shown through
		/// settings.ShowError and never reach the caller.
		/// </summary>
		public static void ShowForm(string formName, Setting settings, object context = null)
		{
			try
			{
				// The image at index 133 of the 16-pixel image list is converted into an icon
				// once, and that icon is given to each form opened below.
				System.Drawing.Icon winIcon = GraphicsHelper.GetIconFromImage(ImageLoader.GetImageFromList(settings.ImageList16, 133));
				switch (formName)
				{
					case "frmSettings":
						frmSettings frmSetting = new frmSettings(settings);
						frmSetting.LookAndFeel.SetSkinStyle(settings.SkinName);
						frmSetting.StartPosition = FormStartPosition.CenterScreen;
						frmSetting.Icon = winIcon;
						// The form is shown modeless, so ShowForm returns at once while the form
						// stays open on its own.
						frmSetting.Show();
						break;
					case "frmOpenAI":
						// Both a license and an API key are required. When both are missing, the
						// license message wins because it is tested first, so only one message box
						// ever appears.
						if (settings.IsLicensed && !string.IsNullOrEmpty(settings.OpenAIApiKey))
						{
							BelmeTo.frmOpenAI frmOpenAI = new BelmeTo.frmOpenAI(settings);
							frmOpenAI.Icon = winIcon;
							frmOpenAI.OpenAI_APIKey = settings.OpenAIApiKey;
							frmOpenAI.OpenAI_ApiOrganisation = settings.OpenAIOrganisation;
							frmOpenAI.StreamResults = false;
							// Limits each answer to 2500 tokens. The base prompt is then inserted
							// as an answer, so it sits in the chat history ahead of any context
							// prompt.
							frmOpenAI.Client.MaxTokens = 2500;
							//Presets
							frmOpenAI.Client.InsertAnswer(VBABasePrompt(settings));
							//Context
							if (context != null && formName == "frmOpenAI")
							{
								// CString turns the context object into the text of the prompt.
								frmOpenAI.Client.InsertPrompt(DataHandler.CString(context));
							}
							// Sizes the window to a quarter of the width and half the height of
							// the working area of the screen under the mouse; for example, a
							// 1920x1040 working area gives a 480x520 window, which is then
							// centred.
							System.Drawing.Rectangle rect_Screen = Screen.FromPoint(Cursor.Position).WorkingArea;
							frmOpenAI.Width = rect_Screen.Width / 4;
							frmOpenAI.Height = rect_Screen.Height / 2;
							frmOpenAI.StartPosition = FormStartPosition.CenterScreen;
							frmOpenAI.Show();
						}
						else if (!settings.IsLicensed)
						{
							if (string.IsNullOrEmpty(settings.LanguageFile))
							{
								MessageBox.Show("Bitte hinterlegen Sie zuerst ihre Lizenz in den Einstellungen", settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
							else
							{
								MessageBox.Show(settings.Translate("Message_NotLicensed", "Please first enter your license in the settings"), settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
						}
						else if (string.IsNullOrEmpty(settings.OpenAIApiKey))
						{
							if (string.IsNullOrEmpty(settings.LanguageFile))
							{
								MessageBox.Show("Bitte hinterlegen Sie zuerst ihren OpenAI Api Key in den Einstellungen", settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
							else
							{
								MessageBox.Show(settings.Translate("Message_NoOpenAIApiKey", "Please first enter your OpenAI Api Key in the settings"), settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
						}
						break;
					// Performs the same setup as frmOpenAI, then sends a prompt asking for an
					// explanation of the context code as soon as the form is shown.
					case "frmOpenAI_Explain_Code":

						if (settings.IsLicensed && !string.IsNullOrEmpty(settings.OpenAIApiKey))
						{
							BelmeTo.frmOpenAI frmOpenAI = new BelmeTo.frmOpenAI(settings);
							frmOpenAI.Icon = winIcon;
							frmOpenAI.OpenAI_APIKey = settings.OpenAIApiKey;
							frmOpenAI.OpenAI_ApiOrganisation = settings.OpenAIOrganisation;
							frmOpenAI.StreamResults = false;
							frmOpenAI.Client.MaxTokens = 2500;
							//Presets
							frmOpenAI.Client.InsertAnswer(VBABasePrompt(settings));
							//Context
							if (context != null && formName == "frmOpenAI")
							{
								frmOpenAI.Client.InsertPrompt(DataHandler.CString(context));
							}
							System.Drawing.Rectangle rect_Screen = Screen.FromPoint(Cursor.Position).WorkingArea;
							frmOpenAI.Width = rect_Screen.Width / 4;
							frmOpenAI.Height = rect_Screen.Height / 2;
							frmOpenAI.StartPosition = FormStartPosition.CenterScreen;
							frmOpenAI.Show();

							if (formName == "frmOpenAI_Explain_Code")
							{
								// The German text is the default; it is replaced by the
								// translation of OpenAI_Prompt_explain when a language file is
								// set.
								string sPrompt = "Erkläre mir den folgenden Code";
								if (!string.IsNullOrEmpty(settings.LanguageFile))
								{
									sPrompt = settings.Translate("OpenAI_Prompt_explain", "explain the given code");
								}

								// Wraps the code in a vba fence: the prompt, a colon and a
								// newline, then ```vba, a newline, the code, and ```. The closing
								// fence follows the code directly, with no newline in between.
								sPrompt = sPrompt + ": " + Environment.NewLine + _CodeMarkup + "vba" + Environment.NewLine + DataHandler.CString(context) +
												_CodeMarkup;

								// Sends the prompt immediately, so the user does not have to type
								// anything before the first answer arrives.
								frmOpenAI.StartProcessWithPrompt(sPrompt);
							}

						}
						else if (!settings.IsLicensed)
						{
							if (string.IsNullOrEmpty(settings.LanguageFile))
							{
								MessageBox.Show("Bitte hinterlegen Sie zuerst ihre Lizenz in den Einstellungen", settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
							else
							{
								MessageBox.Show(settings.Translate("Message_NotLicensed", "Please first enter your license in the settings"), settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
						}
						else if (string.IsNullOrEmpty(settings.OpenAIApiKey))
						{
							if (string.IsNullOrEmpty(settings.LanguageFile))
							{
								MessageBox.Show("Bitte hinterlegen Sie zuerst ihren OpenAI Api Key in den Einstellungen", settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
							else
							{
								MessageBox.Show(settings.Translate("Message_NoOpenAIApiKey", "Please first enter your OpenAI Api Key in the settings"), settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}
						}
						break;
					// Requires a license and a non-null context. Without a context nothing opens
					// and no message is shown. The license message here uses the two-argument
					// MessageBox.Show, so it appears without an icon.
					case "frmObjectProperties":

						if (settings.IsLicensed)
						{
							if (context != null)
							{
								frmObjectProperties frmObjectProperties = new frmObjectProperties(settings, context);
								frmObjectProperties.StartPosition = FormStartPosition.CenterScreen;
								frmObjectProperties.Icon = winIcon;
								frmObjectProperties.Show();
							}
						}
						else
						{
							if (string.IsNullOrEmpty(settings.LanguageFile))
							{
								MessageBox.Show("Bitte hinterlegen Sie zuerst ihre Lizenz in den Einstellungen", settings.AddInName);
							}
							else
							{
								MessageBox.Show(settings.Translate("Message_NotLicensed", "Please first enter your license in the settings"), settings.AddInName);
							}
						}
						break;
					case "frmProgramInfo":
						frmProgramInfo frmpgrinfo = new frmProgramInfo(settings);
						frmpgrinfo.StartPosition = FormStartPosition.CenterScreen;
						frmpgrinfo.Icon = winIcon;
						frmpgrinfo.Show();
						break;
					case "frmLanguageFile":
						// context is converted to text here and passed to the language-file form.
						frmLanguageFile frmLF = new frmLanguageFile(settings, DataHandler.CString(context));
						frmLF.Icon = winIcon;
						frmLF.Show();
						break;
					// Keeps a single code-completion window: if a form named frmCodeCompletion is
					// already open, it is activated instead of a second one being created.
					case "frmCodeCompletion":

						bool bstartProgressBar = true;
						// Only the exact text NoProgressBar hides the progress bar; a null context
						// or any other text shows it.
						if (context != null && DataHandler.CString(context) == "NoProgressBar")
						{
							bstartProgressBar = false;
						}


						frmCodeCompletion frmCC = null;

						// GetOpenForm looks the form up by its Form.Name in Application.OpenForms,
						// not by its title.
						Form frmF = GetOpenForm("frmCodeCompletion");
						if (frmF == null)
						{
							settings.LogEvent("Creating new form ...", false);
							frmCC = new frmCodeCompletion(settings);
							frmCC.StartPosition = FormStartPosition.CenterScreen;
							frmCC.Show();
						}
						else
						{
							settings.LogEvent("Loading present form ...", false);
							frmCC = (frmCodeCompletion)frmF;
							// Brings the existing window to the front through its handle.
							RoutinesWin32.Window.Activate(frmCC.Handle);
						}
						// Runs for both new and reused forms, so the visibility of the bar always
						// follows the current call.
						frmCC.SetProgressbarVisible(bstartProgressBar);

						break;
				}
			}
			catch (Exception ex)
			{
				settings.ShowError(ex);
			}
		}

		/// <summary>
		/// Puts a finished background answer into the completion form. When called from another
		/// thread, it reposts itself to the control's UI thread with BeginInvoke and returns at
		/// once, and the reposted call does the work. If the answer contains fences, only the code
		/// parts are kept and joined with newlines; otherwise the whole answer is shown. The task
		/// is stored as CurrentTask, which ReplaceCode reads later.
		/// </summary>
		public static void AssigneCodeToCompletionForm(frmCodeCompletion frmX, OpenAIBackgroundTask task, Setting settings, bool cancelProgressBar = true)
		{
			try
			{
				if (frmX.CodeControl.InvokeRequired)
				{
					settings.LogEvent("AssigneCodeToCompletionForm: " + task.ThreadId, true);
					MethodInvoker mi = new MethodInvoker(() => AssigneCodeToCompletionForm(frmX, task, settings, cancelProgressBar));
					frmX.CodeControl.BeginInvoke(mi);
				}
				else
				{
					// The control is made editable before its text is set.
					frmX.CodeControl.ReadOnly = false;
					string sCodePart = task.Answer;
					// An answer without any fence is shown unchanged.
					if (sCodePart.Contains(_CodeMarkup))
					{
						List<ParamString> lstResult = SplitCodeBlocks(sCodePart);
						string sCodePartNew = "";
						for (int i = 0; i < lstResult.Count; i++)
						{
							// Text parts between code blocks are dropped; only parts typed Code
							// are collected.
							if (lstResult[i].GetValue("TextType").ToString() == "Code")
							{
								if (!string.IsNullOrEmpty(sCodePartNew))
								{
									sCodePartNew = sCodePartNew + Environment.NewLine;
								}
								// Removes the language tag after the opening fence; for example, a
								// part ```vba, Dim x, ``` with Language vba becomes ```, Dim x,
								// ```.
								sCodePartNew = sCodePartNew + lstResult[i].GetValue("Text").ToString().Replace(_CodeMarkup + lstResult[i].GetValue("Language"), _CodeMarkup);
							}
						}
						// If no Code part was collected, for example when the answer holds a
						// single unmatched fence, the original answer is kept.
						if (!string.IsNullOrEmpty(sCodePartNew))
						{
							// The split keeps the fences inside each Code part; each part's
							// language tag (e.g. "vba" of "```vba") is dropped above. When the
							// result starts with a fence, its first line is dropped and all
							// remaining fences are removed.
							if (sCodePartNew.StartsWith(_CodeMarkup))
							{
								// Example: the single part ```, Dim x, ``` loses its first line,
								// leaving Dim x and a closing fence, and that fence is then
								// removed.
								sCodePartNew = ZallaFen.StringUtilities.RemoveFirstLines(sCodePartNew, 1).Replace(_CodeMarkup, "");
							}
							sCodePart = sCodePartNew;
						}
					}
					frmX.CodeControl.Text = sCodePart;
					// Stored so that ReplaceCode can read the module name and line range this
					// answer belongs to.
					frmX.CurrentTask = task;
					// Passing false keeps the progress bar visible, for callers that expect more
					// output to follow.
					if (cancelProgressBar)
					{
						frmX.SetProgressbarVisible(false);
					}
				}
			}
			catch (Exception ex)
			{
				settings.ShowError(ex);
			}



		}

		/// <summary>
		/// String variant of the task overload, with the same thread handling and the same
		/// code-part extraction. It leaves CurrentTask untouched, so ReplaceCode still uses the
		/// selection of the last task that was assigned.
		/// </summary>
		public static void AssigneCodeToCompletionForm(frmCodeCompletion frmX, string code, Setting settings, bool cancelProgressBar = true)
		{
			try
			{
				if (frmX.CodeControl.InvokeRequired)
				{
					MethodInvoker mi = new MethodInvoker(() => AssigneCodeToCompletionForm(frmX, code, settings, cancelProgressBar));
					frmX.CodeControl.BeginInvoke(mi);
				}
				else
				{
					frmX.CodeControl.ReadOnly = false;
					if (code.Contains(_CodeMarkup))
					{
						List<ParamString> lstResult = SplitCodeBlocks(code);
						string sCodePartNew = "";
						for (int i = 0; i < lstResult.Count; i++)
						{
							if (lstResult[i].GetValue("TextType").ToString() == "Code")
							{
								if (!string.IsNullOrEmpty(sCodePartNew))
								{
									sCodePartNew = sCodePartNew + Environment.NewLine;
								}
								sCodePartNew = sCodePartNew + lstResult[i].GetValue("Text").ToString().Replace(_CodeMarkup + lstResult[i].GetValue("Language"), _CodeMarkup);
							}
						}
						if (!string.IsNullOrEmpty(sCodePartNew))
						{
							if (sCodePartNew.StartsWith(_CodeMarkup))
							{
								sCodePartNew = ZallaFen.StringUtilities.RemoveFirstLines(sCodePartNew, 1).Replace(_CodeMarkup, "");
							}
							code = sCodePartNew;
						}
					}
					frmX.CodeControl.Text = code;
					if (cancelProgressBar)
					{
						frmX.SetProgressbarVisible(false);
					}
				}
			}
			catch (Exception ex)
			{
				settings.ShowError(ex);
			}



		}

		/// <summary>
		/// Appends a chunk to the code control instead of replacing its text. Calls reposted with
		/// BeginInvoke run on the UI thread in the order they were posted, so repeated calls build
		/// the text up in sequence.
		/// </summary>
		public static void AddCodeToCompletionForm(frmCodeCompletion frmX, string codePart, Setting settings, bool cancelProgressBar = true)
		{
			try
			{
				if (frmX.CodeControl.InvokeRequired)
				{
					MethodInvoker mi = new MethodInvoker(() => AddCodeToCompletionForm(frmX, codePart, settings, cancelProgressBar));
					frmX.CodeControl.BeginInvoke(mi);
				}
				else
				{
					frmX.CodeControl.ReadOnly = false;
					frmX.CodeControl.AddText(codePart);

					if (cancelProgressBar)
					{
						frmX.SetProgressbarVisible(false);
					}
				}
			}
			catch (Exception ex)
			{
				settings.ShowError(ex);
			}

		}


		/// <summary>
		/// Writes the form's code back into the VBA module by deleting the selection's lines from
		/// StartLine to EndLine and inserting the new text at StartLine. Nothing is written unless
		/// the active code pane shows the same module the selection came from. CurrentTask must
		/// already be set, as AssigneCodeToCompletionForm with a task does.
		/// </summary>
		public static void ReplaceCode(frmCodeCompletion frmX, Setting settings, bool closeWindow = true)
		{
			try
			{
				if (frmX.CodeControl.InvokeRequired)
				{
					settings.LogEvent("ReplaceCode", true);
					MethodInvoker mi = new MethodInvoker(() => ReplaceCode(frmX, settings, closeWindow));
					frmX.CodeControl.BeginInvoke(mi);
				}
				else
				{
					if (!string.IsNullOrEmpty(frmX.CodeControl.Text))
					{
						string sCode_New = frmX.CodeControl.Text;
						// Returns without closing the window when the task carries no selection.
						if (string.IsNullOrEmpty(sCode_New) || frmX.CurrentTask.CurrentSelection == null)
						{
							return;
						}
						//Den gesamten Codeblock ersetzen
						if (settings.WordApplication.VBE.ActiveCodePane != null && settings.WordApplication.VBE.ActiveCodePane.CodeModule.Name == frmX.CurrentTask.CurrentSelection.Modulename)
						{
							int iL_Start = frmX.CurrentTask.CurrentSelection.StartLine;
							// The deleted block spans StartLine to EndLine (1-based, inclusive), e.g.
							// StartLine 10 and EndLine 14 delete 5 lines from line 10; the new code
							// goes in at StartLine.
							int iLinesToReplace = frmX.CurrentTask.CurrentSelection.EndLine - frmX.CurrentTask.CurrentSelection.StartLine + 1;
							settings.LogEvent("Replacing Code Lines " + iL_Start + "(" + iLinesToReplace + ")", false);

							// Deleting has to come before inserting. If the new lines were
							// inserted first, the old block would shift down and the delete would
							// remove new code instead.
							settings.WordApplication.VBE.ActiveCodePane.CodeModule.DeleteLines(iL_Start, iLinesToReplace);

							// The split is used only to count lines for the log; InsertLines
							// receives the whole text, which may span several lines.
							string[] arrNewLines = ZallaFen.StringUtilities.SplitInLines(sCode_New);

							settings.LogEvent("Inserting new Code Lines " + iL_Start + "(" + arrNewLines.Length + ")", false);

							settings.WordApplication.VBE.ActiveCodePane.CodeModule.InsertLines(frmX.CurrentTask.CurrentSelection.StartLine, sCode_New);

						}
						// The window is closed even when the module check failed and nothing was
						// written.
						if (closeWindow)
						{
							frmX.Close();
						}
					}
				}
			}
			catch (Exception ex)
			{
				settings.ShowError(ex);
			}
		}



		#region Codeblöcke finden

		/// <summary>
		/// Finds fenced blocks with a lazy match that runs from one fence to the next, so ```a``` x
		/// ```b``` gives two matches instead of one spanning both. [\w\W] also matches newlines. A
		/// fence without a partner produces no match.
		/// </summary>
		public static MatchCollection CheckCodeBlocks(string sMessageText)
		{
			string sPattern = @"```[\w\W]*?```";
			return Regex.Matches(sMessageText, sPattern);
		}

		/// <summary>
		/// Cuts a text into ordered parts, each a ParamString with a TextType of Text or Code plus
		/// the Text itself. Code parts keep their fences and carry a Language, which is the first
		/// line with the fences removed. Example: Hi ```vba, X, ``` bye gives Text "Hi ", then Code
		/// with Language vba, then Text " bye". Text without any block gives an empty list, not one
		/// Text part.
		/// </summary>
		public static List<ParamString> SplitCodeBlocks(string code)
		{
			List<ParamString> lstCodeBlocks = new List<ParamString>();
			MatchCollection results = CheckCodeBlocks(code);

			int itext_start = 0;
			int itext_end = 0;
			for (int i = 0; i < results.Count; i++)
			{

				itext_start = results[i].Index;

				// Text before the first block is added only when that block does not start at
				// index 0.
				if (i == 0)
				{
					if (itext_start > 0)
					{
						//Vorher Textstelle vorhanden
						lstCodeBlocks.Add(new ParamString("TextType=Text|Text=" + code.Substring(0, itext_start)));
					}
				}
				else
				{
					//Textstelle zwischen zwei Codeblöcken
					itext_end = results[i - 1].Index + results[i - 1].Length;
					// Takes the gap from the end of the previous match to the start of this one;
					// two adjacent blocks produce an empty Text part between them.
					lstCodeBlocks.Add(new ParamString("TextType=Text|Text=" + code.Substring(itext_end, itext_start - itext_end)));
				}

				//Code Teil einfügen
				lstCodeBlocks.Add(new ParamString("TextType=Code|Text=" + results[i].Value + "|Language=" + ZallaFen.StringUtilities.SplitInLines(results[i].Value)[0].Replace(_CodeMarkup, "")));

				// After the last block, any remaining trailing text is added as a final Text part.
				if (i == results.Count - 1)
				{
					//Nachher Textstelle vorhanden
					itext_start = results[i].Index + results[i].Value.Length;
					if (itext_start < code.Length)
					{
						lstCodeBlocks.Add(new ParamString("TextType=Text|Text=" + code.Substring(itext_start)));
					}
				}
			}
			return lstCodeBlocks;
		}



		#endregion


		/// <summary>
		/// Sends the procedure at the VBE cursor, together with the VBACodeCompletion prompt, to a
		/// background task and returns without waiting for the answer. Nothing is sent when the
		/// cursor position, its procedure or its code cannot be found. The task gets the tag
		/// CodeCompletion, the code selection, and the setting that controls whether code context
		/// is used.
		/// </summary>
		public static void StartOpenAIBackgroundProcess(Setting _settings)
		{
			try
			{
				string code = "";
				ZallaFen.VBE.VBECodeSelection codeSelection = null;
				//Am Curser des Codefensters 
				ZallaFen.VBE.VBECodePosition position = ZallaFen.NetOfficeHelpers.GetCode_Position(_settings);

				//In welcher Function sind wir
				if (position != null)
				{
					codeSelection = ZallaFen.NetOfficeHelpers.GetCode_Context(_settings, position, true);
				}


				//Den aktuellen Code herausfinden
				if (codeSelection != null)
				{
					code = codeSelection.Code;
				}

				if (!string.IsNullOrEmpty(code))
				{
					//Prompt zusammenstellen
					string sPrompt = BelmeTo.OpenAIHelpers.Prompts["VBACodeCompletion"];
					if (!string.IsNullOrEmpty(_settings.LanguageFile))
					{
						sPrompt = _settings.Translate("OpenAI_Prompt_complete", sPrompt);
					}

					//First just get the selected code as context
					if (!string.IsNullOrEmpty(sPrompt))
					{
						// The prompt and the code are joined with one space. The returned task is
						// not used further in this method.
						BelmeTo.OpenAIBackgroundTask newTask = _settings.GetOpenAICompletitionTaskBackground(sPrompt + " " + code, "CodeCompletion", codeSelection, _settings.OpenAI_UseCodeContext, "");
					}
				}
			}
			catch (Exception ex)
			{
				_settings.ShowError(ex);
			}

		}

		/// <summary>
		/// Follows the same flow as StartOpenAIBackgroundProcess, but uses the VBACodeOptimization
		/// prompt and the translation key OpenAI_Prompt_optimize_code. The task still carries the
		/// CodeCompletion tag.
		/// </summary>
		public static void StartOpenAIOptimizeBackgroundProcess(Setting _settings)
		{
			try
			{
				string code = "";
				ZallaFen.VBE.VBECodeSelection codeSelection = null;
				//Am Curser des Codefensters 
				ZallaFen.VBE.VBECodePosition position = ZallaFen.NetOfficeHelpers.GetCode_Position(_settings);

				//In welcher Function sind wir
				if (position != null)
				{
					codeSelection = ZallaFen.NetOfficeHelpers.GetCode_Context(_settings, position, true);
				}


				//Den aktuellen Code herausfinden
				if (codeSelection != null)
				{
					code = codeSelection.Code;
				}

				if (!string.IsNullOrEmpty(code))
				{
					//Prompt zusammenstellen
					string sPrompt = BelmeTo.OpenAIHelpers.Prompts["VBACodeOptimization"];
					if (!string.IsNullOrEmpty(_settings.LanguageFile))
					{
						sPrompt = _settings.Translate("OpenAI_Prompt_optimize_code", sPrompt);
					}

					//First just get the selected code as context
					if (!string.IsNullOrEmpty(sPrompt))
					{
						BelmeTo.OpenAIBackgroundTask newTask = _settings.GetOpenAICompletitionTaskBackground(sPrompt + " " + code, "CodeCompletion", codeSelection, _settings.OpenAI_UseCodeContext, "");
					}
				}
			}
			catch (Exception ex)
			{
				_settings.ShowError(ex);
			}

		}

		/// <summary>
		/// Follows the same flow as StartOpenAIBackgroundProcess, but uses the VBACodeAddComments
		/// prompt and the translation key OpenAI_Prompt_add_comments, again with the CodeCompletion
		/// tag.
		/// </summary>
		public static void StartOpenAIAddCommentsBackgroundProcess(Setting _settings)
		{
			try
			{
				string code = "";
				ZallaFen.VBE.VBECodeSelection codeSelection = null;
				//Am Curser des Codefensters 
				ZallaFen.VBE.VBECodePosition position = ZallaFen.NetOfficeHelpers.GetCode_Position(_settings);

				//In welcher Function sind wir
				if (position != null)
				{
					codeSelection = ZallaFen.NetOfficeHelpers.GetCode_Context(_settings, position, true);
				}

				//Den aktuellen Code herausfinden
				if (codeSelection != null)
				{
					code = codeSelection.Code;
				}

				if (!string.IsNullOrEmpty(code))
				{
					//Prompt zusammenstellen
					string sPrompt = BelmeTo.OpenAIHelpers.Prompts["VBACodeAddComments"];
					if (!string.IsNullOrEmpty(_settings.LanguageFile))
					{
						sPrompt = _settings.Translate("OpenAI_Prompt_add_comments", sPrompt);
					}

					//First just get the selected code as context
					if (!string.IsNullOrEmpty(sPrompt))
					{
						BelmeTo.OpenAIBackgroundTask newTask = _settings.GetOpenAICompletitionTaskBackground(sPrompt + " " + code, "CodeCompletion", codeSelection, _settings.OpenAI_UseCodeContext, "");
					}
				}
			}
			catch (Exception ex)
			{
				_settings.ShowError(ex);
			}

		}


		/// <summary>
		/// Shows the add-in's input box modally and returns its Result once the box closes. The
		/// caption is set only when one is given. Result is read before Dispose, so the value is
		/// captured before the form is released.
		/// </summary>
		public static string GetValueFromInputBox(string prompt, Setting _settings, string caption = "")
		{
			string resultvalue = "";
			frmInputBoxAddIn mybox = new frmInputBoxAddIn(_settings);
			mybox.Prompt = prompt;
			if (!string.IsNullOrEmpty(caption))
			{
				mybox.Caption = caption;
			}

			mybox.ShowDialog();
			resultvalue = mybox.Result;
			mybox.Dispose();

			return resultvalue;

		}




		#region CodeContext

		/// <summary>
		/// Get the code of all procedures called in the current selection or named in its comments
		/// </summary>
		/// <param name="codeSelection">Current code selection (including code module and selected code)</param>
		/// <returns>Called code from the selection as string</returns>
		public static string GetCode_ContextFromSelection(Setting _settings, ZallaFen.VBE.VBECodeSelection codeSelection)
		{
			// Forwards the selection's code and module name to the string overload; codeSelection
			// itself is dereferenced here and must not be null.
			return GetCode_ContextFromSelection(_settings, codeSelection.Code, codeSelection.Modulename);
		}


		/// <summary>
		/// Get the code of all procedures called in the current selection or named in its comments
		/// </summary>
		/// <param name="_vbaCode">Current code selection</param>
		/// <param name="_moduleName">Name of the current VBA Module</param>
		/// <returns>Called code from the selection as string</returns>
		public static string GetCode_ContextFromSelection(Setting _settings, string _vbaCode, string _moduleName = "")
		{
			string resultCode = "";
			try
			{
				// Returns empty text when the VBE environment is missing or not loaded, because
				// both the mapping table and the module dictionary come from it.
				if (_settings.VBEEnvironment != null && _settings.VBEEnvironment.IsLoaded)
				{
					ZallaFen.VBE.VBECodeProcedureSignature psig = ZallaFen.VBE.VBECodeAnalyzer.ExtractFunctionSignature(_vbaCode);

					List<ZallaFen.VBE.VBEParameter> vars = ZallaFen.VBE.VBECodeAnalyzer.ExtractVariables(_vbaCode);
					List<ZallaFen.VBE.VBECallFunction> methodCalls = ZallaFen.VBE.VBECodeAnalyzer.ExtractFunctionCalls(_vbaCode, psig, vars);

					string sWherefilter = "";
					string sModulenname = "";
					for (int i = 0; i < methodCalls.Count; i++)
					{
						sModulenname = "";
						// Builds a filter that matches the called procedure in the current module,
						// or a public procedure in any other module; see GetWhere_MappingTable.
						sWherefilter = GetWhere_MappingTable(methodCalls[i].FunctionName, _moduleName);

						DataRow[] result = _settings.VBEEnvironment.MappingTable.Select(sWherefilter);
						// Ausgabe der gefundenen Werte
						if (result.Length > 0)
						{
							// Only the first matching row is used to name the module, and that
							// name is then looked up in the Modules dictionary.
							sModulenname = DataHandler.CString(result[0]["ModuleName"]);

							ZallaFen.VBE.VBECodeModule tmpmodule = null;
							if (_settings.VBEEnvironment.Modules.TryGetValue(sModulenname, out tmpmodule))
							{
								ZallaFen.VBE.VBECodeProcedure tmpcp = tmpmodule.GetProcedure(methodCalls[i].FunctionName);
								if (tmpcp != null)
								{
									if (!string.IsNullOrEmpty(resultCode))
									{
										resultCode = resultCode + Environment.NewLine;
									}
									// No list of names already added is kept, so a procedure
									// called twice has its code appended twice, separated by
									// newlines.
									resultCode = resultCode + tmpcp.ProcCode;
								}
							}
						}
					}

					//Now get all Comments too
					List<string> comments = ZallaFen.VBE.VBECodeAnalyzer.ExtractComments(_vbaCode);
					for (int i = 0; i < comments.Count; i++)
					{
						// Each space-separated word of each comment is tried as a procedure name
						// after quotes, commas, semicolons and parentheses are stripped; for
						// example, the comment ' uses Helper() gives the words uses and Helper.
						string[] scomments = comments[i].Split(' ');
						for (int j = 0; j < scomments.Length; j++)
						{
							sModulenname = "";
							string sCommenttag = scomments[j].Replace("'", "").Replace(",", "").Replace(";", "").Replace("(", "").Replace(")", "").Trim();
							// A word that matches no procedure returns no rows and is skipped. A
							// word naming a procedure that was already added through a call
							// appends its code again.
							sWherefilter = GetWhere_MappingTable(sCommenttag, _moduleName);

							DataRow[] result = _settings.VBEEnvironment.MappingTable.Select(sWherefilter);
							// Ausgabe der gefundenen Werte
							if (result.Length > 0)
							{
								sModulenname = DataHandler.CString(result[0]["ModuleName"]);

								ZallaFen.VBE.VBECodeModule tmpmodule = null;
								if (_settings.VBEEnvironment.Modules.TryGetValue(sModulenname, out tmpmodule))
								{
									ZallaFen.VBE.VBECodeProcedure tmpcp = tmpmodule.GetProcedure(sCommenttag);
									if (tmpcp != null)
									{
										if (!string.IsNullOrEmpty(resultCode))
										{
											resultCode = resultCode + Environment.NewLine;
										}
										resultCode = resultCode + tmpcp.ProcCode;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				_settings.ShowError(ex);
			}
			return resultCode;
		}


		/// <summary>
		/// Builds a DataTable.Select filter for a procedure name. Single quotes are doubled, so a'b
		/// stays inside its literal, and a null name becomes empty text. Example: Run with module
		/// Main gives (ProcedureName = 'Run' AND ModuleName = 'Main') OR (ProcedureName = 'Run' AND
		/// ModuleName &lt;&gt; 'Main' AND IsPublic = 1); without a module name, only public
		/// procedures match.
		/// </summary>
		public static string GetWhere_MappingTable(string _procName, string _moduleName = "")
		{
			string result = "";
			string procName = (_procName ?? "").Replace("'", "''");
			if (!string.IsNullOrEmpty(_moduleName))
			{
				string moduleName = _moduleName.Replace("'", "''");
				result = "(ProcedureName = '" + procName + "' AND ModuleName = '" + moduleName + "') OR (ProcedureName = '" + procName + "' AND ModuleName <> '" + moduleName + "' AND IsPublic = 1)";
			}
			else
			{
				result = "(ProcedureName = '" + procName + "' AND IsPublic = 1)";
			}
			return result;
		}

		#endregion




		/// <summary>
		/// UnRegister all registered Hotkeys
		/// </summary>
		public static void UnRegisterAllHotkeys(Setting _settings, bool logError = true)
		{
			// Uses the hotkey list and the command bar button list kept in the settings.
			UnRegisterAllHotkeys(_settings, _settings.HotKeyList, _settings.CommandBarButtonList, logError);
		}

		/// <summary>
		/// UnRegister Registered Hotkeys
		/// </summary>
		public static void UnRegisterAllHotkeys(Setting _settings, List<ZallaFen.HotKey> lstHotKeys, List<CommandBarButton> lstButtons, bool logError = true)
		{
			try
			{
				// An exception ends the loop, so hotkeys after the failing one stay registered.
				// With logError set to false, the exception is swallowed without any record.
				for (int i = 0; i < lstHotKeys.Count; i++)
				{
					// A HotKeyId of 0 marks a hotkey that is not registered, so only registered
					// hotkeys are unregistered; RegisterAllHotkeys uses the opposite test.
					if (lstHotKeys[i].HotKeyId != 0)
					{
						lstHotKeys[i].Unregister();
						// Only hotkeys with a ButtonTag affect a command bar button, which is
						// found by that tag in lstButtons.
						if (!string.IsNullOrEmpty(lstHotKeys[i].ButtonTag))
						{
							ZallaFen.NetOfficeHelpers.RemoveHotKey(_settings, ZallaFen.NetOfficeHelpers.FindButtonByTag(_settings, lstButtons, lstHotKeys[i].ButtonTag));
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (logError)
				{
					StoreLastError(ex, _settings, "UnRegisterAllHotkeys");
				}
			}
		}

		/// <summary>
		/// Register all Hotkeys
		/// </summary>
		public static void RegisterAllHotkeys(Setting _settings)
		{
			RegisterAllHotkeys(_settings, _settings.HotKeyList, _settings.CommandBarButtonList);
		}

		/// <summary>
		/// Register Hotkeys
		/// </summary>
		public static void RegisterAllHotkeys(Setting _settings, List<ZallaFen.HotKey> lstHotKeys, List<CommandBarButton> lstButtons)
		{
			try
			{
				for (int i = 0; i < lstHotKeys.Count; i++)
				{
					// Registers only hotkeys whose HotKeyId is still 0, so calling this twice does
					// not register anything a second time.
					if (lstHotKeys[i].HotKeyId == 0)
					{
						lstHotKeys[i].Register();
						if (!string.IsNullOrEmpty(lstHotKeys[i].ButtonTag))
						{
							ZallaFen.NetOfficeHelpers.AssignHotKey(_settings, ZallaFen.NetOfficeHelpers.FindButtonByTag(_settings, lstButtons, lstHotKeys[i].ButtonTag), lstHotKeys[i]);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An exception ends the loop and is written to the log and the registry; hotkeys
				// after the failing one stay unregistered.
				StoreLastError(ex, _settings, "RegisterAllHotkeys");
			}
		}

		/// <summary>
		/// Is a form already open
		/// </summary>
		/// <param name="sFormName">Form Name to check</param>
		/// <returns>true if the form is open</returns>
		public static bool IsFormOpen(string sFormName)
		{
			bool result = false;

			FormCollection fc = Application.OpenForms;

			for (int i = 0; i < fc.Count; i++)
			{
				// Compares Form.Name, not the window title, and stops at the first match.
				if (fc[i].Name == sFormName)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Gets an open form by its name or null if not found
		/// </summary>
		public static Form GetOpenForm(string sFormName)
		{
			Form result = null;

			FormCollection fc = Application.OpenForms;

			for (int i = 0; i < fc.Count; i++)
			{
				// Uses the same scan as IsFormOpen but returns the form itself; when several forms
				// share a name, the first one in Application.OpenForms is returned.
				if (fc[i].Name == sFormName)
				{
					result = fc[i];
					break;
				}
			}
			return result;
		}


		/// <summary>
		/// Imports each entry, read from its FileName and Code values, as a module and adds one
		/// report line per file, separated by newlines.
		/// </summary>
		public static void ImportVBAClasses(Setting _settings, List<ParamString> _lstFiles)
		{
			string resultText = "";
			try
			{

				for (int i = 0; i < _lstFiles.Count; i++)
				{
					string file = DataHandler.CString(_lstFiles[i].GetValue("FileName"));
					string vbCode = DataHandler.CString(_lstFiles[i].GetValue("Code"));
					if (!string.IsNullOrEmpty(resultText))
					{
						resultText = resultText + Environment.NewLine;
					}
					if (ZallaFen.NetOfficeHelpers.ImportModuleFromString(_settings, file, vbCode))
					{
						resultText = resultText + file + " successfully imported.";
					}
					else
					{
						resultText = resultText + file + " error on import.";
					}
				}
			}
			catch (Exception ex)
			{
				// On an exception, the report built so far becomes the message of the exception
				// that is shown, with the original exception as its inner exception.
				_settings.ShowError(new Exception(resultText, ex));
			}
		}



		#region Reformulieren i.A.w.

		/// <summary>
		/// Method to to a task on the currently selected text
		/// </summary>
		/// <param name="sMethod">Method to do</param>
		/// <param name="_settings">Curent settings</param>
		/// <param name="sCustomPrompt">Custom prompt to work with the lected text</param>
		public static void DoOpenAITextAction(string sMethod, Setting _settings, string sCustomPrompt = "")
		{
			try
			{
				// The license is tested before the API key, so only one message ever appears.
				if (!_settings.IsLicensed)
				{
					if (string.IsNullOrEmpty(_settings.LanguageFile))
					{
						MessageBox.Show("Bitte hinterlegen Sie zuerst ihre Lizenz in den Einstellungen", _settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else
					{
						MessageBox.Show(_settings.Translate("Message_NotLicensed", "Please first enter your license in the settings"), _settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					return;
				}

				if (string.IsNullOrEmpty(_settings.OpenAIApiKey))
				{
					if (string.IsNullOrEmpty(_settings.LanguageFile))
					{
						MessageBox.Show("Bitte hinterlegen Sie zuerst ihren OpenAI Api Key in den Einstellungen", _settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else
					{
						MessageBox.Show(_settings.Translate("Message_NoOpenAIApiKey", "Please first enter your OpenAI Api Key in the settings"), _settings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					return;
				}
				// Works on the current Word selection; when there is no selection, nothing
				// happens.
				NetOffice.WordApi.Selection selectedText = ZallaFen.NetOfficeHelpers.ActiveSelection(_settings);

				if ((selectedText != null))
				{
					string sSelectedText = selectedText.Text;
					// A selection that is empty or holds only blank lines falls back to the whole
					// document. The document text becomes the input, and the selection is widened
					// to the whole story so the answer replaces all of it.
					if (String.IsNullOrEmpty(sSelectedText) || string.IsNullOrEmpty(ZallaFen.StringUtilities.RemoveEmptyLines(sSelectedText, false).Trim()))
					{
						//Using the active document as whole content
						sSelectedText = ZallaFen.NetOfficeHelpers.ActiveDocumentText(_settings);
						selectedText.WholeStory();
					}

					if (!String.IsNullOrEmpty(sSelectedText))
					{
						string sInitialPrompt = sSelectedText;

						// Without a custom prompt, the method's preset is placed directly in front
						// of the text with no separator, so sMethod must be a key of
						// OpenAIHelpers.Prompts.
						string sPrompt = "";

						//Languages handled as custom prompt
						if (string.IsNullOrEmpty(sCustomPrompt))
						{
							//If International handle this
							if (string.IsNullOrEmpty(_settings.LanguageFile))
							{
								sPrompt = OpenAIHelpers.Prompts[sMethod] + sInitialPrompt;
							}
							else
							{
								sPrompt = _settings.Translate("OpenAI_Prompt_" + sMethod, OpenAIHelpers.Prompts[sMethod]) + sInitialPrompt;
							}
						}
						else
						{
							// Adds a separator to custom prompts: Summarize becomes "Summarize:
							// text", while Summarize: gets only a space and also gives "Summarize:
							// text".
							sPrompt = sCustomPrompt + (sCustomPrompt.TrimEnd().EndsWith(":") ? " " : ": ") + sInitialPrompt;
						}

						// Streaming is used when it is enabled and the code engine's name does not
						// start with o1; otherwise a blocking call is made.
						if (_settings.OpenAIStreamResults && !_settings.OpenAIDefaultCodeEngine.StartsWith("o1"))
						{
							// A new GUID is passed along with the prompt when streaming starts.
							string sGUID = Guid.NewGuid().ToString();

							OpenAIBackgroundTask newTask = new OpenAIBackgroundTask(_settings);
							newTask.Client.Engine = _settings.OpenAIDefaultCodeEngine;
							newTask.Client.N = 1;
							newTask.Client.UseStream = true;
							StreamingContext streamContext = new StreamingContext();
							streamContext.Setting = _settings;
							// The selection and its original text are stored in the context, which
							// both event handlers read back from the task.
							streamContext.CurrentSelection = selectedText;
							streamContext.InitialSelectionText = selectedText.Text;

							newTask.CurrentContext = streamContext;
							// Word's InsertAfter expands the selection to cover the inserted text.
							// The selection therefore grows with the marker and with each chunk,
							// and the finished handler replaces the input, the marker and all
							// chunks with the full answer.
							selectedText.InsertAfter(" ==> ");

							// Both handlers are attached before the stream starts, so no early
							// chunk is missed.
							newTask.OpenAIBackgroundTaskChunk_Recieved += newTask_OpenAIBackgroundTaskChunk_Recieved;
							newTask.OpenAIBackgroundTaskStreaming_Finished += newTask_OpenAIBackgroundTaskStreaming_Finished;

							newTask.StartOpenAICompletitionStreamBackground(sPrompt, sGUID);
						}
						else
						{
							// Blocking call; the result is cleaned up before it replaces the
							// selection.
							string sAIResult = _settings.GetOpenAICompletitionTask(sPrompt);
							if (!string.IsNullOrEmpty(sAIResult))
							{
								sAIResult = sAIResult.Trim();
								//If text stats with ":" remove it!
								if (sAIResult.StartsWith(":"))
								{
									// Example: ": Hello" becomes " Hello", because the space left
									// after the colon is not trimmed again.
									sAIResult = sAIResult.Substring(1);
								}
								//Remove empty lines at the beginning
								while (sAIResult.StartsWith("\n"))
								{
									sAIResult = sAIResult.Substring(1);
								}

								//..and for VBA irgendwelche containierten chars löschen
								sAIResult = String.Join(Environment.NewLine, ZallaFen.StringUtilities.SplitInLines(sAIResult));

								_settings.LogEvent("OpenAI Response: " + sAIResult, true);

								string sReplacedTextFully = sAIResult;
								if (selectedText != null)
								{
									// selectedText is the selection that was the input, or the whole
									// story when nothing usable was selected; either way
									// sInitialPrompt equals sSelectedText, so the Replace yields
									// sAIResult.
									sReplacedTextFully = sInitialPrompt.Replace(sSelectedText, sAIResult);
									selectedText.Text = sReplacedTextFully;

								}
								else
								{
									_settings.WordApplication.ActiveDocument.Content.Text = sAIResult;
								}
							}
						}
					}
				}

			}
			catch (Exception ex)
			{
				_settings.ShowError(ex);
			}
		}

		private static void newTask_OpenAIBackgroundTaskStreaming_Finished(object sender, OpenAIBackgroundStreamTaskEventArgs e)
		{
			OpenAIBackgroundTask task = (OpenAIBackgroundTask)sender;
			StreamingContext context = (StreamingContext)task.CurrentContext;

			try
			{
				// Only the first answer of the processor is written into the document.
				string sPostText = e.Processor.Answers[0];

				NetOffice.WordApi.Selection curSelection = context.CurrentSelection;


				// Screen updating is switched off while the answer is written and the markers are
				// turned into bold, then switched back on, also when anything throws before that.
				curSelection.Application.ScreenUpdating = false;
				// Replaces the input, the marker and the streamed chunks with the complete answer.
				curSelection.Text = sPostText;
				// The triple pass must run first. Example: the double pattern would match **a**
				// inside ***a***, leaving *a*; running the triple pass first turns it into a bold,
				// larger a.
				FormatTextInSelection(curSelection, @"\*\*\*[!\*]*\*\*\*", "***");
				FormatTextInSelection(curSelection, @"\*\*[!\*]*\*\*", "**");
				curSelection.Application.ScreenUpdating = true;
			}
			catch (Exception ex)
			{
				context.Setting.WordApplication.ScreenUpdating = true;
				context.Setting.ShowError(ex);
			}
		}

		private static void newTask_OpenAIBackgroundTaskChunk_Recieved(object sender, OpenAIBackgroundStreamTaskEventArgs e)
		{
			OpenAIBackgroundTask task = (OpenAIBackgroundTask)sender;
			StreamingContext context = (StreamingContext)task.CurrentContext;

			try
			{
				// Runs once per streamed chunk and appends it, and the selection then grows to
				// include that chunk.
				context.CurrentSelection.InsertAfter(e.Processor.CurrentChunk);
			}
			catch (Exception ex)
			{
				context.Setting.ShowError(ex);
			}
		}

		/// <summary>
		/// Kontrolliert die Zeichenfolge, um nur sendbare Symbole zu ermöglichen. 
		/// </summary>
		/// <param name="message">Zeichenfolge zu kontrollieren</param>
		/// <returns>Zeichenfolgen, die nur sendbare Symbole enthällt.</returns>
		public static string PrepareMessage(string message)
		{
			string result = "";

			if (!string.IsNullOrEmpty(message))
			{
				// Sentences that repeat, split at '.', are passed to ReplacePhrases with an empty
				// replacement. Lines are then handled the same way, so the second pass works on
				// the output of the first.
				string[] repeatingSentences = ZallaFen.StringUtilities.FindRepeatingSentences(message, ".");
				if (repeatingSentences.Length > 0)
				{
					result = ZallaFen.StringUtilities.ReplacePhrases(message, repeatingSentences, "");
				}
				else
				{
					result = message;
				}

				repeatingSentences = ZallaFen.StringUtilities.FindRepeatingSentences(result, Environment.NewLine);
				if (repeatingSentences.Length > 0)
				{
					result = ZallaFen.StringUtilities.ReplacePhrases(result, repeatingSentences, "");
				}

				// Removes empty lines, drops double quotes, turns colons and vertical tabs into
				// spaces, and turns doubled backslashes into single ones. Example: a: "b" loses
				// its quotes, its colon becomes a space, and the double space collapses, giving a
				// b.
				result = ZallaFen.StringUtilities.RemoveEmptyLines(result, true).Replace("\"", "").Replace(":", " ").Replace("\v", " ").Replace("&nbsp", " ").Replace("NBSP", " ").Replace("nbsp", " ").Replace("&amp;nbsp;", " ").Replace("  ", " ").Replace(" ", " ").Replace(@"\\", @"\");
			}

			return result;
		}


		/// <summary>
		/// Puts the disclaimer in front of the code when a disclaimer is given, followed by a
		/// newline; with an empty disclaimer, the code is returned unchanged.
		/// </summary>
		public static string AddDisclaimerInformation(string sDisclaimerInfo, string sCode, Setting _settings)
		{
			string result = "";

			if (!string.IsNullOrEmpty(sDisclaimerInfo))
			{
				// The build text is the add-in name, the edition and today's date in short form.
				// Fill brings it to width 73 with spaces, and a closing asterisk is appended
				// before it replaces {BuildInformation}.
				string addinCaption = _settings.AddInName + " (Standard Edition) built " + DateTime.Today.ToShortDateString();
				addinCaption = ZallaFen.StringUtilities.Fill(addinCaption, 73, ' ') + "*";

				sDisclaimerInfo = sDisclaimerInfo.Replace("{BuildInformation}", addinCaption);

				result = result + sDisclaimerInfo + Environment.NewLine;
			}

			result = result + sCode;


			return result;
		}

		#endregion

		/// <summary>
		/// Uses Word's wildcard Find rather than .NET regex, so [!\*] means any character except an
		/// asterisk. Each Execute moves the selection to the next hit. wdFindContinue wraps the
		/// search around the document, and the loop ends when Execute finds no further hit. Each
		/// handled hit loses its markers, so it no longer matches.
		/// </summary>
		public static void FormatTextInSelection(NetOffice.WordApi.Selection selection, string marker, string realMarker)
		{

			var find = selection.Find;
			find.ClearFormatting();

			find.Text = marker;
			find.Forward = true;
			find.Wrap = NetOffice.WordApi.Enums.WdFindWrap.wdFindContinue;
			find.MatchWildcards = true;

			var replace = find.Replacement;
			replace.ClearFormatting();

			while (find.Execute())
			{
				var textSelection = selection.Range;
				var text = textSelection.Text;

				// Only hits that begin and end with the real marker are changed; any other hit is
				// left as it is.
				if (text.StartsWith(realMarker) && text.EndsWith(realMarker))
				{
					// Example: **Hi** with the marker ** has length 6, so Substring(2, 2) gives
					// Hi.
					var newText = text.Substring(realMarker.Length, text.Length - realMarker.Length * 2);
					textSelection.Text = newText;
					textSelection.Font.Bold = 1;
					// Only the three-asterisk pass gets a larger font; the real markers are "***"
					// and "**", so length > 2 means "***".
					if (realMarker.Length > 2)
					{
						textSelection.Font.Size += 1;
					}
				}
			}
		}

		/// <summary>
		/// Forwards to the full overload, taking the registry path, ProgId and log writer from the
		/// settings.
		/// </summary>
		public static void StoreLastError(Exception throwedException, Setting _settings, string Function)
		{
			StoreLastError(throwedException, _settings.AddInRegistryPath, _settings.AddInProgId, Function, _settings.LogFileHandler);
		}

		/// <summary>
		/// Records an error in two places: three lines in the log file when a writer is given, and
		/// values under HKCU at addinRegistryKey + progId, a key that CreateSubKey creates if it is
		/// missing. Every failure inside, including registry access, is caught and ignored, so this
		/// method never throws.
		/// </summary>
		public static void StoreLastError(Exception throwedException, string addinRegistryKey, string progId, string Function, System.IO.StreamWriter logFileHandler = null)
		{
			try
			{
				if (logFileHandler != null)
				{
					logFileHandler.WriteLine("Error in function:" + Function);
					logFileHandler.WriteLine(ZallaFen.ExHandlerFunctions.ExMessage(throwedException, true));
					logFileHandler.WriteLine("------------------------------------");
				}

				RegistryKey subkey = Registry.CurrentUser.CreateSubKey(addinRegistryKey + progId, RegistryKeyPermissionCheck.ReadWriteSubTree);
				subkey.SetValue("LastError", "An error occured in " + Function);
				subkey.SetValue("LastException", throwedException.Message);
				// LastInnerException is written only when an inner exception exists, so a value
				// left by an earlier error can remain next to newer LastError and LastException
				// values.
				if (throwedException.InnerException != null)
				{
					subkey.SetValue("LastInnerException", throwedException.InnerException.Message);
				}
				subkey.Close();
			}
			catch (Exception)
			{
			}
		}

	}
}
