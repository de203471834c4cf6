/*
 * Runs a chat window for the OpenAI completion client: the user types or pastes a prompt, and each
 * prompt and answer is added as a bubble to a top-down scrolling panel. The Client property builds
 * the API client lazily from the key and organisation, so those, and StreamResults, must be set
 * before the form loads. Without streaming, a modal wait form runs the request and the answer
 * comes back through the shared _response field. With streaming, the client raises chunk and
 * finished events from another thread, and the handlers marshal them onto one shared
 * _streamingBubble. A single file can be attached by running an external text analyzer whose
 * output is inserted as a hidden prompt.
 */
using DevExpress.XtraEditors;
using SDImages;
using ZallaFen;
using ZallaFen.Controls.IO;
using ZallaFen.ControlsBC;
using ZallaFen.FlatControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EvveTia;
using TXTextControl;

namespace BelmeTo
{
	public partial class frmOpenAI : Form
	{
		private ExHandler _clsExHandler = new ExHandler("BelmeTo");
		private Setting _clsSettings;
		private ServerTextControl _servercontrol;

		#region Fields
		private string _OpenAI_APIKey = "";
		private string _OpenAI_ApiOrganisation = "";
		/// <summary>
		/// Set by clicking the Stop caption on the continue button; the next chunk handler reads it
		/// to cancel the stream, and the finished handler clears it again.
		/// </summary>
		private bool _stopStreaming;
		/// <summary>
		/// The bubble that receives the streamed answer; it is non-null only between the start of a
		/// streaming request and its finished event, and both event handlers ignore events while it
		/// is null.
		/// </summary>
		private BelmeToMessageBubble _streamingBubble;
		#endregion

		public frmOpenAI(EvveTia.Setting settings)
		{
			InitializeComponent();
			_clsSettings = settings;
		}

		#region Properties
		private bool _bUseHtml { get; set; } = false;
		private OpenAIApiClient _client;
		private OpenAIResponse _response;
		/// <summary>
		/// Created on first read, and only if an API key has been set; until then it returns null,
		/// which CheckClient and the Load handler test for. UseStream is copied from _useStreaming
		/// only at creation, so changing StreamResults afterwards does not affect an existing
		/// client.
		/// </summary>
		public OpenAIApiClient Client
		{
			get
			{
				if (_client == null && _OpenAI_APIKey != "")
				{
					_client = new OpenAIApiClient(_OpenAI_APIKey, _OpenAI_ApiOrganisation);
					_client.Engine = "gpt-3.5-turbo";
					_client.UseStream = _useStreaming;
				}
				return _client;
			}
			set { _client = value; }
		}

		public string OpenAI_APIKey
		{
			get { return _OpenAI_APIKey; }
			set { _OpenAI_APIKey = value; }
		}

		public string OpenAI_ApiOrganisation
		{
			get { return _OpenAI_ApiOrganisation; }
			set { _OpenAI_ApiOrganisation = value; }
		}
		

		/// <summary>
		/// Upper bound shown as the right-hand number of the prompt counter; it only feeds the
		/// display in ShowMessageCount.
		/// </summary>
		private int _iMaxPrompts = 20;
		/// <summary>
		/// Applied as the input box's MaxLength in the Load handler, replacing the designer value
		/// of 32767.
		/// </summary>
		private int _iMaxCharacters = 2000;

		private SkinHelper _skinHelper;
		private ImageList _lst32Images;
		/// <summary>
		/// A non-empty path marks that a file is already attached; LoadFile refuses a second one
		/// until btnClearClient_Click resets it.
		/// </summary>
		private string _filePath = "";
		private string _fileText = "";
		private object _OpenAI_Context = null;
		public object OpenAI_Context
		{
			get { return _OpenAI_Context; }
			set { _OpenAI_Context = value; }
		}



		/// <summary>
		/// Number of prompts the client already held when the form loaded, so the counter shows
		/// only prompts sent in this window.
		/// </summary>
		private int _iStartMessages = 0;

		public bool UseHTML
		{
			get { return _bUseHtml; }
			set
			{
				_bUseHtml = value;
			}
		}

		private bool _useStreaming;
		public bool StreamResults
		{
			get { return _useStreaming; }
			set 
			{ 
				_useStreaming = value;
			}
		}


		/// <summary>
		/// Created and initialised on first use only, because it is needed just for HTML conversion
		/// when UseHTML is set.
		/// </summary>
		private ServerTextControl ServerControl
		{
			get
			{
				if (_servercontrol == null)
				{
					_servercontrol = new ServerTextControl();
					_servercontrol.Create();
				}
				return _servercontrol;
			}
			set { _servercontrol = value; }
		}

		/// <summary>
		/// Counts every child of the message panel, including the streaming bubble, so bubble names
		/// and the height sum in StartProcess follow the number of bubbles added.
		/// </summary>
		private int VisibleMessagesCount
		{
			get
			{
				return panelMessages.Controls.Count;
			}
		}


		#endregion

		#region Form events

		/// <summary>
		/// Sets images, skin colours, tooltips and texts, then prepares the client state before
		/// filling the model list. Any exception is shown through the settings object rather than
		/// stopping the form.
		/// </summary>
		private void frmOpenAI_Load(object sender, EventArgs e)
		{
			try
			{
				_clsExHandler.ErrorMessagesLevel = ExHandler.enuMessageLevel.Message;

				_lst32Images = ImageLoader.GetImageList32;
				buttonClearClient.Image = ImageLoader.GetImageFromList(_lst32Images, 46);
				buttonSend.Image = ImageLoader.GetImageFromList(_lst32Images, 50);

				_skinHelper = new SkinHelper(_clsSettings.SkinName);
				Color backColor = _skinHelper.GetBackColor(SkinHelper.DevExpressColorElementType.Button);
				Color borderColor = _skinHelper.GetBackColor(SkinHelper.DevExpressColorElementType.GridViewRowRules);

				buttonClearClient.BackColor = backColor;
				buttonClearClient.BorderColor = borderColor;

				buttonSend.BackColor = backColor;
				buttonSend.BorderColor = borderColor;

				buttonGoOn.Visible = false;

				btnFile.Image = ImageLoader.GetImageFromList(_lst32Images, 118);

				txtInput.MaxLength = _iMaxCharacters;

				DoubleBuffered = true;
				SetDoubleBuffered(panelMessages, true);

				_clsSettings.RestoreFormPosition(this);

				if (String.IsNullOrEmpty(_clsSettings.LanguageFile))
				{
					this.toolTipControl.SetToolTip(this.trackBarTemperature, "Geringe Werte sind mehr genau" + System.Environment.NewLine +
																		"Hohe Werte sind mehr kreativ");

					this.toolTipControl.SetToolTip(this.ptxtMessagesCount, "Anzahl von weiteren möglichen Fragen, bis das Gespräch zurückgesetzt wird");
					this.toolTipControl.SetToolTip(this.buttonClearClient, "neue Unterhaltung beginnen");
					this.toolTipControl.SetToolTip(this.buttonSend, "Anfrage absenden");
				}
				else
				{
					txtInput.PlaceholderText = _clsSettings.Translate("frmOpenAI_lblPlaceholder", txtInput.PlaceholderText);

					_clsSettings.Translate(buttonGoOn, this.Name);
					ShowTemperatureValue();

					this.toolTipControl.SetToolTip(this.trackBarTemperature, _clsSettings.Translate("frmOpenAI_trackBarTemperature_Tooltip", "Low values ​​are more accurate, high values ​​are more creative"));
					this.toolTipControl.SetToolTip(this.ptxtMessagesCount, _clsSettings.Translate("frmOpenAI_lblMessagesCount_Tooltip", "Number of further possible questions until the conversation is reset"));
					this.toolTipControl.SetToolTip(this.buttonClearClient, _clsSettings.Translate("frmOpenAI_buttonClearClient_Tooltip", "Start new conversation"));
					this.toolTipControl.SetToolTip(this.buttonSend, _clsSettings.Translate("frmOpenAI_buttonSend_Tooltip", "Send prompt"));

					MenuItemPaste.Text = _clsSettings.Translate("frmOpenAI_ContextMenuItemPaste", "Paste");
				}


				// Reading Client here also creates it when a key is set. With UseHTML, earlier
				// prompts and answers that are not yet HTML are converted in place, so that the
				// whole history uses one format.
				if (Client != null)
				{
					if (_bUseHtml)
					{
						string sTemp = "";
						for (int t = 0; t < Client.Prompts.Count; t++)
						{
							sTemp = Client.Prompts[t];
							if (!Routines.IsHtmlMail(sTemp))
							{
								Client.Prompts[t] = ZallaFen.Controls.IO.SDTextControlFunctions.ConvertTextTo(sTemp, ServerControl, StringStreamType.HTMLFormat);
							}
						}

						for (int t = 0; t < Client.Answers.Count; t++)
						{
							sTemp = Client.Answers[t];
							if (!Routines.IsHtmlMail(sTemp))
							{
								Client.Answers[t] = ZallaFen.Controls.IO.SDTextControlFunctions.ConvertTextTo(sTemp, ServerControl, StringStreamType.HTMLFormat);
							}
						}
					}
					// Example: a client that comes in with 3 prompts makes the counter start at "
					// 0 / 17" instead of " 3 / 20".
					_iStartMessages = Client.Prompts.Count;
				}

				ShowMessageCount();
				
				comboBoxEngines.Items.Add("gpt-3.5-turbo");
				comboBoxEngines.Items.Add("gpt-3.5-turbo-16k");
				comboBoxEngines.Items.Add("gpt-4");
				comboBoxEngines.Items.Add("gpt-4-32k");
				comboBoxEngines.Items.Add("gpt-4-turbo");
				comboBoxEngines.Items.Add("gpt-4o");
				comboBoxEngines.Items.Add("gpt-4o-mini");
				comboBoxEngines.Items.Add("o1-mini");
				comboBoxEngines.Items.Add("o1-preview");
				comboBoxEngines.Items.Add("o3-mini");

				// Selecting the default engine from the settings raises SelectedIndexChanged,
				// which copies it to the client; if the value is not in the list, the selection
				// stays empty.
				comboBoxEngines.SelectedItem = _clsSettings.OpenAIDefaultCodeEngine;

				// Leaves 90 pixels below the splitter for the input panel; with the designer
				// height of 402 and a splitter width of 4, the distance becomes 308.
				splitContainer.SplitterDistance = splitContainer.Height - splitContainer.SplitterWidth - 90;

				this.ActiveControl = txtInput;

				// This subscribes on the _client field, not the Client property. It relies on
				// Client having been read above, which builds _client whenever an API key is set;
				// without a key there is no client to subscribe to.
				if (_client != null)
				{
					_client.OpenAIChunk_Recieved += _client_OpenAIChunk_Recieved;
					_client.OpenAIStreaming_Finished += _client_OpenAIStreaming_Finished;
				}

			}
			catch (Exception ex)
			{
				_clsSettings.ShowError(ex);
			}
		}

		private void TranslateForm()
		{

		}

		/// <summary>
		/// Called with an empty text, it restores the translated continue caption. Streaming passes
		/// the literal "Stop", which btnGoOn_Click compares against untranslated.
		/// </summary>
		private void SetButtonGoOn(string sAlternateText = "")
		{
			if (String.IsNullOrEmpty(sAlternateText))
			{
				buttonGoOn.Text = "Weiter";
				if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
				{ buttonGoOn.Text = _clsSettings.Translate("frmOpenAI_buttonGoOn", buttonGoOn.Text); }
			}
			else
			{
				buttonGoOn.Text = sAlternateText;
			}
		}


		/// <summary>
		/// Shows prompts sent since load against the remaining allowance. Example: 12 prompts with
		/// _iStartMessages 2 gives "10 / 18"; 5 prompts with 0 gives " 5 / 20", padded with a space
		/// below 10. It shows an empty text when there is no client.
		/// </summary>
		private void ShowMessageCount()
		{
			string sMessageCount = "";
			if (Client != null)
			{
				if (Client.Prompts.Count - _iStartMessages < 10) { sMessageCount = " "; }
				sMessageCount += (Client.Prompts.Count - _iStartMessages).ToString() + " / " +
				(_iMaxPrompts - _iStartMessages).ToString();
			}
			ptxtMessagesCount.Texts = sMessageCount;
		}
		private void ShowCharacterCount()
		{
		}

		/// <summary>
		/// Builds a read-only bubble for messages without code blocks; bIsSystem true gives the
		/// grey answer style, false the blue style for user input.
		/// </summary>
		private SDMessageBubble GetRichTextBox(string sMessage, bool bIsSystem)
		{
			SDMessageBubble pnBoxNew = new SDMessageBubble();
			SetDoubleBuffered(pnBoxNew, true);
			// Bubbles are sized from the form width rather than the panel width. Example: a
			// 550-pixel form with a 17-pixel scroll bar gives 513 pixels.
			pnBoxNew.Width = Width - SystemInformation.VerticalScrollBarWidth - 20;
			pnBoxNew.Name = "MessageBubble" + DataHandler.CString(VisibleMessagesCount + 1);
			pnBoxNew.TextBox.Font = GlobalSettings.WinFormsDefaultFont;
			pnBoxNew.TextBox.ReadOnly = true;

			BelmeToMessageBubble.SetFormattedTextToRichtextBox(pnBoxNew.TextBox, sMessage);

			// The height is taken after the text is set, so the bubble fits its content at the
			// width set above.
			pnBoxNew.Height = pnBoxNew.CalcBestHeight();
			pnBoxNew.TextBox.ScrollBars = RichTextBoxScrollBars.Vertical;

			pnBoxNew.TextBox.WordWrap = true;
			pnBoxNew.TextBox.LinkClicked += pnBoxNew_LinkClicked;

			if (bIsSystem)
			{
                pnBoxNew.Panel.GradientBottomColor = Color.White;
				pnBoxNew.Panel.GradientTopColor = Color.FromArgb(220, 220, 220);

				
				pnBoxNew.Panel.GradientAngle = 180;

				pnBoxNew.TextBox.ForeColor = Color.Black;
			}
			else
			{
				pnBoxNew.Panel.GradientBottomColor = Color.FromArgb(40, 112, 234);
				pnBoxNew.Panel.GradientTopColor = Color.FromArgb(27, 74, 239);
				pnBoxNew.Panel.GradientAngle = 180;

				pnBoxNew.TextBox.ForeColor = Color.White;
			}
			return pnBoxNew;
		}

		/// <summary>
		/// Builds the code-aware bubble used when a message contains code blocks, and the empty
		/// bubble that streaming fills. It stays hidden until the caller adds it to the panel and
		/// shows it.
		/// </summary>
		private BelmeToMessageBubble GetMessageBubble(string sMessage, bool bIsSystem)
		{
			BelmeToMessageBubble pnBoxNew = new BelmeToMessageBubble();
			SetDoubleBuffered(pnBoxNew, true);
			if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
			{
				pnBoxNew.CopyContextMenueEntry = _clsSettings.Translate("frmOpenAI_MenuItemCopy", "Copy");
				pnBoxNew.CopyCodeContextMenueEntry = _clsSettings.Translate("frmOpenAI_MenuItemCopyCode", "Copy just Code");
			}
			

			pnBoxNew.Visible = false;
			pnBoxNew.Width = Width - SystemInformation.VerticalScrollBarWidth - 20;
			pnBoxNew.Name = "MessageBubble" + DataHandler.CString(VisibleMessagesCount + 1);

			pnBoxNew.MessageText = sMessage.TrimStart();

			#region set size of control
			// The layout is recomputed for the current width before the best height is measured;
			// in the reverse order the height would belong to the old layout.
			pnBoxNew.ResizeControl();
			pnBoxNew.Height = pnBoxNew.CalcBestHeight();
			#endregion

			if (bIsSystem)
			{
                pnBoxNew.Panel.GradientBottomColor = Color.White;
				pnBoxNew.Panel.GradientTopColor = Color.FromArgb(220, 220, 220);


				pnBoxNew.Panel.GradientAngle = 180;
				pnBoxNew.TextForeColor = Color.Black;
			}
			else
			{
				pnBoxNew.Panel.GradientBottomColor = Color.FromArgb(40, 112, 234);
				pnBoxNew.Panel.GradientTopColor = Color.FromArgb(27, 74, 239);
				pnBoxNew.Panel.GradientAngle = 180;
				pnBoxNew.TextForeColor = Color.White;
			}
			return pnBoxNew;
		}

		/// <summary>
		/// Opens the clicked link with the shell; failures such as an unknown scheme are shown as
		/// errors instead of escaping the event.
		/// </summary>
		private void pnBoxNew_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(e.LinkText);
			}
			catch (Exception ex)
			{
				_clsSettings.ShowError(ex);
			}
		}
		/// <summary>
		/// Reading Client here also creates the client lazily when a key is present.
		/// </summary>
		private bool CheckClient()
		{
			bool bRetVal = false;

			if (Client != null)
			{
				bRetVal = true;
			}

			return bRetVal;
		}
		/// <summary>
		/// Public entry point that can be called from outside the form with a ready prompt; it adds
		/// the user's bubble first and then sends the prompt.
		/// </summary>
		public void StartProcessWithPrompt(string sPrompt)
		{
			try
			{
				if (!String.IsNullOrEmpty(sPrompt))
				{
					Control pnBoxNew = null;

					// Prompts without code blocks get the simpler rich-text bubble, and those with
					// code get the bubble that offers a copy-code entry.
					if (BelmeToMessageBubble.CheckCodeBlocks(sPrompt).Count == 0)
					{
						pnBoxNew = GetRichTextBox(sPrompt, false);
					}
					else
					{
						pnBoxNew = GetMessageBubble(sPrompt, false);
					}

					int t = pnBoxNew.Width;

					pnBoxNew.Visible = true;
					panelMessages.Controls.Add(pnBoxNew);

					StartProcess(sPrompt);

					// In streaming mode the finished event sets focus and the continue button, so
					// this block handles only the blocking path.
					if (!Client.UseStream)
					{
						#region set focus for next input
						// An incomplete answer leaves the input text in place and offers the
						// continue button instead.
						if (!Client.LastPromptComplete)
						{
							SetButtonGoOn("");
							buttonGoOn.Visible = true;
							buttonGoOn.Focus();
						}
						else
						{
							txtInput.Texts = "";
							txtInput.Refresh();
							txtInput.Focus();
						}
						#endregion
					}
				}
			}
			catch (Exception error)
			{
				_clsSettings.ShowError(error);
			}
		}
		/// <summary>
		/// Used by the Send button and the Return key; empty input sends nothing.
		/// </summary>
		private void StartProcess()
		{
			string sPrompt = txtInput.Texts;
			if (!String.IsNullOrEmpty(sPrompt))
			{
				StartProcessWithPrompt(sPrompt);
			}
		}

		/// <summary>
		/// Scrolls to the bottom by setting the position to the vertical maximum.
		/// </summary>
		private void ScrollToEnd()
		{
			panelMessages.AutoScrollPosition = new Point(0, panelMessages.VerticalScroll.Maximum);
		}

		/// <summary>
		/// Runs after a resize ends. It gives every bubble the new width and recomputes its height,
		/// and hides the panel during the loop so it does not repaint for each bubble.
		/// </summary>
		private void ResizeFormMethod()
		{
			SDMultiLineTextBox pnBoxNew = null;
			SDMessageBubble sdMessageBubbleNew = null;
			BelmeToMessageBubble openaimessageBubbleNew = null;

			panelMessages.Visible = false;
			for (int k = 0; k < VisibleMessagesCount; k++)
			{
				panelMessages.Controls[k].Width = Width - SystemInformation.VerticalScrollBarWidth - 20;

				string sType = panelMessages.Controls[k].GetType().Name;

				// Matches on the type name as a string, so a renamed bubble class would no longer
				// be resized.
				switch (sType)
				{
					case "SDMultiLineTextBox":
						pnBoxNew = (SDMultiLineTextBox)panelMessages.Controls[k];
						pnBoxNew.Height = pnBoxNew.CalcAutoHeight() + pnBoxNew.Padding.Top + pnBoxNew.Padding.Bottom; ;
						break;

					case "SDMessageBubble":
						sdMessageBubbleNew = (SDMessageBubble)panelMessages.Controls[k];
						sdMessageBubbleNew.Height = sdMessageBubbleNew.CalcBestHeight();
						break;

					case "BelmeToMessageBubble":
						openaimessageBubbleNew = (BelmeToMessageBubble)panelMessages.Controls[k];
						openaimessageBubbleNew.ResizeControl();
						openaimessageBubbleNew.Height = openaimessageBubbleNew.CalcBestHeight();
						break;

				}
			}

			panelMessages.Visible = true;
		}


		/// <summary>
		/// Returns true only when a blocking request produced a non-empty answer; streaming always
		/// returns false because its result arrives later through the events.
		/// </summary>
		private bool StartProcess(string sPrompt)
		{
			bool bRetVal = false;
			try
			{
				if (Client.UseStream)
				{
					_stopStreaming = false;
					SetButtonGoOn("Stop");
					buttonGoOn.Visible = true;

					string sGuid = Guid.NewGuid().ToString();


					// The empty grey bubble is added before the request starts, so the chunk
					// handler has a target as soon as the first chunk arrives.
					_streamingBubble = GetMessageBubble("", true);
					// The same GUID goes to the client's streaming call and into the bubble's Tag,
					// so the request and its bubble carry one shared key.
					_streamingBubble.Tag = sGuid;
					int t = _streamingBubble.Width;
					panelMessages.Controls.Add(_streamingBubble);
					_streamingBubble.Width = t;
					_streamingBubble.Visible = true;

					ScrollToEnd();
					this.Refresh();

					// The engine is read from the combo box on every send, so a change in the list
					// takes effect on the next prompt.
					Client.Engine = DataHandler.CString(comboBoxEngines.SelectedItem);
					Client.StartCompletionResultStreamingTask(sPrompt, sGuid);
				}
				else
				{
					// Blocks behind a modal wait form. An empty result comes only when
					// GetCompletitionTask caught an exception; API failures return error text,
					// which is shown as a bubble.
					string sAnswer = GetCompletitionTask(sPrompt);
					if (sAnswer != "")
					{
						panelMessages.Visible = false;

						Control pnBoxNew = null;
						if (BelmeToMessageBubble.CheckCodeBlocks(sAnswer).Count == 0)
						{
							pnBoxNew = GetRichTextBox(sAnswer, true);
						}
						else
						{
							pnBoxNew = GetMessageBubble(sAnswer, true);
						}

						pnBoxNew.Visible = false;

						int t = pnBoxNew.Width;

						panelMessages.Controls.Add(pnBoxNew);

						pnBoxNew.Width = t;

						pnBoxNew.Visible = true;
						panelMessages.Visible = true;
						// Sums the bubble heights and scrolls to the new answer only when the
						// content is taller than the panel.
						int iHeight = 0;
						for (int k = 0; k < VisibleMessagesCount; k++)
						{
							iHeight += panelMessages.Controls[k].Height;
						}


						if (panelMessages.Height < iHeight)
						{
							panelMessages.ScrollControlIntoView(pnBoxNew);
						}

						bRetVal = true;

						this.Refresh();
					}


				}
				ShowMessageCount();
			}
			catch (Exception ex)
			{
				// Makes the panel visible again, because the answer path hides it and an exception
				// would otherwise leave it hidden.
				panelMessages.Visible = true;
				_clsSettings.ShowError(ex);
			}

			return bRetVal;
		}


		/// <summary>
		/// Shows a message box owned by this form; "@@" in the text marks line breaks.
		/// </summary>
		private void ShowMessage(string msg, MessageBoxButtons btn = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Asterisk)
		{
			RoutinesWin32.WindowWrapper winAutoClosingMessageBox = new RoutinesWin32.WindowWrapper(this.Handle);
			MessageBox.Show(winAutoClosingMessageBox, msg.Replace("@@", System.Environment.NewLine),
				"BelmeTo", btn, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Control.DoubleBuffered is protected, so it is set on other controls through reflection.
		/// </summary>
		private static void SetDoubleBuffered(Control c, bool bBuffered = true)
		{
			// Terminal Server sessions use the client's color depth, which makes double buffering a waste of time.

			if (SystemInformation.TerminalServerSession)
				return;

			PropertyInfo aProp =
				  typeof(Control).GetProperty("DoubleBuffered",
					BindingFlags.NonPublic | BindingFlags.Instance);

			aProp.SetValue(c, bBuffered, null);
		}


		/// <summary>
		/// Attaches one file per conversation. The chosen file is handed to an external analyzer,
		/// its text result is read back, and it is inserted as a prompt trimmed to the current
		/// engine's limit. A notice bubble is then added to the chat.
		/// </summary>
		private void LoadFile()
		{
			try
			{
				if (CheckClient())
				{
					if (String.IsNullOrEmpty(_filePath))
					{
						OpenFileDialog oFD = new OpenFileDialog();
						oFD.Title = "Datei laden";
						oFD.Filter = "Alle Dateien (*.*)|*.*";
						oFD.CheckFileExists = true;
						oFD.Multiselect = false;

						if (oFD.ShowDialog() == DialogResult.OK)
						{
							string sWaitProgress = "Bitte warten ...";
							if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
							{
								sWaitProgress = _clsSettings.Translate("OpenAI_WaitMessage", sWaitProgress);
							}

							frmWaitForm.ShowWaitForm("", _clsSettings.AddInName, sWaitProgress, this.Handle);

							// A fresh GUID subfolder holds the analyzer's export for this run; it
							// is deleted only when a non-empty result was read.
							string sSubfolderPath = Routines.AddSlashToPath(Routines.AddSlashToPath(_clsSettings.AddInPath, true) + "OCRResults", true) + Guid.NewGuid().ToString();
							System.IO.Directory.CreateDirectory(sSubfolderPath);

							string sResultPath = Routines.AddSlashToPath(Routines.AddSlashToPath(_clsSettings.AddInPath, true) + "OCRResults", true) + "txtResult.txt";

							// A stale result from an earlier run is removed first, so an existing
							// file afterwards comes from this run.
							if (System.IO.File.Exists(sResultPath)) { System.IO.File.Delete(sResultPath); }

							string sAppPath = Routines.AddSlashToPath(_clsSettings.AddInPath, true) + "SDTextAnalyzerApp.exe";

							string sArgs = PrepareStartArgs(oFD.FileName, sResultPath, sSubfolderPath);

							RoutinesWin32.ExecProgram(sAppPath, sArgs, true);


							// If no result file exists or it is empty, _filePath stays empty and
							// nothing is inserted, so the user can try again.
							if (System.IO.File.Exists(sResultPath))
							{
								string sTemp = System.IO.File.ReadAllText(sResultPath, Encoding.UTF8);
								if (!String.IsNullOrEmpty(sTemp))
								{
									_filePath = oFD.FileName;
									_fileText = sTemp;
									System.IO.Directory.Delete(sSubfolderPath, true);
								}
							}

							frmWaitForm.CloseForm();
							if (!String.IsNullOrEmpty(_fileText))
							{

								string sFileName = Routines.FileName(_filePath, true);
								string sMessage = "Datei " + sFileName + " geladen...";
								if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
								{
									sMessage = _clsSettings.Translate("frmOpenAI_Message_FileLoaded", sMessage).Replace("{Filename}", sFileName);
								}

								string sText = AddInHelpers.PrepareMessage(_fileText);
								string sBegin = "Der Inhalt der Datei " + sFileName + " steht nach dem Doppelpunkt : ";
								if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
								{
									sBegin = _clsSettings.Translate("frmOpenAI_Prompt_File", sBegin).Replace("{Filename}", sFileName);
								}

								// Allows about three characters per token, minus the prefix.
								// Example: if MaxTokens returns 4096 and the prefix has 60
								// characters, at most 12228 characters of file text are kept.
								int iMaxToken = OpenAISupportedEngines.MaxTokens(Client.Engine);
								int iMaxChars = (iMaxToken * 3) - (sBegin.Length);
								int iTextLength = sText.Length;
								sText = StringUtilities.Truncate(sText, iMaxChars);

								if (iMaxChars < iTextLength)
								{
									if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
									{
										sMessage += System.Environment.NewLine +
											_clsSettings.Translate("frmOpenAI_Message_FileShortend", "").Replace("{Engine}", Client.Engine);
									}
									else
									{
										sMessage += System.Environment.NewLine + "Achtung: Inhalt wurde aufgrund aktuellem Modell (" + Client.Engine + ") gekürzt.";
									}
								}

								// The file text goes into the client's history without a request
								// being sent, so it serves as context for the next question.
								Client.InsertPrompt(sBegin + sText);

								Control pnBoxNew = GetRichTextBox(sMessage, true);
								int t = pnBoxNew.Width;
								panelMessages.Controls.Add(pnBoxNew);
							}
						}
						oFD.Dispose();
					}
					else
					{
						if (String.IsNullOrEmpty(_clsSettings.LanguageFile))
						{
							ShowMessage(
						"Es wurde bereits eine Datei hinzugefügt." + "@@" +
						"Aktuell wird nur eine Datei unterstützt." + "@@" +
						"Bitte starten Sie eine neue Unterhaltung.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						else
						{
							ShowMessage(_clsSettings.Translate("frmOpenAI_Message_OnlyOneFile", ""), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
				}
			}
			catch (Exception ex)
			{
				frmWaitForm.CloseForm();
				_clsExHandler.ShowException(ex);
			}
		}

		/// <summary>
		/// Builds the analyzer's key=value arguments, quoting the three paths so spaces in them
		/// survive.
		/// </summary>
		private string PrepareStartArgs(string sFilename, string sResultPath, string sOCRSubfolderPath)
		{
			return RoutinesWin32.PrepareStartArgs(new List<string>()
				{ "FilePath="+ StringUtilities.AddDoubleQuotes(sFilename),
				  "ResultPath=" + StringUtilities.AddDoubleQuotes(sResultPath),
				  "OCRExportPath=" + StringUtilities.AddDoubleQuotes(sOCRSubfolderPath),
				  "ShowProgress=False",
				  "ShowMessages=False",
				  "DeleteImageFiles=False"
				});
		}
		/// <summary>
		/// Runs GetCompletitionMethod inside a modal wait form centred on this form, then reads the
		/// outcome from the shared _response field. If there is no response, it returns the
		/// client's most recent error, or a generic text when there is none.
		/// </summary>
		private string GetCompletitionTask(string sMessage)
		{
			string sRetVal = "";
			try
			{
				Action<string> method = new Action<string>(GetCompletitionMethod);

				if (_bUseHtml)
				{
					// With UseHTML, the prompt is converted to HTML before it is logged and sent,
					// to match the history converted at load.
					sMessage = ZallaFen.Controls.IO.SDTextControlFunctions.ConvertTextTo(sMessage, ServerControl, StringStreamType.HTMLFormat);
				}

				_clsSettings.LogEvent("GetOpenAICompletitionTask: " + sMessage, true);

				string waitMessage = "Bitte warten ...";
				if (!String.IsNullOrEmpty(_clsSettings.LanguageFile))
				{
					waitMessage = _clsSettings.Translate("OpenAI_WaitMessage", waitMessage);
				}

				using (frmWaitForm frmWaitProgress = 
					new frmWaitForm(method, sMessage, waitMessage, _clsSettings.AddInName))
				{

					frmWaitProgress.StartPosition = FormStartPosition.Manual;
					frmWaitProgress.Location = new Point(this.Location.X + (this.Width - frmWaitProgress.Width) / 2,
								this.Location.Y + (this.Height - frmWaitProgress.Height) / 2);
					frmWaitProgress.ShowDialog();
				}

				if (_response != null)
				{
					sRetVal = _response.ToString();
				}
				else
				{
					sRetVal = "unknown error !";
					if (Client.Errors.Count > 0) { sRetVal = Client.Errors[Client.Errors.Count - 1]; }
				}
			}
			catch (Exception ex)
			{
				_clsSettings.ShowError(ex);
			}
			return sRetVal;
		}

		/// <summary>
		/// The callback run by the wait form; it stores the result in _response for
		/// GetCompletitionTask to read after the dialog closes.
		/// </summary>
		private void GetCompletitionMethod( string sMessage)
		{
			if (CheckClient())
			{
				Client.Engine = DataHandler.CString(comboBoxEngines.SelectedItem);
				_response = Client.GetCompletionResult(sMessage);
			}
		}

		/// <summary>
		/// Maps the track bar to a temperature and a label. The bar's range is not set, so it keeps
		/// the 0 to 10 default: value 5 gives 0.5 and the balanced label, 3 or lower gives exact, 7
		/// or higher gives creative.
		/// </summary>
		private void ShowTemperatureValue()
		{
			double dblTemperature = DataHandler.CDouble(trackBarTemperature.Value) / 10;

			if (String.IsNullOrEmpty(_clsSettings.LanguageFile))
			{
				lblTemperature.Text = "Ausgewogen";
				if (dblTemperature <= 0.3)
				{
					lblTemperature.Text = "Genau";
				}
				if (dblTemperature >= 0.7)
				{
					lblTemperature.Text = "Kreativ";
				}
			}
			else
			{
				lblTemperature.Text = _clsSettings.Translate("frmOpenAI_lblTemerature_Balanced", "Balanced");
				if (dblTemperature <= 0.3)
				{
					lblTemperature.Text = _clsSettings.Translate("frmOpenAI_lblTemerature_Exactly", "Exact");
				}
				if (dblTemperature >= 0.7)
				{
					lblTemperature.Text = _clsSettings.Translate("frmOpenAI_lblTemerature_Creative", "Creative");
				}
			}

			// The temperature is stored on the client only when one exists, so a value chosen
			// before a key is set is not applied.
			if (CheckClient())
			{
				Client.Temperature = dblTemperature;
			}
		}
		#endregion

		#region Controls events
		/// <summary>
		/// Starts a new conversation: it clears history and bubbles and resets the file slot and
		/// the counter base to zero.
		/// </summary>
		private void btnClearClient_Click(object sender, EventArgs e)
		{
			if (CheckClient())
			{
				Client.ClearPromptsAndAnswers();
				panelMessages.Controls.Clear();
				_filePath = "";
				_fileText = "";
				_iStartMessages = 0;
				ShowMessageCount();
			}
		}

		private void btnSend_Click(object sender, EventArgs e)
		{
			StartProcess();
		}

		/// <summary>
		/// KeyPreview lets the form see Return before the input box; a handled Return sends the
		/// prompt. Escape closes the form only when the key was not already handled.
		/// </summary>
		private void frmOpenAI_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (!String.IsNullOrEmpty(txtInput.Texts))
				{
					e.Handled = true;
					StartProcess();
				}
			}
			if (!e.Handled)
			{
				if (e.KeyCode == Keys.Escape)
				{
					this.Close();
				}
			}
		}



		/// <summary>
		/// While streaming, the button's caption is "Stop" and a click only requests cancellation.
		/// Otherwise the button's caption text itself is sent as the next prompt.
		/// </summary>
		private void btnGoOn_Click(object sender, EventArgs e)
		{
			if (buttonGoOn.Text == "Stop")
			{
				_stopStreaming = true;
				return;
			}

			// The button hides and the input clears only once the client reports the last answer
			// complete; otherwise it stays available for another continuation.
			if (StartProcess(buttonGoOn.Text))
			{
				if (Client.LastPromptComplete)
				{
					buttonGoOn.Visible = false;
					txtInput.Texts = "";
					txtInput.Refresh();
					txtInput.Focus();
				}
			}
		}

		private void txtInput_TextChanged(object sender, EventArgs e)
		{
			ShowCharacterCount();
		}

		private void trackBarTemperature_EditValueChanged(object sender, EventArgs e)
		{
			ShowTemperatureValue();
		}

		private void frmOpenAI_ResizeEnd(object sender, EventArgs e)
		{
			ResizeFormMethod();
		}

		/// <summary>
		/// Appends clipboard text to the existing input instead of replacing it.
		/// </summary>
		private void MenuItemPaste_Click(object sender, EventArgs e)
		{
			if (Clipboard.ContainsText())
			{
				txtInput.Texts += Clipboard.GetText();
			}
		}

		/// <summary>
		/// Detaches the streaming handlers, so the client object no longer calls back into this
		/// form after it closes.
		/// </summary>
		private void frmOpenAI_FormClosing(object sender, FormClosingEventArgs e)
		{
			_clsSettings.SaveFormPosition(this);
			if (_client != null)
			{
				_client.OpenAIChunk_Recieved -= _client_OpenAIChunk_Recieved;
				_client.OpenAIStreaming_Finished -= _client_OpenAIStreaming_Finished;
			}
		}

		private void btnFile_Click(object sender, EventArgs e)
		{
			LoadFile();
		}


		#endregion

		private void comboBoxEngines_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (CheckClient())
			{
				Client.Engine = DataHandler.CString(comboBoxEngines.SelectedItem);
			}
		}

		/// <summary>
		/// Can be raised off the UI thread, so it re-posts itself through the bubble's BeginInvoke.
		/// On the UI thread it restores the continue button or the input focus and releases the
		/// streaming bubble.
		/// </summary>
		private void _client_OpenAIStreaming_Finished(object sender, OpenAIStreamingEventArgs e)
		{
			try
			{
				if (_streamingBubble != null)
				{
					if (_streamingBubble.InvokeRequired)
					{
						_streamingBubble.BeginInvoke((MethodInvoker)delegate {
							_client_OpenAIStreaming_Finished(sender, e);
						});
					}
					else
					{
						// After a user stop, the unfinished prompt is removed from the input.
						if (_stopStreaming)
						{
							txtInput.Texts = null;
							txtInput.Focus();
						}

						_stopStreaming = false;

						SetButtonGoOn("");
						if (!Client.LastPromptComplete)
						{
							buttonGoOn.Visible = true;
							buttonGoOn.Focus();
						}
						else
						{
							txtInput.Texts = null;
							txtInput.Focus();
							buttonGoOn.Visible = false;
						}
						
						ScrollToEnd();

						this.Refresh();

						_streamingBubble = null;
					}

				}
			}
			catch (Exception ex)
			{
				_clsExHandler.ShowException(ex);
			}
		}

		/// <summary>
		/// Also re-posts itself to the UI thread. It replaces the bubble's whole text with the
		/// processor's first answer on each chunk, or sets the cancel flag when Stop was clicked.
		/// </summary>
		private void _client_OpenAIChunk_Recieved(object sender, OpenAIStreamingEventArgs e)
		{
			try
			{
				if (_streamingBubble != null)
				{
					if (_streamingBubble.InvokeRequired)
					{
						_streamingBubble.BeginInvoke((MethodInvoker)delegate {
							_client_OpenAIChunk_Recieved(sender, e);
						});
					}
					else
					{
						if (_stopStreaming)
						{
							e.Processor.CancelStream = true;
						}
						else
						{
							_streamingBubble.MessageText = e.Processor.Answers[0];
							_streamingBubble.Visible = true;
							panelMessages.Visible = true;

							_streamingBubble.Refresh();
						}
					}

				}
			}
			catch (Exception ex)
			{
				_clsExHandler.ShowException(ex);
			}
		}

		/// <summary>
		/// Paints the splitter bar in the input border colour so the divider stays visible.
		/// </summary>
		private void splitContainer_Paint(object sender, PaintEventArgs e)
		{
			SplitContainer splitContainer = sender as SplitContainer;
			if (splitContainer != null)
			{
				e.Graphics.FillRectangle(Brushes.MediumSlateBlue, splitContainer.SplitterRectangle);
			}
		}

		/// <summary>
		/// Repaints after a drag so the painted splitter bar follows its new position.
		/// </summary>
		private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			splitContainer.Refresh();
		}
	}
}
