/*
 * Opens the add-in's windows the ways the add-in does: through AddInHelpers.ShowForm, a toolbar
 * click on a connected Host, or direct construction. The windows are worked through their named
 * controls. Start can be called twice with the same folder and ProgId to repeat a start that reads
 * what the first run saved. Every host is kept in _hosts and disconnected in Dispose, after the
 * windows are closed. Open polls for a window by name, since some windows appear only after
 * background work. The chat tests check message bubbles, rich text formatting and code editors;
 * the code window test goes from a completion to the module's changed code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelmeTo;
using EvveTia;
using EvveTia.Forms;
using WordHost;
using Xunit;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// The add-in's windows, opened as the add-in opens them and worked through their own controls.
	/// </summary>
	public class FormsTests : IClassFixture<AIServiceFixture>, IDisposable
	{
		private const string Code = "Option Explicit\n\nPublic Function Doppelt(ByVal x As Long) As Long\n    Doppelt = x * 2\nEnd Function";

		/// <summary>
		/// All hosts are kept, because one test may start the add-in twice.
		/// </summary>
		private readonly List<Host> _hosts = new List<Host>();

		public void Dispose()
		{
			TestEnvironment.CloseForms();
			this._hosts.ForEach(h => h.Disconnect());
		}

		/// <summary>
		/// Connects the add-in as Word does, in <paramref name="folder"/> under <paramref name="progId"/>.
		/// </summary>
		private Host Start(string folder, string progId, params string[] iniLines)
		{
			// With no ini lines, nothing is written, so a second start reads what the first one
			// left in the folder and the registry.
			if (iniLines.Length > 0)
			{
				File.WriteAllLines(Path.Combine(folder, global::EvveTia.EvveTia._iniFile + ".ini"), iniLines);
			}
			var settings = new Setting { AddInPath = folder, AddInRegistryPath = TestEnvironment.RegistryPath, AddInProgId = progId };
			var host = new Host(TestEnvironment.NewWord("", "Modul1.bas", Code), new global::EvveTia.EvveTia(settings));
			host.Connect();
			this._hosts.Add(host);
			return host;
		}

		private static T Find<T>(Control parent, string name) where T : Control
		{
			return parent.Controls.Find(name, true).OfType<T>().Single();
		}

		private static Form Open(string name)
		{
			// Fails with the window's name if it does not open in time.
			Assert.True(TestEnvironment.WaitFor(() => AddInHelpers.GetOpenForm(name) != null), name + " is not open");
			return AddInHelpers.GetOpenForm(name);
		}

		[Fact]
		public void ModuleInspector_ShowsTheActiveModulesProcedures()
		{
			// Two modules. Modul1 is the active one, with a Sub and a Function; Modul2's Sub Drei
			// must not show.
			var word = TestEnvironment.NewWord("", "Modul1.bas", "Sub Eins()\nEnd Sub\n\nFunction Zwei() As Long\nEnd Function", "Modul2.bas", "Sub Drei()\nEnd Sub");
			Setting settings = TestEnvironment.NewSetting(word);

			AddInHelpers.ShowForm("frmObjectProperties", settings, new ZallaFen.VBE.VBECodeModule(word, word.VBE.ActiveCodePane.CodeModule.Name));

			Form form = Open("frmObjectProperties");
			Assert.EndsWith(": Modul1", form.Text);
			GridItem item = Find<PropertyGrid>(form, "propertyGrid").SelectedGridItem;
			// Climbs to the root item, so the "Procedures" entry is found whatever item the grid
			// selected first.
			while (item.Parent != null)
			{
				item = item.Parent;
			}
			GridItem procedures = item.GridItems["Procedures"];
			Assert.True(procedures.Expanded);
			// Each procedure entry has a ProcName child. Subs and Functions both appear, in module
			// order.
			Assert.Equal(new object[] { "Eins", "Zwei" }, procedures.GridItems.Cast<GridItem>().Select(p => p.GridItems["ProcName"].Value));
		}

		[Fact]
		public void ProgramInfo_ShowsNameVersionAndLicence_AndOpensWhereItWasClosed()
		{
			Setting settings = TestEnvironment.NewSetting();

			AddInHelpers.ShowForm("frmProgramInfo", settings);
			Form form = Open("frmProgramInfo");
			Assert.Equal(Setting.AddInDisplayName("BelmeTo"), Find<Label>(form, "lblProductName").Text);
			// The product label is the display name, starting with "BelmeTo", the major version
			// and a dot.
			Assert.StartsWith("BelmeTo " + Setting.AddInVersion.Major + ".", Find<Label>(form, "lblProductName").Text);
			Assert.Equal(settings.LicenseKey, Find<Label>(form, "lblLicense").Text);
			// Without a licence the key is a demo key, and the label shows it unchanged.
			Assert.StartsWith("DEMO - ", settings.LicenseKey);
			// The window is moved before OK. The reopened window at (123, 77) shows that its
			// position is stored on close.
			form.Location = new System.Drawing.Point(123, 77);
			Find<Button>(form, "btnOk").PerformClick();
			Assert.Null(AddInHelpers.GetOpenForm("frmProgramInfo"));

			AddInHelpers.ShowForm("frmProgramInfo", settings);
			Assert.Equal(new System.Drawing.Point(123, 77), Open("frmProgramInfo").Location);
		}

		[Fact]
		public void AddLanguage_OpensTheNewFilesEditor_WhoseSavedTextsTheNextStartShows()
		{
			string folder = TestEnvironment.NewFolder();
			string progId = Guid.NewGuid().ToString("N");
			Host host = this.Start(folder, progId);
			host.Click("VBE_BarButton_BelmeTo_Settings");
			Form settingsForm = Open("frmSettings");

			Find<Button>(settingsForm, "btnAddLanguage").PerformClick();

			// The new language gets a .lng file and an .xml file of the same name in the add-in
			// folder.
			string lng = Path.Combine(folder, "Custom_Deutsch_1.lng");
			Assert.True(File.Exists(lng) && File.Exists(Path.ChangeExtension(lng, ".xml")));
			Form editor = Open("frmLanguageFile");
			Assert.EndsWith("Custom_Deutsch_1", editor.Text);
			// Rows are keyed by the text key in column 0; column 1 holds the shown text.
			// ToDictionary throws on a repeated key.
			var rows = Find<DataGridView>(editor, "gridTexts").Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value);
			Assert.Equal("Einstellungen", rows["frmSettings_Text"].Cells[1].Value);
			rows["frmSettings_Text"].Cells[1].Value = "Optionen";
			rows["Ribbon_CustomPrompt_Caption"].Cells[1].Value = "Meine Anweisung";
			Find<Button>(editor, "btnSave").PerformClick();
			Assert.Null(AddInHelpers.GetOpenForm("frmLanguageFile"));
			// The .lng file is saved as key=value lines.
			Assert.Contains("frmSettings_Text=Optionen", File.ReadAllLines(lng));

			// Chosen in the settings, the language is the next start's.
			Find<ComboBox>(settingsForm, "cmbLanguage").Text = "Custom_Deutsch_1";
			// Closing the settings window stores the chosen language for the next start.
			settingsForm.Close();
			// Same folder and ProgId and no ini lines, so this start reads the language chosen
			// above.
			Host next = this.Start(folder, progId);
			next.Click("VBE_BarButton_BelmeTo_Settings");
			Assert.Equal("Optionen", Open("frmSettings").Text);
			// WithDialogs returns the titles of the dialogs shown. The custom prompt box takes its
			// title from the edited caption.
			Assert.Equal(new[] { "Meine Anweisung" }, TestEnvironment.WithDialogs(() => next.Click("btnBelmeTo_CustomPrompt")));
		}

		[Theory]
		[InlineData("btnOk", "Schreibe es kürzer")]
		[InlineData("btnCancel", "")]
		public void InputBox_GivesTheTypedPrompt_OrNothingWhenCancelled(string button, string expected)
		{
			Setting settings = TestEnvironment.NewSetting();
			string result = null;
			string prompt = null;

			// The handler reads the prompt label, types a text and clicks the button under test.
			List<string> titles = TestEnvironment.WithDialogs(() => result = AddInHelpers.GetValueFromInputBox("Ihre Anweisung:", settings, "Eigene Anweisung"), form =>
			{
				prompt = form.Controls["lblPrompt"].Text;
				form.Controls["txtInput"].Text = "Schreibe es kürzer";
				((Button)form.Controls[button]).PerformClick();
			});

			Assert.Equal(new[] { "Eigene Anweisung" }, titles);
			Assert.Equal("Ihre Anweisung:", prompt);
			// Cancel gives an empty string even though a text was typed.
			Assert.Equal(expected, result);
		}

		[Fact]
		public void WaitForm_WhoseActionFails_ClosesWithAbort()
		{
			// As the requests that are not streamed open it.
			using (var form = new ZallaFen.frmWaitForm(s => { throw new InvalidOperationException(s); }, "Anfrage", "Bitte warten ...", "BelmeTo"))
			{
				// The exception thrown by the action does not escape ShowDialog; the form closes
				// with Abort.
				Assert.Equal(DialogResult.Abort, form.ShowDialog());
			}
		}

		private static frmOpenAI OpenChat(Setting settings)
		{
			// The chat sends only when a key is set.
			settings.OpenAIApiKey = AIServiceFixture.Key;
			AddInHelpers.ShowForm("frmOpenAI", settings);
			return (frmOpenAI)Open("frmOpenAI");
		}

		[Fact]
		public void Chat_ShowsQuestionAndAnswer_WithCodeInTheEditor_AndCopiesTextOrCode()
		{
			frmOpenAI chat = OpenChat(TestEnvironment.NewSetting());

			// Bold text, a heading and a fenced vba block, so each kind of formatting is checked.
			chat.StartProcessWithPrompt("**Fett** gefragt\n## Überschrift\n```vba\nSub Eins()\nEnd Sub\n```");

			var bubbles = Find<Control>(chat, "panelMessages").Controls.Cast<BelmeToMessageBubble>().ToList();
			// Without streaming, both the question bubble and the answer bubble are there as soon
			// as the call returns.
			Assert.Equal(2, bubbles.Count);
			RichTextBox question = bubbles[0].CurrentControls.OfType<RichTextBox>().First();
			// The markers are removed: "Fett gefragt" is 12 characters, the line break is 13th,
			// and the heading keeps one leading space. So "Fett" is at 0 to 4 and "Überschrift" at
			// 14 for 11 characters.
			Assert.StartsWith("Fett gefragt\n Überschrift\n", question.Text.Replace("\r\n", "\n"));
			question.Select(0, 4);
			Assert.True(question.SelectionFont.Bold);
			question.Select(14, 11);
			Assert.True(question.SelectionFont.Bold && question.SelectionFont.Size > question.Font.Size);
			// The fenced block leaves the rich text and goes, without its fences, into a Scintilla
			// editor.
			Assert.Equal("Sub Eins()\nEnd Sub", bubbles[0].CurrentControls.OfType<ScintillaNET.Scintilla>().Single().Text);

			var answerCode = bubbles[1].CurrentControls.OfType<ScintillaNET.Scintilla>().Single();
			Assert.Equal("' Prozedur: Eins\nSub Eins()\nEnd Sub", answerCode.Text);
			ContextMenuStrip menu = answerCode.ContextMenuStrip;
			// Copy code takes only the editor's text; Copy takes the whole answer, from its prose
			// to the end of the code.
			menu.Items["MenuItemCopyCode"].PerformClick();
			Assert.Equal(answerCode.Text, Clipboard.GetText());
			menu.Items["MenuItemCopy"].PerformClick();
			Assert.StartsWith("Antwort auf: Fett gefragt", Clipboard.GetText());
			Assert.EndsWith(answerCode.Text, Clipboard.GetText());
		}

		[Fact]
		public void Chat_StreamsTheAnswerIntoItsBubble_AndDisposesTheTextBoxesItReplaces()
		{
			frmOpenAI chat = OpenChat(TestEnvironment.NewSetting());
			chat.Client.UseStream = true;

			chat.StartProcessWithPrompt("Hallo Welt");

			var answer = Find<Control>(chat, "panelMessages").Controls.OfType<BelmeToMessageBubble>().Single();
			var replaced = new List<Control>();
			// Every control the bubble takes out while chunks arrive is recorded.
			answer.CurrentControls.Owner.ControlRemoved += (sender, e) => replaced.Add(e.Control);
			// A hidden Weiter button is taken as the end of the streamed answer.
			Assert.True(TestEnvironment.WaitFor(() => !Find<Button>(chat, "buttonGoOn").Visible));
			// After streaming, the bubble holds one control with the whole answer, and every
			// control it replaced has been disposed.
			Assert.Equal("Antwort auf: Hallo Welt", answer.CurrentControls.Cast<Control>().Single().Text);
			Assert.NotEmpty(replaced);
			Assert.All(replaced, c => Assert.True(c.IsDisposed));
		}

		[Fact]
		public void Chat_AttachesATextFile_WithANotice_AndItsTextInTheConversation()
		{
			Setting settings = TestEnvironment.NewSetting();
			// The analyzer program is copied into the add-in folder before the chat opens.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SDTextAnalyzerApp.exe"), Path.Combine(settings.AddInPath, "SDTextAnalyzerApp.exe"));
			string file = Path.Combine(TestEnvironment.NewFolder(), "Notiz.txt");
			File.WriteAllText(file, "Grüße aus der Datei");
			frmOpenAI chat = OpenChat(settings);

			// Counts the handler's calls on the file dialog. Call 20 enters the folder, and call
			// 40 enters the file name.
			int ticks = 0;
			TestEnvironment.WithDialogs(() => Find<Button>(chat, "btnFile").PerformClick(), form =>
			{
				// Mono's own file dialog ("Datei laden"): the file name box and the Open button. It
				// is answered after a second: closing it while it still makes the thumbnails of its
				// folder's images hangs Mono. It goes to the file's folder first and then opens the
				// file: a full path is refused with a message box while the dialog's own folder (the
				// one it remembers, or Desktop) does not exist.
				if (form.Text == "Datei laden" && (++ticks == 20 || ticks == 40))
				{
					// Picks the editable box of exactly type ComboBox, which is the file name box.
					form.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = ticks == 20 ? Path.GetDirectoryName(file) : Path.GetFileName(file);
					// The button text is compared without its mnemonic ampersand.
					form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
				}
			});

			var notice = Find<Control>(chat, "panelMessages").Controls.Cast<ZallaFen.ControlsBC.SDMessageBubble>().Single();
			Assert.Equal("Datei Notiz.txt geladen...", notice.TextBox.Text);
			// The chat shows only a notice, while the file's text goes into the prompt after a
			// fixed German lead-in.
			Assert.Equal("Der Inhalt der Datei Notiz.txt steht nach dem Doppelpunkt : Grüße aus der Datei", chat.Client.Prompts.Last());
		}

		[Fact]
		public void CodeWindow_CopiesSwitchesReplacesAndClears()
		{
			// Alternatives on and streaming off, so the first answer and its alternative arrive
			// together.
			Host host = this.Start(TestEnvironment.NewFolder(), Guid.NewGuid().ToString("N"), "OpenAIApiKey=" + AIServiceFixture.Key, "UseCodeAlternatives=True", "OpenAIStreamResults=False");
			// An empty selection inside the function is enough for the job to send the whole
			// procedure, whose header the answer shows.
			host.Word.VBE.ActiveCodePane.SetSelection(4, 1, 4, 1);
			host.Click("VBE_BarButton_Complete_Code");
			var form = (frmCodeCompletion)Open("frmCodeCompletion");
			Assert.True(TestEnvironment.WaitFor(() => form.CodeControl.Text.Contains("' Prozedur: Doppelt") && Find<Button>(form, "btnSwitchCode").Visible), form.CodeControl.Text);

			Find<Button>(form, "btnCopyCode").PerformClick();
			Assert.Equal(form.CodeControl.Text, Clipboard.GetText());

			Find<Button>(form, "btnSwitchCode").PerformClick();
			Assert.StartsWith("' Alternative 1", form.CodeControl.Text);

			// Replace writes the shown alternative into the module and closes the window.
			Find<Button>(form, "btnReplaceCode").PerformClick();
			var module = host.Word.VBE.ActiveCodePane.CodeModule;
			Assert.Contains("' Alternative 1", module.Lines(1, module.CountOfLines));
			Assert.Null(AddInHelpers.GetOpenForm("frmCodeCompletion"));

			// The code window opened on its own is empty until code is typed; btnNew clears it
			// again.
			host.Click("VBE_BarButton_Open_CodeWindow");
			form = (frmCodeCompletion)Open("frmCodeCompletion");
			form.CodeControl.Text = "Sub Alt()\nEnd Sub";
			Find<Button>(form, "btnNew").PerformClick();
			Assert.Equal("", form.CodeControl.Text);
		}
	}
}
