/*
 * Tests for Setting and AddInHelpers: the shared and per-user ini files, the trial licence kept in
 * the ini and the registry, licence files, translation from language files, saved form positions,
 * the log, errors stored under the add-in's registry key, and the text jobs that split answers
 * into code blocks, trim messages, fill the disclaimer and type call arguments. Most tests create
 * a Setting over a fresh folder with TestEnvironment.NewSetting, and pass loadLicense: false where
 * the licence does not matter. A second Setting over the same folder reads back what the first one
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvveTia;
using EvveTia.Forms;
using Microsoft.Win32;
using Xunit;
using ZallaFen.Encryption;
using ZallaFen.VBE;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// Settings, licence, language, window positions, log and the text jobs of AddInHelpers, as
	/// the add-in's own code uses them.
	/// </summary>
	public class SettingTests
	{
		private static string UserIni(string folder)
		{
			// The per-user ini sits beside the shared one, with an underscore and the Windows user
			// name added to the base name.
			return Path.Combine(folder, global::EvveTia.EvveTia._iniFile + "_" + Environment.UserName + ".ini");
		}

		private static RegistryKey AddInKey(Setting settings)
		{
			// CreateSubKey opens the key or creates it under HKEY_CURRENT_USER; path and ProgId
			// are joined as they are, so the separator must be part of AddInRegistryPath.
			return Registry.CurrentUser.CreateSubKey(settings.AddInRegistryPath + settings.AddInProgId);
		}

		#region Settings

		[Fact]
		public void ValuesSetThroughSetting_AreInTheIni_AndComeBackInANewSetting()
		{
			string folder = TestEnvironment.NewFolder();
			Setting first = TestEnvironment.NewSetting(folder: folder, loadLicense: false);
			// The value itself holds an "=", which must survive both the write and the read-back.
			first.OpenAIApiKey = "sk-abc=def";
			first.EnableLogging = true;
			first.Shortcut_CompleteCode = "Ctrl+Shift+K";

			// Setting a property writes to the ini at once; no save call comes first.
			Assert.Contains("OpenAIApiKey=sk-abc=def", File.ReadAllText(UserIni(folder)));

			Setting second = TestEnvironment.NewSetting(folder: folder, loadLicense: false);
			Assert.Equal("sk-abc=def", second.OpenAIApiKey);
			Assert.True(second.EnableLogging);
			Assert.Equal("Ctrl+Shift+K", second.Shortcut_CompleteCode);
			// Unset values give the property's default.
			Assert.True(second.OpenAIStreamResults);
		}

		[Fact]
		public void InitSettings_ReadsThePerUserIni_ElseTheSharedOne()
		{
			string folder = TestEnvironment.NewFolder();
			// Only the shared ini exists at first.
			File.WriteAllText(Path.Combine(folder, "BelmeTo.ini"), "OpenAIOrganisation=geteilt\r\n");
			Assert.Equal("geteilt", TestEnvironment.NewSetting(folder: folder, loadLicense: false).OpenAIOrganisation);

			File.WriteAllText(UserIni(folder), "OpenAIOrganisation=eigene\r\n");
			// Once a per-user ini exists, its value wins over the shared one.
			Assert.Equal("eigene", TestEnvironment.NewSetting(folder: folder, loadLicense: false).OpenAIOrganisation);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SetDefault_LeavesTheActiveInisValuesInTheSharedOne(bool perUser)
		{
			string folder = TestEnvironment.NewFolder();
			string shared = Path.Combine(folder, "BelmeTo.ini");
			// In one case the value sits in the per-user ini, in the other in the shared one;
			// either way it must end up in the shared ini.
			File.WriteAllText(perUser ? UserIni(folder) : shared, "OpenAIOrganisation=eigene\r\n");
			Setting settings = TestEnvironment.NewSetting(folder: folder, loadLicense: false);

			AddInHelpers.ShowForm("frmSettings", settings);
			Form form = AddInHelpers.GetOpenForm("frmSettings");
			((Button)form.Controls.Find("btnSetDefault", true).Single()).PerformClick();
			// The shared ini is read before the form closes, so what is checked is the result of
			// the button click.
			string text = File.Exists(shared) ? File.ReadAllText(shared) : "";
			form.Close();

			Assert.Contains("OpenAIOrganisation=eigene", text);
		}

		#endregion

		#region Licence

		[Fact]
		public void FirstStart_BeginsThe30DayTrial_AndTheNextStartKeepsIt()
		{
			string folder = TestEnvironment.NewFolder();
			// A new ProgId gives a registry key that holds no start date yet, so this is a first
			// start.
			string progId = Guid.NewGuid().ToString("N");
			// The demo key is "DEMO - " and the date 30 days from today in the short date format.
			string expected = "DEMO - " + DateTime.Today.AddDays(30).ToShortDateString();

			Setting first = TestEnvironment.NewSetting(folder: folder, progId: progId);
			Assert.True(first.IsLicensed);
			Assert.Equal(expected, first.LicenseKey);

			// The second start reads the stored, encrypted start date back.
			Setting second = TestEnvironment.NewSetting(folder: folder, progId: progId);
			Assert.True(second.IsLicensed);
			Assert.Equal(expected, second.LicenseKey);
		}

		[Theory]
		[InlineData(40, true)]  // expired: both copies hold a start 40 days back
		[InlineData(0, false)]  // tampered: ini and registry differ
		public void Trial_ExpiredOrTampered_LeavesItUnlicensed(int daysBack, bool sameText)
		{
			Setting settings = TestEnvironment.NewSetting(loadLicense: false);
			var crypto = new SDEncryption();
			string date = DateTime.Today.AddDays(-daysBack).ToShortDateString();
			// The ini copy holds the encrypted start date.
			string iniText = crypto.Encrypt(date);
			settings.IniFileHandler.SetValue("TrailStartDate", iniText);
			using (RegistryKey key = AddInKey(settings))
			{
				// For the false case the registry gets its own Encrypt call of the same date,
				// which the test counts as copies that differ.
				key.SetValue("TrailStartDate", sameText ? iniText : crypto.Encrypt(date));
			}

			settings.LoadLicense(false);

			// Both cases end with no licence and an empty key.
			Assert.False(settings.IsLicensed);
			Assert.Equal("", settings.LicenseKey);
		}

		[Theory]
		[InlineData("100", "1", "3.1", "7")]  // validation number that does not match
		[InlineData("", "", "", "")]          // lines left empty
		public void LicenceFileThatDoesNotValidate_LeavesItUnlicensed(string licence, string system, string module, string validation)
		{
			string folder = TestEnvironment.NewFolder();
			var crypto = new SDEncryption();
			// The file's first line is a name between triple asterisks, followed by four encrypted
			// lines; an empty value stays an empty line.
			var lines = new List<string> { "***Testfirma***" };
			foreach (string value in new[] { licence, system, module, validation })
			{
				lines.Add(value.Length == 0 ? "" : crypto.Encrypt(value));
			}
			// The licence file is written into the add-in folder before the Setting that reads it
			// is created.
			File.WriteAllLines(Path.Combine(folder, "System.liz"), lines);

			Setting settings = TestEnvironment.NewSetting(folder: folder);

			Assert.False(settings.IsLicensed);
			Assert.NotEqual("100", settings.LicenseKey);
		}

		#endregion

		#region Language, window positions, log, errors

		[Fact]
		public void Translate_ReadsTheLanguageFile_WithTheDefaultForAMissingKey()
		{
			Setting settings = TestEnvironment.NewSetting(loadLicense: false);
			// The language file goes in the add-in folder and is then set by its full path.
			string file = Path.Combine(settings.AddInPath, "Englisch.lng");
			// Language files are saved in code page 1252 (frmSettings).
			File.WriteAllText(file, "; Sprache\r\nfrmSettings_lblApiKey=API key (größer = besser)\r\n", Encoding.GetEncoding(1252));
			settings.LanguageFile = file;

			Assert.Equal("API key (größer = besser)", settings.Translate("frmSettings_lblApiKey", "API-Schlüssel"));
			// A key missing from the file returns the default given by the caller.
			Assert.Equal("Standardtext", settings.Translate("frmSettings_lblFehlt", "Standardtext"));
		}

		[Fact]
		public void FormPosition_IsKeptInTheWindowIni()
		{
			string folder = TestEnvironment.NewFolder();
			using (var form = new Form { Name = "frmPositionTest", StartPosition = FormStartPosition.Manual })
			{
				// SetBounds takes left 120, top 80, width 420, height 310.
				form.SetBounds(120, 80, 420, 310);
				TestEnvironment.NewSetting(folder: folder, loadLicense: false).SaveFormPosition(form);
			}

			using (var form = new Form { Name = "frmPositionTest" })
			{
				TestEnvironment.NewSetting(folder: folder, loadLicense: false).RestoreFormPosition(form);
				// The second form is restored from the first one's stored bounds; the array lists
				// Top before Left.
				Assert.Equal(new[] { 80, 120, 420, 310 }, new[] { form.Top, form.Left, form.Width, form.Height });
			}
		}

		private static string ReadLog(Setting settings)
		{
			// The log's path is read from the open file stream of the log handler.
			string path = ((FileStream)settings.LogFileHandler.BaseStream).Name;
			// FileShare.ReadWrite is needed because the Setting still holds the log open for
			// writing.
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		[Fact]
		public void LogEvent_WritesOnlyWithEnableLogging()
		{
			Setting settings = TestEnvironment.NewSetting(loadLicense: false);
			// Logged while EnableLogging is still off, so this line must not reach the log.
			settings.LogEvent("Ereignis ohne Protokoll");
			settings.EnableLogging = true;
			settings.LogEvent("Ereignis mit Protokoll");

			string log = ReadLog(settings);
			Assert.DoesNotContain("Ereignis ohne Protokoll", log);
			Assert.Contains("Ereignis mit Protokoll", log);
		}

		[Fact]
		public void StoreLastError_WritesLastErrorAndLastException_UnderTheAddInKey()
		{
			Setting settings = TestEnvironment.NewSetting(loadLicense: false);
			// A stored position with two parts instead of four makes RestoreFormPosition fail.
			settings.WinIniFileHandler.SetValue("frmKaputt", "10:20");
			using (var form = new Form { Name = "frmKaputt" })
			{
				settings.RestoreFormPosition(form);
			}

			using (RegistryKey key = AddInKey(settings))
			{
				Assert.Equal("An error occured in RestoreFormPosition", key.GetValue("LastError"));
				// Only two parts exist, so reading a further part fails with
				// IndexOutOfRangeException, whose message is stored.
				Assert.Equal(new IndexOutOfRangeException().Message, key.GetValue("LastException"));
			}
			// The log gets the error too, even though EnableLogging was never switched on.
			Assert.Contains("Error in function:RestoreFormPosition", ReadLog(settings));
		}

		#endregion

		#region Text jobs

		/// <summary>
		/// Text, one code fence tagged vba, then text again.
		/// </summary>
		private const string Answer = "Hier der Code:\r\n```vba\r\nSub A()\r\n    x = y | z\r\nEnd Sub\r\n```\r\nFertig.";

		[Fact]
		public void SplitCodeBlocks_AndTheCompletionForm_TakeTheCodeOutOfTheAnswer()
		{
			var blocks = AddInHelpers.SplitCodeBlocks(Answer);
			Assert.Equal(new[] { "Text", "Code", "Text" }, blocks.Select(b => b.GetValue("TextType")));
			Assert.Equal("vba", blocks[1].GetValue("Language"));
			// The code block's Text keeps the fence lines and the language tag.
			Assert.Equal("```vba\r\nSub A()\r\n    x = y | z\r\nEnd Sub\r\n```", blocks[1].GetValue("Text"));

			Setting settings = TestEnvironment.NewSetting(loadLicense: false);
			using (var form = new frmCodeCompletion(settings))
			{
				AddInHelpers.AssigneCodeToCompletionForm(form, Answer, settings);
				// In the completion form the fences and the language tag are gone, and the code
				// keeps its final CRLF.
				Assert.Equal("Sub A()\r\n    x = y | z\r\nEnd Sub\r\n", form.CodeControl.Text);

				// Each fence's language line goes, not only the first.
				AddInHelpers.AssigneCodeToCompletionForm(form, Answer + "\r\n```vba\r\nSub B()\r\nEnd Sub\r\n```", settings);
				// Lines are split at LF, CR is trimmed and blank lines are dropped, so only the
				// code lines of both fences remain, in order.
				Assert.Equal(new[] { "Sub A()", "    x = y | z", "End Sub", "Sub B()", "End Sub" },
					form.CodeControl.Text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0));
			}
		}

		[Fact]
		public void PrepareMessage_DropsRepeatsQuotesAndColons()
		{
			string text = "Seite 1\r\nKopfzeile Firma. Text eins. Kopfzeile Firma. Text zwei: \"ok\"\r\n\r\nSeite 1";

			// The repeated "Seite 1" line, the repeated sentence "Kopfzeile Firma.", the blank
			// line, the quotes and the colon all go; the first line break becomes
			// Environment.NewLine.
			Assert.Equal("Seite 1" + Environment.NewLine + "Kopfzeile Firma. Text eins. Text zwei ok", AddInHelpers.PrepareMessage(text));
		}

		[Fact]
		public void AddDisclaimerInformation_FillsTheBuildLineIntoTheFrame()
		{
			Setting settings = TestEnvironment.NewSetting(loadLicense: false);
			// The {BuildInformation} placeholder sits inside a comment frame, and the code to
			// follow is "Sub A()".
			string result = AddInHelpers.AddDisclaimerInformation("'***\n'* {BuildInformation}\n'***", "Sub A()", settings);

			string buildLine = result.Split('\n')[1];
			Assert.StartsWith("'* BelmeTo (Standard Edition) built " + DateTime.Today.ToShortDateString(), buildLine);
			// The build line has a fixed length of 77: the 3-character "'* " prefix from the
			// template, 73 characters of padded text, then the closing "*".
			Assert.Equal(3 + 73 + 1, buildLine.Length);
			Assert.EndsWith(" *", buildLine);
			// The code follows the filled frame after Environment.NewLine.
			Assert.EndsWith(Environment.NewLine + "Sub A()", result);
		}

		[Theory]
		[InlineData("Sub Main()\r\n    Dim n As Long\r\n    Call Calc(n, 5, \"x\")\r\nEnd Sub")]
		// A call whose arguments go on in the next line, before Calc.
		[InlineData("Sub Main()\r\n    Dim n As Long\r\n    Call Zeige(\"Summe\", _\r\n        n)\r\n    Call Calc(n, 5, \"x\")\r\nEnd Sub")]
		// The parameter's name a stands inside the local total.
		[InlineData("Sub Main(a As String)\r\n    Dim total As Long\r\n    Call Calc(total, 5, \"x\")\r\nEnd Sub")]
		public void ExtractFunctionCalls_TypesTheArgumentsOfACall(string code)
		{
			// The signature and the Dim variables are passed in so that the arguments can be typed
			// from declarations.
			var calls = VBECodeAnalyzer.ExtractFunctionCalls(code, VBECodeAnalyzer.ExtractFunctionSignature(code), VBECodeAnalyzer.ExtractVariables(code));

			VBECallFunction calc = Assert.Single(calls, c => c.FunctionName == "Calc");
			// n is a Long from its Dim, 5 is a numeric literal and "x" a string literal; in the
			// third case total stays Long even though the parameter name a appears inside it.
			Assert.Equal(new[] { "Long", "Numeric", "String" }, calc.Parameters.Select(p => p.DataType));
		}

		#endregion
	}
}
