/*
 * Runs the add-in's AI jobs end to end. Each test writes an ini into a new folder, connects a
 * WordHost Host over one VBA module holding Code, clicks a toolbar or ribbon tag, and waits for
 * the window or document text that results. The fixture's service answers "Antwort auf: " plus the
 * prompt and heads procedure code with a "' Prozedur:" line, and the assertions are built on that.
 * The last tests call OpenAIApiClient directly, for blocking, streamed, cut and failing requests,
 * the model list and file upload. Dispose closes every open window and disconnects the one host
 * kept in _host.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelmeTo;
using EvveTia;
using EvveTia.Forms;
using WordHost;
using Xunit;
using ZallaFen.FlatControls;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// The jobs that go to the AI text service, through the add-in as WordHost drives it and the
	/// stand-in service; and the client's own calls against the stand-in.
	/// </summary>
	public class AIServiceTests : IClassFixture<AIServiceFixture>, IDisposable
	{
		private const string Code = "Option Explicit\n\nPublic Function Doppelt(ByVal x As Long) As Long\n    Doppelt = x * 2\nEnd Function";
		private const string KeyLine = "OpenAIApiKey=" + AIServiceFixture.Key;

		/// <summary>
		/// Each Start overwrites this field, so only the last host a test starts is disconnected in
		/// Dispose.
		/// </summary>
		private Host _host;

		public void Dispose()
		{
			// The windows are closed before the add-in is disconnected, so the next test begins
			// with no add-in window open.
			TestEnvironment.CloseForms();
			if (this._host != null)
			{
				this._host.Disconnect();
			}
		}

		/// <summary>
		/// The add-in connected to Word with one module, in its own folder whose ini holds <paramref name="iniLines"/>.
		/// </summary>
		private Host Start(string text, params string[] iniLines)
		{
			string folder = TestEnvironment.NewFolder();
			// The ini takes its name from EvveTia._iniFile. Because every test has its own folder,
			// settings written by one test are never read by another.
			File.WriteAllLines(Path.Combine(folder, global::EvveTia.EvveTia._iniFile + ".ini"), iniLines);
			// A new ProgId per test gives each add-in instance its own registry key under
			// RegistryPath.
			var settings = new Setting { AddInPath = folder, AddInRegistryPath = TestEnvironment.RegistryPath, AddInProgId = Guid.NewGuid().ToString("N") };
			this._host = new Host(TestEnvironment.NewWord(text, "Modul1.bas", Code), new global::EvveTia.EvveTia(settings));
			this._host.Connect();
			// The procedure is selected, as a user selects it for the code jobs.
			this._host.Word.VBE.ActiveCodePane.SetSelection(3, 1, 5, 13);
			return this._host;
		}

		/// <summary>
		/// All the text a control and its children show.
		/// </summary>
		private static string Shown(Control control)
		{
			// Recursive: a control without children yields its text followed by a newline. Only
			// the containment of a substring is tested on the result, never where the texts of two
			// controls meet.
			return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(Shown));
		}

		private static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches every descendant. Single throws when no control, or more than one control,
			// of type T has that name.
			return parent.Controls.Find(name, true).OfType<T>().Single();
		}

		/// <summary>
		/// The code window once the answer's code is in it (a streamed answer first shows its prose).
		/// </summary>
		private static frmCodeCompletion CodeWindowWithAnswer()
		{
			frmCodeCompletion form = null;
			// Polls until the window is open and its code starts with the answer's "' " header
			// line and contains the end of the procedure.
			Assert.True(TestEnvironment.WaitFor(() => (form = (frmCodeCompletion)AddInHelpers.GetOpenForm("frmCodeCompletion")) != null
				&& form.CodeControl.Text.StartsWith("' ") && form.CodeControl.Text.Contains("End Function")),
				form == null ? "no code window" : form.CodeControl.Text);
			return form;
		}

		[Fact]
		public void Chat_AnswersAQuestion_AndWeiterContinuesTheCutAnswer()
		{
			Host host = this.Start("", KeyLine);
			host.Click("VBE_BarButton_BelmeTo_Chat");
			var chat = (frmOpenAI)AddInHelpers.GetOpenForm("frmOpenAI");
			// The stand-in counts words as tokens: its answer of 9 words is cut after 5.
			chat.Client.MaxTokens = 5;

			// SDFlatTextBox exposes its text through Texts.
			Find<SDFlatTextBox>(chat, "txtInput").Texts = "Wie lang ist ein Long in VBA?";
			Find<Button>(chat, "buttonSend").PerformClick();

			// With five tokens the answer keeps five words, "Antwort auf: Wie lang ist", so the
			// next assertion proves that "ein" was cut off.
			Assert.True(TestEnvironment.WaitFor(() => Shown(chat).Contains("Antwort auf: Wie lang ist")), Shown(chat));
			Assert.DoesNotContain("Antwort auf: Wie lang ist ein", Shown(chat));
			Button goOn = Find<Button>(chat, "buttonGoOn");
			// The cut answer is what shows the continue button, with the caption "Weiter".
			Assert.True(goOn.Visible);
			Assert.Equal("Weiter", goOn.Text);

			goOn.PerformClick();

			// Clicking it sends "Weiter" as the next prompt. The answer "Antwort auf: Weiter" has
			// three words and fits in five tokens, so it is complete and the button hides.
			Assert.True(TestEnvironment.WaitFor(() => Shown(chat).Contains("Antwort auf: Weiter")), Shown(chat));
			Assert.False(goOn.Visible);
		}

		[Fact]
		public void ExplainCode_ShowsTheAnswerToTheFencedCode()
		{
			Host host = this.Start("", KeyLine);

			host.Click("VBE_BarButton_Explain_Code");

			Form chat = AddInHelpers.GetOpenForm("frmOpenAI");
			// The explain job puts the selected procedure into its prompt behind a fixed German
			// question, and the answer shows the procedure's header line.
			Assert.True(TestEnvironment.WaitFor(() => Shown(chat).Contains("' Prozedur: Doppelt")), Shown(chat));
			Assert.Contains("Antwort auf: Erkläre mir den folgenden Code:", Shown(chat));
		}

		[Theory]
		[InlineData("VBE_BarButton_Complete_Code", true, false, "gpt-3.5-turbo")]
		[InlineData("VBE_BarButton_Complete_Code", false, true, "gpt-4o-mini")]
		[InlineData("VBE_ContextMenu_BarButton_Complete_Code", true, false, "gpt-3.5-turbo-instruct")]
		[InlineData("VBE_BarButton_Optimize_Code", false, false, "gpt-3.5-turbo")]
		[InlineData("VBE_BarButton_AddComments", true, true, "gpt-4o")]
		[InlineData("VBE_BarButton_Custom_Prompt", false, true, "gpt-3.5-turbo")]
		[InlineData("VBE_BarButton_Custom_Prompt", true, false, "gpt-3.5-turbo")]
		public void CodeJobs_FillTheCodeWindow_WithAlternativesWhenAskedFor(string tag, bool stream, bool alternatives, string engine)
		{
			// bool.ToString writes "True" or "False" into the ini lines.
			Host host = this.Start("", KeyLine, "OpenAIStreamResults=" + stream, "UseCodeAlternatives=" + alternatives, "OpenAIDefaultCodeEngine=" + engine);

			// The custom prompt job asks for its instruction in an input box, which is filled in
			// and accepted. Any other dialog is closed.
			TestEnvironment.WithDialogs(() => host.Click(tag), form =>
			{
				if (form is frmInputBoxAddIn)
				{
					Find<TextBox>(form, "txtInput").Text = "Mach es schneller";
					form.AcceptButton.PerformClick();
				}
				else
				{
					form.Close();
				}
			});

			frmCodeCompletion window = CodeWindowWithAnswer();
			// CR is trimmed and empty lines are dropped, so only code lines count. The missing
			// "Option Explicit" shows that only the selection was sent.
			Assert.Equal(new[] { "' Prozedur: Doppelt", "Public Function Doppelt(ByVal x As Long) As Long", "    Doppelt = x * 2", "End Function" },
				window.CodeControl.Text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0));
			Button switchCode = Find<Button>(window, "btnSwitchCode");
			// WaitFor returns false on timeout. A window that must show the switch button gets 5
			// seconds; one that must not keeps the negative case to half a second.
			Assert.Equal(alternatives, TestEnvironment.WaitFor(() => switchCode.Visible, alternatives ? 5000 : 500));
			if (alternatives)
			{
				switchCode.PerformClick();
				// The second answer of a request with alternatives starts with "' Alternative 1",
				// as the client test below shows.
				Assert.True(TestEnvironment.WaitFor(() => window.CodeControl.Text.StartsWith("' Alternative 1")), window.CodeControl.Text);
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void RegenerateButton_SendsTheWindowsCode(bool stream)
		{
			Host host = this.Start("", KeyLine, "OpenAIStreamResults=" + stream);
			host.Click("VBE_BarButton_Complete_Code");
			frmCodeCompletion window = CodeWindowWithAnswer();
			// btnReload sends the window's current code, not the module's, so the new answer is
			// headed "' Prozedur: Neu".
			window.CodeControl.Text = "Sub Neu()\nEnd Sub";

			Find<Button>(window, "btnReload").PerformClick();

			Assert.True(TestEnvironment.WaitFor(() => window.CodeControl.Text.Replace("\r", "").TrimEnd() == "' Prozedur: Neu\nSub Neu()\nEnd Sub"), window.CodeControl.Text);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void RibbonTextAction_RewritesTheSelection(bool stream)
		{
			Host host = this.Start("Das ist ein Satz. Der bleibt.", KeyLine, "OpenAIStreamResults=" + stream);
			// Characters 0 to 17 are "Das ist ein Satz.". The answer replaces just that part, so
			// the expected document is the answer followed by " Der bleibt.", which is left
			// untouched.
			host.Word.Selection.SetRange(0, 17);

			host.Click("btnBelmeTo_Reformulate");

			string expected = "Antwort auf: " + OpenAIHelpers.Prompts["Reformulate"] + "Das ist ein Satz. Der bleibt.";
			Assert.True(TestEnvironment.WaitFor(() => host.Word.ActiveDocument.Content.Text == expected), host.Word.ActiveDocument.Content.Text);
		}

		[Fact]
		public void WrongKey_TheServicesErrorComesUpInAMessageBox()
		{
			// With streaming off, the request takes the blocking path, and its failure is shown in
			// a message box.
			Host host = this.Start("", "OpenAIApiKey=sk-falsch", "OpenAIStreamResults=False");
			string message = null;

			TestEnvironment.WithDialogs(() =>
			{
				host.Click("VBE_BarButton_Complete_Code");
				// The action waits until the handler has read the box, so message is set before
				// WithDialogs returns.
				TestEnvironment.WaitFor(() => message != null);
			}, form =>
			{
				// Mono's message box keeps its text in a field of the form.
				message = string.Join("\n", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
					.Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)));
				// Every private string field is joined, so the assertion finds the text whatever
				// the field is called.
				form.Close();
			});

			Assert.Contains("(401) Unauthorized", message);
			// After the failure the code window stays open and empty.
			Assert.Equal("", ((frmCodeCompletion)AddInHelpers.GetOpenForm("frmCodeCompletion")).CodeControl.Text);
		}

		[Fact]
		public void ApiClient_CompletesStreamsListsModelsAndKeepsFiles()
		{
			var client = new OpenAIApiClient(AIServiceFixture.Key, "");
			// The first line, Chinese text without spaces, comes back as one event of the stream,
			// longer than two of the client's 1024-byte blocks.
			string code = string.Concat(Enumerable.Repeat("请解释这段代码的每一个步骤。", 60)) + "\n" + string.Join("\n", Enumerable.Range(1, 30).Select(i => "Sub Schritt" + i + "()\n    Debug.Print \"Größe " + i + "\"\nEnd Sub"));
			// The blocking call returns the whole answer. Its end, the last of the 30 procedures
			// with its header and the closing fence, shows that nothing was lost after the long
			// multibyte first line.
			string whole = client.GetCompletionResult(code).ToString();
			Assert.True(client.LastPromptComplete);
			Assert.Contains("' Prozedur: Schritt30\nSub Schritt30()\n    Debug.Print \"Größe 30\"\nEnd Sub\n```", whole);

			// The history is cleared so the streamed request sends the same prompt and can be
			// compared with the blocking answer.
			client.ClearPromptsAndAnswers();
			client.UseStream = true;
			// N = 2 asks for two answers in one stream.
			client.N = 2;
			OpenAIStreamProcessor processor = null;
			// Finished hands over the processor, which holds all the answers once the stream ends.
			client.OpenAIStreaming_Finished += (sender, e) => processor = e.Processor;
			client.StartCompletionResultStreamingTask(code, "1");
			Assert.True(TestEnvironment.WaitFor(() => processor != null));
			Assert.Equal(whole, processor.Answers[0]);
			// The second answer equals the first, with "' Alternative 1" inserted right after the
			// opening vba fence.
			Assert.Equal(whole.Replace("```vba\n", "```vba\n' Alternative 1\n"), processor.Answers[1]);

			processor = null;
			client.MaxTokens = 3;
			// "Hallo Welt" would be answered with four words. Three tokens cut it to "Antwort auf:
			// Hallo", and the finish reason becomes "length".
			client.StartCompletionResultStreamingTask("Hallo Welt", "2");
			Assert.True(TestEnvironment.WaitFor(() => processor != null));
			Assert.Equal("Antwort auf: Hallo", processor.Answers[0]);
			Assert.Equal("length", client.LastFinishedReason);

			Assert.Contains(client.Engines, e => e.id == "gpt-4o-mini");

			string file = Path.Combine(TestEnvironment.NewFolder(), "daten.jsonl");
			// The content is 15 characters plus the newline, 16 bytes, which the file listing
			// reports as the string "16".
			File.WriteAllText(file, "{\"prompt\": \"a\"}\n");
			string id = client.UploadFile(file);
			Assert.Contains(client.Files, f => f.id == id && f.filename == "daten.jsonl" && f.bytes == "16");
			Assert.True(client.DeleteFile(id));
			Assert.DoesNotContain(client.Files, f => f.id == id);
		}

		[Theory]
		[InlineData("gpt-3.5-turbo")]
		[InlineData("gpt-3.5-turbo-instruct")]
		public void ApiClient_SendsQuotesBackslashesAndLineBreaksAsTheyAre(string engine)
		{
			var client = new OpenAIApiClient(AIServiceFixture.Key, "") { Engine = engine };

			// Only the first line is echoed in the answer. Its quotes and backslash come back
			// unchanged, so their escaping in the request survives the round trip, for both the
			// chat and the instruct engine.
			OpenAIResponse response = client.GetCompletionResult("Debug.Print \"C:\\Temp\"" + Environment.NewLine + "End Sub");

			Assert.Equal("Antwort auf: Debug.Print \"C:\\Temp\"", response.ToString());
		}

		[Fact]
		public void ApiClient_CancelledStreams_LeaveNoConnectionOpen()
		{
			var client = new OpenAIApiClient(AIServiceFixture.Key, "") { UseStream = true };
			// Every stream is cancelled at its first chunk.
			client.OpenAIChunk_Recieved += (sender, e) => e.Processor.CancelStream = true;

			// The client opens two connections to a service at a time, so a third stream needs one
			// that an earlier stream gave back.
			for (int i = 0; i < 3; i++)
			{
				// Unlike the Task variant above, this call is followed by assertions without
				// polling, so each stream has ended before the next one starts.
				client.StartCompletionResultStreaming(string.Join(" ", Enumerable.Repeat("Wort", 50)), i.ToString());
			}

			// No errors and three answers: the third stream got a connection, so the cancelled
			// ones gave theirs back.
			Assert.Empty(client.Errors);
			Assert.Equal(3, client.Answers.Count);
		}

		[Fact]
		public void ApiClient_ServiceUnreachable_UploadAndStreamRecordTheError()
		{
			// The variable is saved and restored in finally, so later tests reach the fixture's
			// service again.
			string url = Environment.GetEnvironmentVariable("OPENAI_BASE_URL");
			OpenAIApiClient client;
			try
			{
				// Nothing listens on port 9.
				Environment.SetEnvironmentVariable("OPENAI_BASE_URL", "http://127.0.0.1:9/");
				// The client is built while the variable points to the closed port. It is restored
				// before the client is used, so the base address is taken at construction.
				client = new OpenAIApiClient(AIServiceFixture.Key, "") { UseStream = true };
			}
			finally
			{
				Environment.SetEnvironmentVariable("OPENAI_BASE_URL", url);
			}
			string file = Path.Combine(TestEnvironment.NewFolder(), "daten.jsonl");
			File.WriteAllText(file, "{\"prompt\": \"a\"}\n");

			// A failed upload returns an empty id.
			Assert.Equal("", client.UploadFile(file));
			client.StartCompletionResultStreaming("Hallo", "1");

			// One error from the upload and one from the stream. LastPromptComplete is still set
			// after the failed stream.
			Assert.Equal(2, client.Errors.Count);
			Assert.True(client.LastPromptComplete);
		}
	}
}
