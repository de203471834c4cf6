using System.Linq;
using BelmeTo;
using EvveTia;
using EvveTia.Forms;
using Xunit;
using ZallaFen;
using ZallaFen.VBE;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// Procedures at the caret, their names, signatures and code, replacing the selected lines, and
	/// the text action with its markers.
	/// </summary>
	public class ProcedureAndTextActionTests : IClassFixture<AIServiceFixture>
	{
		// The first procedure starts on line 1.
		private const string Code =
			"Public Sub Erste()\r\n" +
			"End Sub\r\n" +
			"' Verdoppelt\r\n" +
			"Public Function Doppelt(x As Long) As Long\r\n" +
			"    Doppelt = x * 2\r\n" +
			"End Function\r\n" +
			"Sub Ohne()\r\n" +
			"End Sub\r\n" +
			"Public Sub Letzte(a As Long)\r\n" +
			"    Debug.Print a\r\n" +
			"End Sub";

		private static VBECodeSelection ContextAt(Setting settings, int line)
		{
			// Selecting an empty range at column 1 puts the caret on the given line.
			settings.WordApplication.VBE.ActiveCodePane.SetSelection(line, 1, line, 1);
			return NetOfficeHelpers.GetCode_Context(settings, NetOfficeHelpers.GetCode_Position(settings), true);
		}

		[Theory]
		[InlineData(1, 1, 2)]
		[InlineData(6, 3, 6)]
		[InlineData(11, 9, 11)]
		// A header without an access keyword.
		[InlineData(8, 7, 8)]
		public void GetCode_Context_TakesTheProcedureAtTheCaret_OnItsFirstOrLastLine(int caret, int start, int end)
		{
			Setting settings = TestEnvironment.NewSetting(TestEnvironment.NewWord("", "Modul1.bas", Code));

			VBECodeSelection context = ContextAt(settings, caret);

			Assert.Equal(new[] { start, end }, new[] { context.StartLine, context.EndLine });
		}

		[Fact]
		public void ReplaceCode_AfterAPaneSelection_ReplacesExactlyTheSelectedLines()
		{
			var word = TestEnvironment.NewWord("", "Modul1.bas", Code);
			Setting settings = TestEnvironment.NewSetting(word);
			word.VBE.ActiveCodePane.SetSelection(4, 1, 6, 13);

			using (var form = new frmCodeCompletion(settings))
			{
				var task = new OpenAIBackgroundTask(settings);
				// Without a position, GetCode_Context takes the pane selection as it is.
				task.CurrentSelection = NetOfficeHelpers.GetCode_Context(settings);
				form.CurrentTask = task;
				form.CodeControl.Text = "Public Function Doppelt(x As Long) As Long\r\n    Doppelt = x + x\r\nEnd Function";
				AddInHelpers.ReplaceCode(form, settings, false);
			}

			Assert.Equal(Code.Replace("x * 2", "x + x"), NetOfficeHelpers.GetCode_ModuleCode(settings, "Modul1"));
		}

		[Fact]
		public void TextAction_WithoutASelection_RewritesTheWholeDocument()
		{
			var word = TestEnvironment.NewWord("Ein Satz ohne Auswahl.");
			Setting settings = TestEnvironment.NewSetting(word);
			settings.OpenAIApiKey = AIServiceFixture.Key;

			// The fixture's service answers with a fixed prefix, then the prompt text for
			// "Reformulate", then the whole document text, since nothing is selected.
			string expected = "Antwort auf: " + OpenAIHelpers.Prompts["Reformulate"] + "Ein Satz ohne Auswahl.";

			// An error would show a message box.
			Assert.Empty(TestEnvironment.WithDialogs(() =>
			{
				AddInHelpers.DoOpenAITextAction("Reformulate", settings);
				// The answer arrives after the call returns, so the test waits until the document
				// holds it.
				TestEnvironment.WaitFor(() => word.ActiveDocument.Content.Text == expected);
			}));
			Assert.Equal(expected, word.ActiveDocument.Content.Text);
		}

		[Theory]
		[InlineData("Public Sub Foo(a As Long)", "Foo")]
		[InlineData("Public Property Get Name() As String", "Name")]
		public void GetCode_ProcName_EndsTheNameAtTheParameterList(string line, string name)
		{
			// The name ends at the opening parenthesis, and "Property Get" before it is skipped.
			Assert.Equal(name, NetOfficeHelpers.GetCode_ProcName(line));
		}

		[Fact]
		public void FormatTextInSelection_GrowsOnlyTheTripleAsteriskRuns()
		{
			var word = TestEnvironment.NewWord("***Titel*** und **fett**");
			var selection = word.Selection;

			// As the streamed text action formats its answer.
			AddInHelpers.FormatTextInSelection(selection, @"\*\*\*[!\*]*\*\*\*", "***");
			AddInHelpers.FormatTextInSelection(selection, @"\*\*[!\*]*\*\*", "**");

			Assert.Equal("Titel und fett", word.ActiveDocument.Content.Text);
			selection.SetRange(0, 5);
			float title = selection.Range.Font.Size;
			selection.SetRange(10, 14);
			// The title, marked with three asterisks, is one point larger than the text marked
			// with two, which keeps size 11.
			Assert.Equal(new[] { 12f, 11f }, new[] { title, selection.Range.Font.Size });
		}

		[Fact]
		public void Signatures_AndCodeOfProcedures_WithoutModifierOrOfProperties()
		{
			// A header with no Public or Private still yields its return type.
			Assert.Equal("Long", VBECodeAnalyzer.ExtractFunctionSignature("Function F() As Long").ReturnType);

			var word = TestEnvironment.NewWord("", "Kunde.cls", "Private mName As String\r\n\r\nPublic Property Get Name() As String\r\n    Name = mName\r\nEnd Property");
			VBECodeProcedure name = new VBECodeModule(word, "Kunde").Procedures.Single();
			Assert.Equal("Public Property Get Name() As String\r\n    Name = mName\r\nEnd Property", name.ProcCode.Trim());
		}
	}
}
