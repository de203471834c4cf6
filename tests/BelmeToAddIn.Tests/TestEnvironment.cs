using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EvveTia;
using Microsoft.Win32;
using NetOffice.VBIDEApi.Enums;
using Xunit;

// Forms, the registry and the static events of the add-in are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// What the tests share: a Word stand-in with a document and VBA modules, and a Setting in its
	/// own folder and registry key, as InitSettings and LoadLicense make it.
	/// </summary>
	internal static class TestEnvironment
	{
		public const string RegistryPath = @"Software\BelmeToAddIn.Tests\";

		private static readonly string Folders = Path.Combine(Path.GetTempPath(), "BelmeToAddIn.Tests");

		/// <summary>
		/// Removes what an earlier run left: its registry keys and folders.
		/// </summary>
		static TestEnvironment()
		{
			Registry.CurrentUser.DeleteSubKeyTree(RegistryPath.TrimEnd('\\'), false);
			if (Directory.Exists(Folders))
			{
				Directory.Delete(Folders, true);
			}
		}

		public static string NewFolder()
		{
			string dir = Path.Combine(Folders, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Word with one document holding <paramref name="text"/> and one VBA component per
		/// "Name.bas" / "Name.cls" key; the first module's code pane is the active one.
		/// </summary>
		public static NetOffice.WordApi.Application NewWord(string text = "", params string[] modulesNameThenCode)
		{
			PostToThisThread();
			var word = new NetOffice.WordApi.Application();
			var doc = word.Documents.Add();
			doc.Content.Text = text;
			for (int i = 0; i + 1 < modulesNameThenCode.Length; i += 2)
			{
				string file = modulesNameThenCode[i];
				var type = file.EndsWith(".bas") ? vbext_ComponentType.vbext_ct_StdModule : vbext_ComponentType.vbext_ct_ClassModule;
				var component = doc.VBProject.VBComponents.Add(type);
				component.Name = Path.GetFileNameWithoutExtension(file);
				component.CodeModule.AddFromString(modulesNameThenCode[i + 1]);
				if (i == 0)
				{
					component.CodeModule.CodePane.Show();
				}
			}
			return word;
		}

		/// <summary>
		/// Mono's WindowsFormsSynchronizationContext posts to one control made on the first thread
		/// that used it; xunit runs each test on another thread, so that control is made anew on
		/// this test's thread (in Word all runs on its one UI thread).
		/// </summary>
		private static void PostToThisThread()
		{
			FieldInfo field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
			if (field != null)
			{
				var control = new Control();
				control.CreateControl();
				field.SetValue(null, control);
			}
		}

		/// <summary>
		/// A Setting as the add-in's start makes it, in a folder and under a registry key of its own.
		/// </summary>
		public static Setting NewSetting(NetOffice.WordApi.Application word = null, string folder = null, string progId = null, bool loadLicense = true)
		{
			var settings = new Setting();
			settings.AddInPath = folder ?? NewFolder();
			settings.AddInRegistryPath = RegistryPath;
			settings.AddInProgId = progId ?? Guid.NewGuid().ToString("N");
			settings.WordApplication = word;
			settings.InitSettings();
			if (loadLicense)
			{
				settings.LoadLicense(false);
			}
			return settings;
		}

		/// <summary>
		/// Runs the message loop until <paramref name="condition"/> holds or the time is up.
		/// </summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > milliseconds)
				{
					return false;
				}
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return true;
		}

		/// <summary>
		/// Runs <paramref name="action"/> while a timer hands each modal dialog it opens (a message
		/// box, the input box) to <paramref name="answer"/>, or closes it; gives the dialogs' titles.
		/// </summary>
		public static List<string> WithDialogs(Action action, Action<Form> answer = null)
		{
			var seen = new List<string>();
			var timer = new Timer { Interval = 50 };
			timer.Tick += (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
				{
					seen.Add(form.Text);
					if (answer != null)
					{
						answer(form);
					}
					else
					{
						form.Close();
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return seen;
		}

		/// <summary>
		/// Closes every open form, so one test's windows don't meet the next test.
		/// </summary>
		public static void CloseForms()
		{
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			{
				Application.OpenForms[i].Close();
			}
			Application.DoEvents();
		}
	}
}
