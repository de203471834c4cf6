/*
 * Calls Setting's event handlers directly, without a connected Host. Press passes a key and its
 * modifiers to the hotkey handler and then pumps the message queue. The editor's window and module
 * status handlers get event arguments built by hand. Each test builds a Setting over a new Word
 * whose Module1 holds Code. Tests that need VBEEnvironment call LoadEnvironment first, which waits
 * until loading has finished. Shortcuts are stored as texts such as "Ctrl + Shift + F5" and match
 * only the exact key and modifiers.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvveTia;
using EvveTia.Forms;
using Microsoft.Win32;
using VBEditor.Events;
using ZallaFen;
using Xunit;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// Hotkeys and the VBA editor's window and module events, raised through the handlers of Setting.
	/// </summary>
	public class HotKeyTests : IDisposable
	{
		/// <summary>
		/// CRLF line ends, as the editor keeps them.
		/// </summary>
		private const string Code = "Sub A()\r\nEnd Sub";

		public void Dispose()
		{
			TestEnvironment.CloseForms();
		}

		private static Setting NewSettings()
		{
			return TestEnvironment.NewSetting(TestEnvironment.NewWord("", "Module1.bas", Code));
		}

		private static void Press(Setting settings, Keys key, Keys modifiers)
		{
			settings.HotKeyManager_OnHotKeyPressed(null, new HotKeyEventArgs(key, modifiers));
			// Lets the window opened or changed by the hotkey handle its messages before the
			// assertions.
			Application.DoEvents();
		}

		private static void LoadEnvironment(Setting settings)
		{
			// The environment loads in the background, so the method waits for IsLoaded.
			settings.VBEEnvironment = new ZallaFen.VBE.VBEEnvironment(settings);
			settings.VBEEnvironment.ReloadEnvironment();
			Assert.True(TestEnvironment.WaitFor(() => settings.VBEEnvironment.IsLoaded));
		}

		[Fact]
		public void HotKeysOpenTheCodeWindowCopyAndPaste()
		{
			Setting settings = NewSettings();
			settings.Shortcut_OpenCodeWindow = "Ctrl + Shift + F5";
			settings.Shortcut_CopyCode = "Ctrl + Shift + C";
			settings.Shortcut_PasteCode = "Ctrl + Shift + V";

			// Another modifier is another hotkey.
			Press(settings, Keys.F5, Keys.Control);
			// Ctrl alone does not match Ctrl + Shift, so no window opens.
			Assert.Null(AddInHelpers.GetOpenForm("frmCodeCompletion"));

			Press(settings, Keys.F5, Keys.Control | Keys.Shift);
			var form = (frmCodeCompletion)AddInHelpers.GetOpenForm("frmCodeCompletion");
			Assert.NotNull(form);

			form.CodeControl.Text = "Sub B()";
			Clipboard.Clear();
			Press(settings, Keys.C, Keys.Control | Keys.Shift);
			// The clipboard is polled, since the copy need not be done when Press returns.
			Assert.True(TestEnvironment.WaitFor(() => Clipboard.GetText() == "Sub B()"));

			// Paste replaces the selected line of the active module with the window's code.
			form.CurrentTask = new BelmeTo.OpenAIBackgroundTask(settings) { CurrentSelection = NetOfficeHelpers.GetCode_Context(settings) };
			Press(settings, Keys.V, Keys.Control | Keys.Shift);
			var module = settings.WordApplication.VBE.ActiveCodePane.CodeModule;
			Assert.Equal("Sub B()", module.Lines(1, 1));
			Assert.Null(AddInHelpers.GetOpenForm("frmCodeCompletion"));
		}

		[Fact]
		public void ActivatingTheEditorRegistersHotKeysAndStoresTheBarPosition()
		{
			Setting settings = NewSettings();
			settings.Shortcut_CompleteCode = "Ctrl + Shift + F6";
			LoadEnvironment(settings);
			settings.SetupGui();
			// A lost command bar is set up again when the editor is activated.
			NetOfficeHelpers.DeleteBar(settings, Setting.AddInBarName);

			settings.VbeNativeServices_OnVBEWindowStatusChanged(null, new VBEWindowStatusEventArgs(true));

			Assert.True(settings.IsVBEActive);
			// Only CompleteCode has a shortcut, so the list holds exactly one hotkey.
			HotKey hotKey = settings.HotKeyList.Single();
			// Where RegisterHotKey can't run (here), the failure is logged instead.
			string lastError = (string)Registry.CurrentUser.OpenSubKey(TestEnvironment.RegistryPath + settings.AddInProgId).GetValue("LastError", "");
			Assert.True(hotKey.HotKeyId != 0 || lastError == "An error occured in RegisterAllHotkeys", lastError);
			Assert.True(NetOfficeHelpers.BarExists(settings, Setting.AddInBarName));
			// The bar's position is stored as text containing "Position=".
			Assert.Contains("Position=", settings.CommandBarPosition);

			settings.VbeNativeServices_OnVBEWindowStatusChanged(null, new VBEWindowStatusEventArgs(false));

			Assert.False(settings.IsVBEActive);
			// Deactivating the editor unregisters the hotkey and sets its id back to 0.
			Assert.Equal(0, hotKey.HotKeyId);
		}

		[Fact]
		public void AModuleChangeReloadsThatModule()
		{
			Setting settings = NewSettings();
			LoadEnvironment(settings);
			// The new procedure is added after loading, so only a reload can find it.
			settings.WordApplication.VBE.ActiveCodePane.CodeModule.AddFromString("Sub C()\r\nEnd Sub");

			// Only the module named in the event is reloaded.
			settings.VbeNativeServices_VBEModuleStatusChanged(null, new VBEModuleStatusEventArgs("Module1"));

			Assert.True(TestEnvironment.WaitFor(() => settings.VBEEnvironment.GetModuleByName("Module1") != null
				&& settings.VBEEnvironment.GetModuleByName("Module1").Procedures.Any(p => p.ProcName == "C")));
		}

		[Fact]
		public void ACapturedKeyBecomesTheButtonsShortcut()
		{
			Setting settings = NewSettings();
			settings.SetupGui();
			AddInHelpers.ShowForm("frmSettings", settings);
			Form form = AddInHelpers.GetOpenForm("frmSettings");
			Control box = form.Controls.Find("txtCompleteCode", true).Single();
			form.Activate();
			// The form's KeyDown writes the key into the focused shortcut box, so focus must be
			// there first.
			box.Focus();
			Assert.True(TestEnvironment.WaitFor(() => box.Focused));

			// The form's KeyDown, as a key press in the shortcut box raises it (KeyPreview).
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(form, new object[] { new KeyEventArgs(Keys.F5 | Keys.Control | Keys.Shift) });
			// Ctrl, Shift and F5 become the text "Ctrl + Shift + F5".
			Assert.Equal("Ctrl + Shift + F5", box.Text);
			// Closing stores the text and fills the hotkey list from it.
			form.Close();

			HotKey hotKey = settings.HotKeyList.Single();
			// The box belongs to the Complete Code button's tag.
			Assert.Equal("VBE_BarButton_Complete_Code", hotKey.ButtonTag);
			// Assigning the hotkey shows its text as the shortcut of the button found by that tag.
			NetOfficeHelpers.AssignHotKey(settings, hotKey.ButtonTag, hotKey);
			var button = NetOfficeHelpers.FindButtonByTag(settings, settings.CommandBarButtonList, hotKey.ButtonTag);
			Assert.Equal("Ctrl + Shift + F5", button.ShortcutText);
		}
	}
}
