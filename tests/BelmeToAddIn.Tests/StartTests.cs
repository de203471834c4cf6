/*
 * End-to-end tests that connect the add-in to Word through WordHost's Host and check what the
 * start leaves behind: the VBE command bar with ten tagged buttons, five entries in the Code
 * Window context menu, a trial licence, the ribbon XML and the forms the buttons open. Start gives
 * each run a new folder with a shared ini made from the given lines, a new registry ProgId, and a
 * document holding one module with the caret inside its function. The Host is kept in _host so
 * that Dispose closes open forms and disconnects it after each test. Clicks go through Host.Click
 * by tag or ribbon id, and dialogs are captured through TestEnvironment.WithDialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvveTia;
using Microsoft.Win32;
using NetOffice.OfficeApi;
using WordHost;
using Xunit;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// The add-in's start, its bar, context menu and ribbon, driven as WordHost drives them.
	/// </summary>
	public class StartTests : IClassFixture<AIServiceFixture>, IDisposable
	{
		/// <summary>
		/// The ten tags the add-in's own bar and its CommandBarButtonList are expected to carry.
		/// </summary>
		private static readonly string[] BarTags =
		{
			"VBE_BarButton_Explain_Code", "VBE_BarButton_BelmeTo_Chat", "VBE_BarButton_Complete_Code", "VBE_BarButton_Optimize_Code",
			"VBE_BarButton_AddComments", "VBE_BarButton_Custom_Prompt", "VBE_BarButton_VBAModule_Inspector", "VBE_BarButton_Open_CodeWindow",
			"VBE_BarButton_BelmeTo_Settings", "VBE_BarButton_Import_VBA_Classes"
		};

		private static readonly string[] ContextMenuTags =
		{
			"VBE_ContextMenu_BarButton_Explain_Code", "VBE_ContextMenu_BarButton_Complete_Code", "VBE_ContextMenu_BarButton_Optimize_Code",
			"VBE_ContextMenu_BarButton_AddComments", "VBE_ContextMenu_BarButton_Custom_Prompt"
		};

		private const string Code = "Option Explicit\n\nPublic Function Doppelt(ByVal x As Long) As Long\n    Doppelt = x * 2\nEnd Function";

		private Host _host;

		public void Dispose()
		{
			TestEnvironment.CloseForms();
			// Tests that disconnect on their own clear _host, so Dispose does not disconnect
			// twice.
			if (this._host != null)
			{
				this._host.Disconnect();
			}
		}

		/// <summary>
		/// Connects the add-in to Word with a document and one module, as WordHost does; the add-in
		/// gets its own folder (with the shared ini's lines) and registry key.
		/// </summary>
		private Host Start(string text = "Das ist ein Satz.", params string[] iniLines)
		{
			string folder = TestEnvironment.NewFolder();
			// The ini lines go into the shared ini, so each test sets its options before the
			// add-in starts.
			File.WriteAllLines(Path.Combine(folder, global::EvveTia.EvveTia._iniFile + ".ini"), iniLines);
			var settings = new Setting
			{
				AddInPath = folder,
				AddInRegistryPath = TestEnvironment.RegistryPath,
				AddInProgId = Guid.NewGuid().ToString("N")
			};
			this._host = new Host(TestEnvironment.NewWord(text, "Modul1.bas", Code), new global::EvveTia.EvveTia(settings));
			// The caret in the function's body: the code jobs work on the procedure around it.
			this._host.Word.VBE.ActiveCodePane.SetSelection(4, 5, 4, 5);
			// Connect is what builds the bar, the context menu and the trial, as the tests that
			// follow check.
			this._host.Connect();
			return this._host;
		}

		private static List<string> Tags(CommandBar bar, string prefix)
		{
			// Filtering by prefix leaves out the Code Window menu's own controls; "VBE_BarButton_"
			// also does not match the "VBE_ContextMenu_" tags.
			return bar.Controls.Cast<CommandBarControl>().Select(c => c.Tag).Where(t => t.StartsWith(prefix)).ToList();
		}

		private static int FormsNamed(string name)
		{
			return Application.OpenForms.Cast<Form>().Count(f => f.Name == name);
		}

		[Fact]
		public void Start_BuildsTheBarAndTheContextMenu_AndBeginsTheTrial()
		{
			Host host = this.Start();
			Setting settings = host.AddIn.Settings;

			CommandBar bar = host.Word.VBE.CommandBars[Setting.AddInBarName];
			Assert.True(bar.Visible);
			// The tags are compared sorted, so only their set counts, not their order on the bar.
			Assert.Equal(BarTags.OrderBy(t => t), Tags(bar, "VBE_BarButton_").OrderBy(t => t));
			Assert.Equal(BarTags.OrderBy(t => t), settings.CommandBarButtonList.Select(b => b.Tag).OrderBy(t => t));
			Assert.Equal(ContextMenuTags.OrderBy(t => t), Tags(host.Word.VBE.CommandBars["Code Window"], "VBE_ContextMenu_").OrderBy(t => t));
			// Captions come from Translate: without a language file the German defaults.
			Assert.Contains(settings.CommandBarButtonList, b => b.Caption == "Code erklären");

			Assert.True(settings.IsLicensed);
			Assert.Equal("DEMO - " + DateTime.Today.AddDays(30).ToShortDateString(), settings.LicenseKey);
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(settings.AddInRegistryPath + settings.AddInProgId))
			{
				// The trial start date is also kept in the registry under the add-in's key.
				Assert.NotEmpty((string)key.GetValue("TrailStartDate"));
			}
		}

		[Fact]
		public void Start_RestoresTheSavedBarPosition()
		{
			// Position=3 must come back as msoBarBottom, and Left and Top as stored.
			Host host = this.Start(iniLines: "CommandBarPosition=Top=40;RowIndex=2;Left=120;Width=0;Index=3;Visible=True;Position=3");

			CommandBar bar = host.Word.VBE.CommandBars[Setting.AddInBarName];
			Assert.Equal(NetOffice.OfficeApi.Enums.MsoBarPosition.msoBarBottom, bar.Position);
			Assert.Equal(120, bar.Left);
			Assert.Equal(40, bar.Top);
		}

		[Theory]
		[InlineData("VBE_BarButton_BelmeTo_Settings", "frmSettings")]
		[InlineData("VBE_BarButton_Open_CodeWindow", "frmCodeCompletion")]
		[InlineData("VBE_BarButton_VBAModule_Inspector", "frmObjectProperties")]
		public void ClickOnAButton_OpensItsForm(string tag, string formName)
		{
			// An API key is given so the buttons that need the service can open their forms.
			Host host = this.Start("", "OpenAIApiKey=" + AIServiceFixture.Key);

			host.Click(tag);

			// Exactly one form of that name must open; a second instance would also fail.
			Assert.True(TestEnvironment.WaitFor(() => FormsNamed(formName) == 1), formName + " is not open");
		}

		/// <summary>
		/// Types <paramref name="answer"/> into the add-in's input box and confirms it.
		/// </summary>
		private static Action<Form> AnswerInputBox(string answer)
		{
			return form =>
			{
				// The field is searched through nested controls, and the form's AcceptButton then
				// confirms the typed answer.
				TextBox input = form.Controls.Find("txtInput", true).OfType<TextBox>().Single();
				input.Text = answer;
				form.AcceptButton.PerformClick();
			};
		}

		[Fact]
		public void ImportVBAClasses_AddsTheThreeModules_WithTheDisclaimerOnTheClasses()
		{
			Host host = this.Start();

			host.Click("VBE_BarButton_Import_VBA_Classes");

			var components = host.Word.ActiveDocument.VBProject.VBComponents.Cast<NetOffice.VBIDEApi.VBComponent>().ToDictionary(c => c.Name);
			// The existing module comes first, then the three added ones.
			Assert.Equal(new[] { "Modul1", "modBelmeToAI", "clsBelmeToAIClient", "clsBelmeToAIJson" }, components.Keys);
			Assert.Equal(NetOffice.VBIDEApi.Enums.vbext_ComponentType.vbext_ct_StdModule, components["modBelmeToAI"].Type);
			Assert.Equal(NetOffice.VBIDEApi.Enums.vbext_ComponentType.vbext_ct_ClassModule, components["clsBelmeToAIJson"].Type);
			string client = components["clsBelmeToAIClient"].CodeModule.Lines(1, components["clsBelmeToAIClient"].CodeModule.CountOfLines);
			Assert.StartsWith("'*****", client);
			Assert.Contains("BelmeTo (Standard Edition) built " + DateTime.Today.ToShortDateString(), client);
			Assert.Contains("v1/chat/completions", client);
		}

		[Fact]
		public void ImportVBAClasses_Unlicensed_ShowsTheMessage_AndAddsNothing()
		{
			Host host = this.Start();
			// The licence is taken away after the start, so only the import's own check can stop
			// it.
			host.AddIn.Settings.IsLicensed = false;

			List<string> dialogs = TestEnvironment.WithDialogs(() => host.Click("VBE_BarButton_Import_VBA_Classes"));

			// Exactly one dialog is shown, recorded as "BelmeTo", and no module is added.
			Assert.Equal(new[] { "BelmeTo" }, dialogs);
			Assert.Single(host.Word.ActiveDocument.VBProject.VBComponents.Cast<NetOffice.VBIDEApi.VBComponent>());
		}

		[Fact]
		public void RibbonCustomPrompt_SendsTheAnswerOfTheInputBox()
		{
			// OpenAIStreamResults is turned off, so the answer is written in one piece.
			Host host = this.Start("Das ist ein Satz.", "OpenAIApiKey=" + AIServiceFixture.Key, "OpenAIStreamResults=False");
			// 0 to 17 covers the whole sentence "Das ist ein Satz.".
			host.Word.Selection.SetRange(0, 17);

			TestEnvironment.WithDialogs(() => host.Click("btnBelmeTo_CustomPrompt"), form =>
			{
				if (form.Name == "frmInputBoxAddIn")
				{
					AnswerInputBox("Übersetze ins Englische")(form);
				}
			});

			// The expected answer is the fixture's prefix, the typed prompt, ": " and the selected
			// text.
			Assert.StartsWith("Antwort auf: Übersetze ins Englische: Das ist ein Satz.", host.Word.ActiveDocument.Content.Text);
		}

		[Fact]
		public void Ribbon_FollowsTheLanguageFile_AndShowUserRibbon()
		{
			// Without a language file: the embedded German ribbon.
			Assert.Contains("label=\"Umformulieren\"", this.Start().RibbonXml);
			// The first host is disconnected before Start creates a second one over another
			// folder.
			this._host.Disconnect();

			string folder = TestEnvironment.NewFolder();
			string xml = "<customUI xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\"><ribbon><tabs>"
				+ "<tab id=\"tabBelmeTo\" label=\"BelmeTo\" getVisible=\"Ribbon_GetVisible\"><group id=\"g\" label=\"Text\">"
				+ "<button id=\"btnBelmeTo_Reformulate\" tag=\"Reformulate\" label=\"Rephrase\" onAction=\"Ribbon_TextAction\" />"
				+ "</group></tab></tabs></ribbon></customUI>";
			File.WriteAllText(Path.Combine(folder, "English.xml"), xml);
			File.WriteAllText(Path.Combine(folder, "English.lng"), "VBE_BarButton_Explain_Code=Explain code\n");

			// English.xml sits beside English.lng with the same base name, and with that language
			// file the ribbon XML comes from it; ShowUserRibbon=False hides the tab.
			Host host = this.Start("", "LanguageFile=" + Path.Combine(folder, "English.lng"), "ShowUserRibbon=False");

			Assert.Equal(xml, host.RibbonXml);
			Assert.Contains(host.AddIn.Settings.CommandBarButtonList, b => b.Caption == "Explain code");
			// A hidden tab: Word shows none of its buttons.
			Assert.Throws<InvalidOperationException>(() => host.Click("btnBelmeTo_Reformulate"));
		}

		[Fact]
		public void SecondSetupGui_LeavesOneBar_AndOneSetOfEntries()
		{
			Host host = this.Start();

			// A second SetupGui on a running add-in; the counts below must not double.
			host.AddIn.Settings.SetupGui();

			Assert.Single(host.Word.VBE.CommandBars.Cast<CommandBar>(), b => b.Name == Setting.AddInBarName);
			Assert.Equal(10, Tags(host.Word.VBE.CommandBars[Setting.AddInBarName], "VBE_BarButton_").Count);
			Assert.Equal(10, host.AddIn.Settings.CommandBarButtonList.Count);
			Assert.Equal(5, Tags(host.Word.VBE.CommandBars["Code Window"], "VBE_ContextMenu_").Count);
		}

		[Fact]
		public void Disconnection_RemovesTheBarAndTheEntries_AndClosesTheLog()
		{
			Host host = this.Start();

			host.Disconnect();
			// Cleared so that Dispose does not disconnect this host a second time.
			this._host = null;

			// The bar indexer gives null for a bar that no longer exists.
			Assert.Null(host.Word.VBE.CommandBars[Setting.AddInBarName]);
			Assert.Empty(Tags(host.Word.VBE.CommandBars["Code Window"], "VBE_ContextMenu_"));
			Assert.Null(host.AddIn.Settings.LogFileHandler);
		}
	}
}
