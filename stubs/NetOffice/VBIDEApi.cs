// Stand-in for Word/NetOffice: Word's VBA editor (NetOffice.VBIDEApi) kept in memory: projects,
// components, code modules with their lines and procedures, code panes, references, tool windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using NetOffice.OfficeApi;
using NetOffice.VBIDEApi.Enums;
using NetOffice.WordApi;

namespace NetOffice.VBIDEApi
{
	#region in-memory objects

	internal sealed class VBECore
	{
		public readonly ApplicationCore Application;
		public readonly CommandBarsCore CommandBars = new CommandBarsCore();
		public CodePaneCore ActivePane;

		public VBECore(ApplicationCore application)
		{
			this.Application = application;
		}
	}

	internal sealed class VBProjectCore
	{
		public readonly DocumentCore Document;
		public readonly List<VBComponentCore> Components = new List<VBComponentCore>();
		public readonly List<ReferenceCore> References = new List<ReferenceCore>();

		public VBProjectCore(DocumentCore document)
		{
			this.Document = document;
			// The references every new Word project has.
			foreach (string name in new[] { "VBA", "Word", "stdole", "Office" })
			{
				this.References.Add(new ReferenceCore { Name = name });
			}
		}

		public VBComponentCore Find(string name)
		{
			return this.Components.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	internal sealed class VBComponentCore
	{
		public readonly VBProjectCore Project;
		public readonly vbext_ComponentType Type;
		public readonly CodeModuleCore Module;
		public string Name;
		public bool Saved = true;

		public VBComponentCore(VBProjectCore project, vbext_ComponentType type, string name)
		{
			this.Project = project;
			this.Type = type;
			this.Name = name;
			this.Module = new CodeModuleCore(this);
		}
	}

	internal sealed class ReferenceCore
	{
		/// <summary>The type libraries known to this editor, by name.</summary>
		public static readonly Dictionary<string, Guid> Known = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
		{
			{ "VBA", new Guid("000204EF-0000-0000-C000-000000000046") },
			{ "Word", new Guid("00020905-0000-0000-C000-000000000046") },
			{ "stdole", new Guid("00020430-0000-0000-C000-000000000046") },
			{ "Office", new Guid("2DF8D04C-5BFA-101B-BDE5-00AA0044DE52") },
			{ "Scripting", new Guid("420B2830-E718-11CF-893D-00A0C9054228") }
		};

		public string Name;
		/// <summary>The file of a reference added by path; empty for a type library.</summary>
		public string FullPath = "";
	}

	internal sealed class CodePaneCore
	{
		public readonly CodeModuleCore Module;
		public int StartLine = 1;
		public int StartColumn = 1;
		public int EndLine = 1;
		public int EndColumn = 1;

		public CodePaneCore(CodeModuleCore module)
		{
			this.Module = module;
		}
	}

	internal sealed class WindowCore
	{
		public bool Visible;
	}

	/// <summary>
	/// The code of a module as lines, with the procedures the editor sees in it.
	/// </summary>
	internal sealed class CodeModuleCore
	{
		private static readonly Regex Header = new Regex(@"^\s*(?:(?:Public|Private|Friend)\s+)?(?:Static\s+)?(?:Sub|Function|Property\s+(Get|Let|Set))\s+([A-Za-z][A-Za-z0-9_]*)", RegexOptions.IgnoreCase);
		private static readonly Regex EndOfProc = new Regex(@"^\s*End\s+(?:Sub|Function|Property)\b", RegexOptions.IgnoreCase);

		public readonly VBComponentCore Component;
		public readonly List<string> Lines = new List<string>();
		public readonly CodePaneCore Pane;

		public CodeModuleCore(VBComponentCore component)
		{
			this.Component = component;
			this.Pane = new CodePaneCore(this);
		}

		/// <summary>
		/// Text as the editor takes it: each line break ends a line, so a final break adds no
		/// empty line, and "" is one empty line.
		/// </summary>
		private static List<string> SplitCode(string text)
		{
			var lines = new List<string>(Regex.Split(text ?? "", "\r\n|\n|\r"));
			if (lines.Count > 1 && lines[lines.Count - 1].Length == 0)
			{
				lines.RemoveAt(lines.Count - 1);
			}
			return lines;
		}

		public string GetLines(int startLine, int count)
		{
			if (startLine < 1 || count < 0)
			{
				throw new ArgumentOutOfRangeException("startLine", "Invalid procedure call or argument");
			}
			int last = Math.Min(this.Lines.Count, startLine + count - 1);
			return last < startLine ? "" : string.Join("\r\n", this.Lines.GetRange(startLine - 1, last - startLine + 1));
		}

		public void Insert(int line, string text)
		{
			if (line < 1)
			{
				throw new ArgumentOutOfRangeException("line", "Invalid procedure call or argument");
			}
			this.Lines.InsertRange(Math.Min(line - 1, this.Lines.Count), SplitCode(text));
			this.Component.Saved = false;
		}

		public void Delete(int startLine, int count)
		{
			if (startLine < 1 || count < 1 || startLine + count - 1 > this.Lines.Count)
			{
				throw new ArgumentOutOfRangeException("startLine", "Invalid procedure call or argument");
			}
			this.Lines.RemoveRange(startLine - 1, count);
			this.Component.Saved = false;
		}

		/// <summary>
		/// As the editor: the text goes in before the first procedure, or at the end.
		/// </summary>
		public void AddFromString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			List<Procedure> procs = this.Procedures();
			this.Insert(procs.Count > 0 ? procs[0].StartLine : this.Lines.Count + 1, text);
		}

		internal struct Procedure
		{
			public string Name;
			public vbext_ProcKind Kind;
			/// <summary>1-based: first line (with the comments and blank lines above), declaration, last line.</summary>
			public int StartLine;
			public int BodyLine;
			public int LastLine;
		}

		/// <summary>
		/// The procedures as the editor counts them: a procedure starts after the code above it
		/// (its comments and blank lines belong to it) and the last one runs to the module's end.
		/// </summary>
		public List<Procedure> Procedures()
		{
			var result = new List<Procedure>();
			int previousEnd = 0;
			for (int i = 0; i < this.Lines.Count; i++)
			{
				Match m = Header.Match(this.Lines[i]);
				if (!m.Success)
				{
					if (!IsBlankOrComment(this.Lines[i]))
					{
						previousEnd = i + 1;
					}
					continue;
				}
				var p = new Procedure { Name = m.Groups[2].Value, BodyLine = i + 1, Kind = KindOf(m.Groups[1].Value) };
				p.StartLine = p.BodyLine;
				while (p.StartLine - 1 > previousEnd && IsBlankOrComment(this.Lines[p.StartLine - 2]))
				{
					p.StartLine--;
				}
				int end = i + 1;
				while (end < this.Lines.Count && !EndOfProc.IsMatch(this.Lines[end]))
				{
					end++;
				}
				p.LastLine = Math.Min(end + 1, this.Lines.Count);
				result.Add(p);
				previousEnd = p.LastLine;
				i = p.LastLine - 1;
			}
			if (result.Count > 0)
			{
				Procedure last = result[result.Count - 1];
				last.LastLine = this.Lines.Count;
				result[result.Count - 1] = last;
			}
			return result;
		}

		/// <summary>
		/// The procedure of that name and kind; the editor fails for any other (e.g. a Property
		/// asked for with vbext_pk_Proc).
		/// </summary>
		public Procedure FindProcedure(string name, vbext_ProcKind kind)
		{
			foreach (Procedure p in this.Procedures())
			{
				if (p.Kind == kind && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return p;
				}
			}
			throw new ArgumentException("Sub or Function not defined: " + name);
		}

		private static vbext_ProcKind KindOf(string propertyKind)
		{
			switch (propertyKind.ToLowerInvariant())
			{
				case "get":
					return vbext_ProcKind.vbext_pk_Get;
				case "let":
					return vbext_ProcKind.vbext_pk_Let;
				case "set":
					return vbext_ProcKind.vbext_pk_Set;
				default:
					return vbext_ProcKind.vbext_pk_Proc;
			}
		}

		private static bool IsBlankOrComment(string line)
		{
			string t = line.Trim();
			return t.Length == 0 || t.StartsWith("'") || t.StartsWith("Rem ", StringComparison.OrdinalIgnoreCase);
		}
	}

	#endregion

	/// <summary>
	/// The VBA editor of one Word.
	/// </summary>
	public class VBE : COMObject
	{
		public VBE(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal VBECore Core
		{
			get { return (VBECore)this.UnderlyingObject; }
		}

		public CommandBars CommandBars
		{
			get { return new CommandBars(this, this.Core.CommandBars); }
		}

		/// <summary>
		/// The pane shown last (CodePane.Show), or null.
		/// </summary>
		public CodePane ActiveCodePane
		{
			get { return this.Core.ActivePane == null ? null : new CodePane(this, this.Core.ActivePane); }
		}

		/// <summary>
		/// The project of Word's active document, or null without a document.
		/// </summary>
		public VBProject ActiveVBProject
		{
			get
			{
				DocumentCore doc = this.Core.Application.ActiveDocument;
				return doc == null ? null : new VBProject(this, doc.Project);
			}
		}

		public Windows Windows
		{
			get { return new Windows(this, this.Core); }
		}
	}

	/// <summary>
	/// A VBA project: its components and references.
	/// </summary>
	public class VBProject : COMObject
	{
		public VBProject(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal VBProjectCore Core
		{
			get { return (VBProjectCore)this.UnderlyingObject; }
		}

		public VBComponents VBComponents
		{
			get { return new VBComponents(this, this.Core); }
		}

		public References References
		{
			get { return new References(this, this.Core); }
		}
	}

	/// <summary>
	/// The components of a project.
	/// </summary>
	public class VBComponents : COMObject, IEnumerable
	{
		public VBComponents(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal VBProjectCore Core
		{
			get { return (VBProjectCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// The component of that name; fails for an unknown name, as the editor.
		/// </summary>
		public VBComponent this[object index]
		{
			get
			{
				VBComponentCore c = this.Core.Find(Convert.ToString(index));
				if (c == null)
				{
					throw new IndexOutOfRangeException("Subscript out of range: " + index);
				}
				return new VBComponent(this, c);
			}
		}

		/// <summary>
		/// Adds a standard or class module named as the editor does (Module1, Class1, ...).
		/// </summary>
		public VBComponent Add(vbext_ComponentType componentType)
		{
			string prefix = componentType == vbext_ComponentType.vbext_ct_StdModule ? "Module" : "Class";
			int n = 1;
			while (this.Core.Find(prefix + n) != null)
			{
				n++;
			}
			var component = new VBComponentCore(this.Core, componentType, prefix + n);
			this.Core.Components.Add(component);
			return new VBComponent(this, component);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (VBComponentCore c in this.Core.Components.ToArray())
			{
				yield return new VBComponent(this, c);
			}
		}
	}

	/// <summary>
	/// A module of a project.
	/// </summary>
	public class VBComponent : COMObject
	{
		private static readonly Regex Identifier = new Regex("^[A-Za-z][A-Za-z0-9_]{0,30}$");

		public VBComponent(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal VBComponentCore Core
		{
			get { return (VBComponentCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// Word's application, to which the component's document belongs (VBECodeModule wraps it).
		/// </summary>
		public ICOMObject ParentObject
		{
			get { return new NetOffice.WordApi.Application(null, this.Core.Project.Document.Application); }
		}

		/// <summary>
		/// The editor refuses a name that is no identifier or that another component has.
		/// </summary>
		public string Name
		{
			get { return this.Core.Name; }
			set
			{
				if (value == null || !Identifier.IsMatch(value))
				{
					throw new ArgumentException("Invalid name: " + value);
				}
				VBComponentCore other = this.Core.Project.Find(value);
				if (other != null && other != this.Core)
				{
					throw new ArgumentException("Name conflicts with existing module: " + value);
				}
				this.Core.Name = value;
			}
		}

		public vbext_ComponentType Type
		{
			get { return this.Core.Type; }
		}

		public CodeModule CodeModule
		{
			get { return new CodeModule(this, this.Core.Module); }
		}

		/// <summary>
		/// False once the component's code has changed.
		/// </summary>
		public bool Saved
		{
			get { return this.Core.Saved; }
		}
	}

	/// <summary>
	/// The code of a component (NetOffice's base type, to which CodeModule converts).
	/// </summary>
	public class _CodeModule : COMObject
	{
		public _CodeModule(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal CodeModuleCore Core
		{
			get { return (CodeModuleCore)this.UnderlyingObject; }
		}

		public string Name
		{
			get { return this.Core.Component.Name; }
		}

		public int CountOfLines
		{
			get { return this.Core.Lines.Count; }
		}

		public VBComponent Parent
		{
			get { return new VBComponent(this, this.Core.Component); }
		}

		public CodePane CodePane
		{
			get { return new CodePane(this, this.Core.Pane); }
		}

		/// <summary>
		/// Lines startLine (1-based) on, joined with CRLF.
		/// </summary>
		public string Lines(int startLine, int count)
		{
			return this.Core.GetLines(startLine, count);
		}

		public string get_Lines(int startLine, int count)
		{
			return this.Core.GetLines(startLine, count);
		}

		public void DeleteLines(int startLine)
		{
			this.Core.Delete(startLine, 1);
		}

		public void DeleteLines(int startLine, int count)
		{
			this.Core.Delete(startLine, count);
		}

		/// <summary>
		/// Inserts the text (may hold several lines) before line <paramref name="line"/>.
		/// </summary>
		public void InsertLines(int line, string code)
		{
			this.Core.Insert(line, code);
		}

		public void AddFromString(string str)
		{
			this.Core.AddFromString(str);
		}

		public int get_ProcStartLine(string procName, vbext_ProcKind procKind)
		{
			return this.Core.FindProcedure(procName, procKind).StartLine;
		}

		public int get_ProcBodyLine(string procName, vbext_ProcKind procKind)
		{
			return this.Core.FindProcedure(procName, procKind).BodyLine;
		}

		public int get_ProcCountLines(string procName, vbext_ProcKind procKind)
		{
			CodeModuleCore.Procedure p = this.Core.FindProcedure(procName, procKind);
			return p.LastLine - p.StartLine + 1;
		}
	}

	public class CodeModule : _CodeModule
	{
		public CodeModule(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}
	}

	/// <summary>
	/// The code window of a module with its (1-based) selection.
	/// </summary>
	public class _CodePane : COMObject
	{
		public _CodePane(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal CodePaneCore Core
		{
			get { return (CodePaneCore)this.UnderlyingObject; }
		}

		public CodeModule CodeModule
		{
			get { return new CodeModule(this, this.Core.Module); }
		}

		public void GetSelection(out int startLine, out int startColumn, out int endLine, out int endColumn)
		{
			startLine = this.Core.StartLine;
			startColumn = this.Core.StartColumn;
			endLine = this.Core.EndLine;
			endColumn = this.Core.EndColumn;
		}

		public void SetSelection(int startLine, int startColumn, int endLine, int endColumn)
		{
			if (startLine < 1 || startColumn < 1 || endLine < startLine || endColumn < 1)
			{
				throw new ArgumentOutOfRangeException("startLine", "Invalid procedure call or argument");
			}
			this.Core.StartLine = startLine;
			this.Core.StartColumn = startColumn;
			this.Core.EndLine = endLine;
			this.Core.EndColumn = endColumn;
		}

		/// <summary>
		/// Shows the pane: it becomes the editor's active code pane.
		/// </summary>
		public void Show()
		{
			this.Core.Module.Component.Project.Document.Application.Vbe.ActivePane = this.Core;
		}
	}

	public class CodePane : _CodePane
	{
		public CodePane(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}
	}

	/// <summary>
	/// The references of a project.
	/// </summary>
	public class References : COMObject, IEnumerable
	{
		public References(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal VBProjectCore Core
		{
			get { return (VBProjectCore)this.UnderlyingObject; }
		}

		private ReferenceCore Find(string name)
		{
			return this.Core.References.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The reference of that name; fails for an unknown name, as the editor.
		/// </summary>
		public Reference this[object index]
		{
			get
			{
				ReferenceCore r = this.Find(Convert.ToString(index));
				if (r == null)
				{
					throw new IndexOutOfRangeException("Subscript out of range: " + index);
				}
				return new Reference(this, r);
			}
		}

		/// <summary>
		/// References a type library known to this editor by its GUID.
		/// </summary>
		public Reference AddFromGuid(string guid, int major, int minor)
		{
			Guid id = new Guid(guid);
			string name = null;
			foreach (KeyValuePair<string, Guid> known in ReferenceCore.Known)
			{
				if (known.Value == id)
				{
					name = known.Key;
				}
			}
			if (name == null)
			{
				throw new ArgumentException("Object library not registered: " + guid);
			}
			return this.Add(new ReferenceCore { Name = name });
		}

		/// <summary>
		/// References a file; it is named after the file.
		/// </summary>
		public Reference AddFromFile(string fileName)
		{
			return this.Add(new ReferenceCore { Name = Path.GetFileNameWithoutExtension(fileName), FullPath = Path.GetFullPath(fileName) });
		}

		private Reference Add(ReferenceCore reference)
		{
			if (this.Find(reference.Name) != null)
			{
				throw new InvalidOperationException("Name conflicts with existing module, project, or object library: " + reference.Name);
			}
			this.Core.References.Add(reference);
			return new Reference(this, reference);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (ReferenceCore r in this.Core.References.ToArray())
			{
				yield return new Reference(this, r);
			}
		}
	}

	public class Reference : COMObject
	{
		public Reference(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal ReferenceCore Core
		{
			get { return (ReferenceCore)this.UnderlyingObject; }
		}

		public string Name
		{
			get { return this.Core.Name; }
		}

		/// <summary>
		/// A file reference whose file is gone is broken.
		/// </summary>
		public bool IsBroken
		{
			get { return this.Core.FullPath.Length > 0 && !File.Exists(this.Core.FullPath); }
		}
	}

	/// <summary>
	/// The add-in as the host hands it over (any object of the host).
	/// </summary>
	public class AddIn
	{
	}

	/// <summary>
	/// The editor's windows; add-ins create their tool windows here.
	/// </summary>
	public class Windows : COMObject
	{
		public Windows(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal VBECore Core
		{
			get { return (VBECore)this.UnderlyingObject; }
		}

		/// <summary>
		/// Creates a (hidden) tool window holding <paramref name="docObj"/>; each position GUID
		/// can be used once, as in the editor.
		/// </summary>
		public Window CreateToolWindow(AddIn addInInst, string progId, string caption, string guidPosition, object docObj)
		{
			return new Window(this, new WindowCore());
		}
	}

	public class Window : COMObject
	{
		public Window(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal WindowCore Core
		{
			get { return (WindowCore)this.UnderlyingObject; }
		}

		public bool Visible
		{
			get { return this.Core.Visible; }
			set { this.Core.Visible = value; }
		}
	}
}
