/*
 * Tests that drive a Word instance from TestEnvironment holding a VBA module, and check
 * NetOfficeHelpers, VBECodeModule, VBEEnvironment and AddInHelpers against it. Each test builds
 * its own Word and Setting, puts a pane selection or caret where the helper reads it, calls the
 * helper and compares the result with lines cut from the Code constant by CodeLines. Pane lines
 * and columns are 1-based. Code read through GetCode_Context is joined with CRLF and has no final
 * break, while ProcCode from VBECodeModule ends with one. The environment tests poll IsLoaded
 * through WaitFor before they read the mapping table.
 */
using System;
using System.IO;
using System.Linq;
using BelmeTo;
using EvveTia;
using EvveTia.Forms;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using Xunit;
using ZallaFen;
using ZallaFen.VBE;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// The add-in's jobs on Word and its VBA editor: code context, modules, references, the
	/// command bar, procedures, the module mapping table, replacing code and bold markers.
	/// </summary>
	public class NetOfficeTests
	{
		// Lines 1-10 of Module1.
		private const string Code =
			"Option Explicit\r\n" +
			"\r\n" +
			"' Adds two numbers\r\n" +
			"Public Function Add(a As Long, b As Long) As Long\r\n" +
			"    Add = a + b\r\n" +
			"End Function\r\n" +
			"\r\n" +
			"Public Sub Hello()\r\n" +
			"    MsgBox \"Hallo\"\r\n" +
			"End Sub\r\n";

		private static string[] CodeLines(int first, int last)
		{
			// Returns the inclusive, 1-based line range first..last of Code; CodeLines(4, 6) skips
			// 3 and takes 3, giving Add's header, body and End Function.
			return StringUtilities.SplitInLines(Code).Skip(first - 1).Take(last - first + 1).ToArray();
		}

		[Fact]
		public void GetCode_Context_ReadsThePaneSelection_AndTheProcedureAroundTheCaret()
		{
			// The first argument is the document text, left empty; the pair after it names the
			// module and its source.
			var word = TestEnvironment.NewWord("", "Module1.bas", Code);
			Setting settings = TestEnvironment.NewSetting(word);
			var pane = word.VBE.ActiveCodePane;

			pane.SetSelection(4, 1, 6, 13);
			VBECodeSelection selected = NetOfficeHelpers.GetCode_Context(settings);
			Assert.Equal("Module1", selected.Modulename);
			Assert.Equal(new[] { 4, 6 }, new[] { selected.StartLine, selected.EndLine });
			Assert.Equal(string.Join("\r\n", CodeLines(4, 6)), selected.Code);

			// A caret in Hello's body gives the whole of Hello, 1-based.
			pane.SetSelection(9, 5, 9, 5);
			VBECodeSelection hello = NetOfficeHelpers.GetCode_Context(settings, NetOfficeHelpers.GetCode_Position(settings), true);
			Assert.Equal(new[] { 8, 10 }, new[] { hello.StartLine, hello.EndLine });
			Assert.Equal(string.Join("\r\n", CodeLines(8, 10)), hello.Code);

			// The comment above Add belongs to it, unless comments are left out.
			pane.SetSelection(5, 1, 5, 1);
			VBECodePosition inAdd = NetOfficeHelpers.GetCode_Position(settings);
			Assert.Equal(3, NetOfficeHelpers.GetCode_Context(settings, inAdd, true).StartLine);
			Assert.Equal(4, NetOfficeHelpers.GetCode_Context(settings, inAdd, false).StartLine);
		}

		[Fact]
		public void ImportModuleFromString_AddsStandardAndClassModules_AndRefusesATakenName()
		{
			var word = TestEnvironment.NewWord("", "Module1.bas", Code);
			Setting settings = TestEnvironment.NewSetting(word);

			Assert.True(NetOfficeHelpers.ImportModuleFromString(settings, "Helfer.bas", "Public Sub Eins()\r\nEnd Sub\r\n"));
			Assert.True(NetOfficeHelpers.ImportModuleFromString(settings, "Kunde.cls", "Public Name As String\r\n"));
			Assert.False(NetOfficeHelpers.ImportModuleFromString(settings, "Helfer.bas", "Public Sub Zwei()\r\nEnd Sub\r\n"));

			Assert.Equal(new[] { "Module1", "Helfer" }, NetOfficeHelpers.GetStandardModules(settings));
			Assert.Equal(new[] { "Kunde" }, NetOfficeHelpers.GetClassModules(settings));
			// The imported text ended in CRLF, but the module code comes back without that final
			// break.
			Assert.Equal("Public Sub Eins()\r\nEnd Sub", NetOfficeHelpers.GetCode_ModuleCode(settings, "Helfer"));
			Assert.Equal(string.Join("\r\n", CodeLines(1, 10)), NetOfficeHelpers.GetCode_ModuleCode(settings, "Module1"));
			// A module that does not exist gives an empty string, not an exception.
			Assert.Equal("", NetOfficeHelpers.GetCode_ModuleCode(settings, "Fehlt"));
		}

		[Fact]
		public void References_AreListedChecked_AndAddedByGuidOrPath_AndABrokenOneIsFound()
		{
			Setting settings = TestEnvironment.NewSetting(TestEnvironment.NewWord());
			const string scripting = "{420B2830-E718-11CF-893D-00A0C9054228}";

			// A new document starts with these four references, in this order.
			Assert.Equal(new[] { "VBA", "Word", "stdole", "Office" }, NetOfficeHelpers.GetReferences(settings));
			Assert.True(NetOfficeHelpers.CheckReference(settings, "Office"));
			Assert.False(NetOfficeHelpers.CheckReference(settings, "Scripting"));

			Assert.True(NetOfficeHelpers.AddReference_Guid(settings, scripting));
			Assert.True(NetOfficeHelpers.CheckReference(settings, "Scripting"));
			// Adding a reference that is already present returns false.
			Assert.False(NetOfficeHelpers.AddReference_Guid(settings, scripting));

			string library = Path.Combine(TestEnvironment.NewFolder(), "Werkzeuge.dotm");
			// A path to a file that does not exist yet is refused.
			Assert.False(NetOfficeHelpers.AddReference_Path(settings, library));
			File.WriteAllText(library, "");
			Assert.True(NetOfficeHelpers.AddReference_Path(settings, library));
			// With true, only broken references are listed; the library file still exists, so the
			// list is empty.
			Assert.Empty(NetOfficeHelpers.GetReferences(settings, true));
			File.Delete(library);
			// Once the file is deleted the reference is broken and is listed by the file's name
			// without its extension.
			Assert.Equal(new[] { "Werkzeuge" }, NetOfficeHelpers.GetReferences(settings, true));
		}

		[Fact]
		public void CommandBarPosition_StoredAndRestored_PlacesAnotherBarAlike()
		{
			var word = TestEnvironment.NewWord();
			Setting settings = TestEnvironment.NewSetting(word);
			CommandBar bar = word.VBE.CommandBars.Add("Gespeichert");
			bar.Position = MsoBarPosition.msoBarLeft;
			bar.RowIndex = 2;
			// Left 0 and Top 140 are set after Position and RowIndex, and all four values must
			// come back on the second bar.
			bar.Left = 0;
			bar.Top = 140;
			bar.Visible = true;

			ParamString stored = NetOfficeHelpers.GetCommandBarPosition(settings, bar);
			// Stored as the setting keeps it, then read back as SetupGui does.
			ParamString read = new ParamString(stored.String);
			read.ParamDelimiter = ";";
			CommandBar other = word.VBE.CommandBars.Add("Wiederhergestellt");
			NetOfficeHelpers.SetCommandBarPosition(settings, other, read);

			Assert.Equal(MsoBarPosition.msoBarLeft, other.Position);
			Assert.Equal(new[] { 2, 0, 140 }, new[] { other.RowIndex, other.Left, other.Top });
			Assert.True(other.Visible);
		}

		[Fact]
		public void AssignHotKey_ShowsTheShortcutOnTheTaggedButton_AndRemoveHotKeyClearsIt()
		{
			var word = TestEnvironment.NewWord();
			Setting settings = TestEnvironment.NewSetting(word);
			CommandBar bar = word.VBE.CommandBars.Add(Setting.AddInBarName);
			// A differently tagged button goes first, so AssignHotKey has to find its button by
			// tag, not by position.
			bar.Controls.Add(MsoControlType.msoControlButton).Tag = "VBE_BarButton_Explain_Code";
			CommandBarControl control = bar.Controls.Add(MsoControlType.msoControlButton);
			control.Tag = "VBE_BarButton_Complete_Code";
			// The control is wrapped as a CommandBarButton so its ShortcutText can be read.
			var button = new CommandBarButton(control, control.UnderlyingObject);

			NetOfficeHelpers.AssignHotKey(settings, "VBE_BarButton_Complete_Code", HotKey.Parse("Ctrl + Shift + K"));
			Assert.Equal("Ctrl + Shift + K", button.ShortcutText);

			NetOfficeHelpers.RemoveHotKey(settings, "VBE_BarButton_Complete_Code");
			Assert.Equal("", button.ShortcutText);
		}

		[Fact]
		public void VBECodeModule_ListsTheProcedures_WithNameCodeAndSignature()
		{
			var word = TestEnvironment.NewWord("", "Module1.bas", Code);

			var module = new VBECodeModule(word, "Module1");

			Assert.True(module.IsValid);
			// Procedures come in module order, and Option Explicit and the comment line yield no
			// entry.
			Assert.Equal(new[] { "Add", "Hello" }, module.Procedures.Select(p => p.ProcName));
			VBECodeProcedure add = module.GetProcedure("Add");
			// Unlike the GetCode_Context result, ProcCode ends in CRLF, and Add's comment line is
			// not part of it.
			Assert.Equal(string.Join("\r\n", CodeLines(4, 6)) + "\r\n", add.ProcCode);
			Assert.Equal("Long", add.Signature.ReturnType);
			Assert.Equal(new[] { "a", "b" }, add.Signature.Parameters.Select(p => p.Name));
			Assert.Equal(string.Join("\r\n", CodeLines(8, 10)) + "\r\n", module.GetProcedure("Hello").ProcCode);
		}

		[Theory]
		[InlineData("Erste", 1, 2)]
		[InlineData("Letzte", 3, 5)]
		public void VBECodeModule_ReadsTheWholeProcedure_OnLineOneOrRightAfterAnother(string name, int first, int last)
		{
			const string adjoining = "Public Sub Erste()\r\nEnd Sub\r\nPublic Sub Letzte(a As Long)\r\n    Debug.Print a\r\nEnd Sub";
			var word = TestEnvironment.NewWord("", "Module1.bas", adjoining);

			string code = new VBECodeModule(word, "Module1").GetProcedure(name).ProcCode;

			// ProcCode still ends in CRLF, even for Letzte, whose last line has none in the
			// module.
			Assert.Equal(string.Join("\r\n", StringUtilities.SplitInLines(adjoining).Skip(first - 1).Take(last - first + 1)) + "\r\n", code);
		}

		[Fact]
		public void VBECodeModule_SelectsAProcedureAtTheModulesEnd_WhoseEndLineCarriesAComment()
		{
			// The two comment lines above Alter are not part of the selection, and the procedure
			// ends the module with a trailing comment.
			var word = TestEnvironment.NewWord("", "Module1.bas", "Option Explicit\r\n' Alter\r\n' in Jahren\r\nPublic Function Alter() As Long\r\nEnd Function ' Ende");

			VBECodeSelection selection = new VBECodeModule(word, "Module1").GetProcedure("Alter").GetCodeSelection();

			Assert.Equal("Public Function Alter() As Long\r\nEnd Function ' Ende\r\n", selection.Code);
			// EndColumn is the full length of the last line, comment included: 19 characters.
			Assert.Equal("End Function ' Ende".Length, selection.EndColumn);
		}

		[Fact]
		public void VBECodeModule_GivesNoPosition_ToADeclareStatement()
		{
			// Inserts a Declare line between Option Explicit and Add, so the module gains a
			// procedure-like line without a body.
			var word = TestEnvironment.NewWord("", "Module1.bas", Code.Replace("Option Explicit\r\n", "Option Explicit\r\nPrivate Declare PtrSafe Function GetTickCount Lib \"kernel32\" () As Long\r\n"));

			var module = new VBECodeModule(word, "Module1");

			// Procedures whose GetCodePosition is null are filtered out; after that filter only
			// Add and Hello remain, so the Declare line gets no position.
			Assert.Equal(new[] { "Add", "Hello" }, module.Procedures.Where(p => p.GetCodePosition() != null).Select(p => p.ProcName));
		}

		[Theory]
		[InlineData("Module1")]
		[InlineData("Fehlt")]
		public void VBECodeModule_FillProcedures_ListsTheGivenModulesProcedures(string first)
		{
			var word = TestEnvironment.NewWord("", "Module1.bas", Code, "Kunde.cls", "Public Function Alter() As Long\r\nEnd Function\r\n");
			// With "Fehlt" the constructor gets a module name that is not in the project.
			var module = new VBECodeModule(word, first);

			// FillProcedures reads Kunde's code module, and afterwards the list holds only Kunde's
			// Alter, not Module1's Add and Hello, whichever name the constructor got.
			module.FillProcedures(word.VBE.ActiveVBProject.VBComponents["Kunde"].CodeModule);

			Assert.Equal(new[] { "Alter" }, module.Procedures.Select(p => p.ProcName));
		}

		[Fact]
		public void VBECodeModule_ListsOnlyDeclarations_NotLinesThatNameSubOrFunction()
		{
			// The If line has "Function" inside a string and the next line has "Exit Sub"; neither
			// counts as a declaration.
			var word = TestEnvironment.NewWord("", "Module1.bas", "Public Sub Eins()\r\n    If IsEmpty(Now()) Then MsgBox \"Function fehlt\"\r\n    Exit Sub ' fertig\r\nEnd Sub\r\nSub Zwei()\r\nEnd Sub");

			Assert.Equal(new[] { "Eins", "Zwei" }, new VBECodeModule(word, "Module1").Procedures.Select(p => p.ProcName));
		}

		[Fact]
		public void VBEEnvironment_MapsEveryModulesProcedures_AndReloadsOneModule()
		{
			var word = TestEnvironment.NewWord("", "Module1.bas", Code, "Kunde.cls", "Public Function Alter() As Long\r\nEnd Function\r\n");
			var environment = new VBEEnvironment(TestEnvironment.NewSetting(word));
			// Each row becomes "module.procedure.flag", sorted so the order of loading does not
			// matter; the flag is True for the Public procedures and False for the Private Neu.
			Func<string[]> rows = () => environment.MappingTable.Select().Select(r => r[0] + "." + r[1] + "." + r[2]).OrderBy(s => s).ToArray();

			environment.ReloadEnvironment();
			// Loading is awaited: the rows are read only once IsLoaded is true.
			Assert.True(TestEnvironment.WaitFor(() => environment.IsLoaded));
			Assert.Equal(new[] { "Kunde.Alter.True", "Module1.Add.True", "Module1.Hello.True" }, rows());

			// Inserts after the 10 existing lines: a blank line, then a Private Sub Neu.
			word.VBE.ActiveVBProject.VBComponents["Module1"].CodeModule.InsertLines(11, "\r\nPrivate Sub Neu()\r\nEnd Sub");
			environment.ReloadSingleModule("Module1");
			Assert.True(TestEnvironment.WaitFor(() => environment.IsLoaded));
			// LastLoadedModule names the module the single reload read.
			Assert.Equal("Module1", environment.LastLoadedModule);
			Assert.Equal(new[] { "Kunde.Alter.True", "Module1.Add.True", "Module1.Hello.True", "Module1.Neu.False" }, rows());
		}

		[Fact]
		public void VBEEnvironment_WithoutADocument_LoadsNoModules()
		{
			// A bare Word application with no document open.
			var environment = new VBEEnvironment(TestEnvironment.NewSetting(new NetOffice.WordApi.Application()));

			environment.ReloadEnvironment();

			Assert.True(TestEnvironment.WaitFor(() => environment.IsLoaded));
			Assert.Empty(environment.MappingTable.Rows);
		}

		[Fact]
		public void ReplaceCode_PutsTheCodeWindowsTextInPlaceOfTheProcedureAtTheCaret()
		{
			var word = TestEnvironment.NewWord("", "Module1.bas", Code);
			Setting settings = TestEnvironment.NewSetting(word);
			word.VBE.ActiveCodePane.SetSelection(9, 1, 9, 1);
			const string newHello = "Public Sub Hello()\r\n    MsgBox \"Servus\"\r\n    Beep\r\nEnd Sub";

			using (var form = new frmCodeCompletion(settings))
			{
				var task = new OpenAIBackgroundTask(settings);
				task.CurrentSelection = NetOfficeHelpers.GetCode_Context(settings, NetOfficeHelpers.GetCode_Position(settings), true);
				form.CurrentTask = task;
				form.CodeControl.Text = newHello;

				// The selection stored on the form's task marks which lines of the module get the
				// form's code text.
				AddInHelpers.ReplaceCode(form, settings, false);
			}

			Assert.Equal(string.Join("\r\n", CodeLines(1, 7)) + "\r\n" + newHello, NetOfficeHelpers.GetCode_ModuleCode(settings, "Module1"));
		}

		[Fact]
		public void FormatTextInSelection_TurnsTextBetweenDoubleAsterisksBold()
		{
			var word = TestEnvironment.NewWord("Das ist **wichtig** und **klar**.");
			var selection = word.Selection;

			// A Word wildcard pattern: [!\*]* matches a run of characters that are not asterisks,
			// so each match is one "**...**" group, and the "**" markers are removed from it.
			AddInHelpers.FormatTextInSelection(selection, @"\*\*[!\*]*\*\*", "**");

			Assert.Equal("Das ist wichtig und klar.", word.ActiveDocument.Content.Text);
			// 0 = not bold, -1 = bold (Word's True).
			int[] bold = new[] { new[] { 0, 8 }, new[] { 8, 15 }, new[] { 15, 20 }, new[] { 20, 24 } }
				.Select(span => { selection.SetRange(span[0], span[1]); return selection.Range.Font.Bold; }).ToArray();
			Assert.Equal(new[] { 0, -1, 0, -1 }, bold);
		}
	}
}
