// Stand-in for Word/NetOffice: the Office command bars of Word's VBA editor (NetOffice.OfficeApi),
// kept in memory. The editor's "Menu Bar" and "Code Window" bars exist from the start.
using System;
using System.Collections;
using System.Collections.Generic;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
	/// <summary>
	/// The handler of a button's click; the shape of Setting._barBtn_ClickEvent.
	/// </summary>
	public delegate void CommandBarButton_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	#region in-memory objects

	internal sealed class CommandBarsCore
	{
		public readonly List<CommandBarCore> Bars = new List<CommandBarCore>();

		public CommandBarsCore()
		{
			// The editor's own bars; they can't be deleted.
			this.Bars.Add(new CommandBarCore(this, "Menu Bar", MsoBarPosition.msoBarTop, true) { Visible = true });
			this.Bars.Add(new CommandBarCore(this, "Code Window", MsoBarPosition.msoBarPopup, true));
		}

		public CommandBarCore Find(string name)
		{
			return this.Bars.Find(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	internal sealed class CommandBarCore
	{
		public readonly CommandBarsCore Owner;
		public readonly string Name;
		public readonly bool BuiltIn;
		public readonly ControlsCore Controls = new ControlsCore();
		public MsoBarPosition Position;
		public bool Visible;
		public int Top;
		public int Left;
		public int RowIndex;

		public CommandBarCore(CommandBarsCore owner, string name, MsoBarPosition position, bool builtIn)
		{
			this.Owner = owner;
			this.Name = name;
			this.Position = position;
			this.BuiltIn = builtIn;
		}
	}

	internal sealed class ControlsCore
	{
		public readonly List<ControlCore> Items = new List<ControlCore>();
	}

	internal sealed class ControlCore
	{
		public ControlsCore Owner;
		public MsoControlType Type;
		public int Id;
		public string Caption = "";
		public string Tag = "";
		public string ShortcutText = "";
		public bool Visible = true;
		public bool BeginGroup;
		/// <summary>The controls of a popup; null for a button.</summary>
		public ControlsCore Controls;
		/// <summary>Kept here, not in a wrapper, so every wrapper of the button raises the same handlers.</summary>
		public CommandBarButton_ClickEventHandler Click;
	}

	#endregion

	/// <summary>
	/// The editor's command bars, indexed by name.
	/// </summary>
	public class CommandBars : COMObject, IEnumerable
	{
		public CommandBars(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal CommandBarsCore Core
		{
			get { return (CommandBarsCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// The bar with that name, or null when there is none.
		/// </summary>
		public CommandBar this[object index]
		{
			get
			{
				CommandBarCore bar = this.Core.Find(Convert.ToString(index));
				return bar == null ? null : new CommandBar(this, bar);
			}
		}

		/// <summary>
		/// Adds a new (hidden) bar; a name that is taken fails as in Office.
		/// </summary>
		public CommandBar Add(object name = null, object position = null, object menuBar = null, object temporary = null)
		{
			string barName = Arg.IsMissing(name) ? null : Convert.ToString(name);
			if (string.IsNullOrEmpty(barName))
			{
				int n = 1;
				while (this.Core.Find("Custom " + n) != null)
				{
					n++;
				}
				barName = "Custom " + n;
			}
			if (this.Core.Find(barName) != null)
			{
				throw new ArgumentException("A command bar named '" + barName + "' already exists.");
			}
			MsoBarPosition barPosition = Arg.IsMissing(position) ? MsoBarPosition.msoBarFloating : (MsoBarPosition)Convert.ToInt32(position);
			var bar = new CommandBarCore(this.Core, barName, barPosition, false);
			this.Core.Bars.Add(bar);
			return new CommandBar(this, bar);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (CommandBarCore bar in this.Core.Bars.ToArray())
			{
				yield return new CommandBar(this, bar);
			}
		}
	}

	/// <summary>
	/// One command bar: its place on the screen and its controls.
	/// </summary>
	public class CommandBar : COMObject
	{
		public CommandBar(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal CommandBarCore Core
		{
			get { return (CommandBarCore)this.UnderlyingObject; }
		}

		public string Name
		{
			get { return this.Core.Name; }
		}

		public bool Visible
		{
			get { return this.Core.Visible; }
			set { this.Core.Visible = value; }
		}

		public MsoBarPosition Position
		{
			get { return this.Core.Position; }
			set { this.Core.Position = value; }
		}

		public int Top
		{
			get { return this.Core.Top; }
			set { this.Core.Top = value; }
		}

		public int Left
		{
			get { return this.Core.Left; }
			set { this.Core.Left = value; }
		}

		public int RowIndex
		{
			get { return this.Core.RowIndex; }
			set { this.Core.RowIndex = value; }
		}

		/// <summary>
		/// The bar is as wide as its visible controls (23 px each, Office's button size).
		/// </summary>
		public int Width
		{
			get { return this.Core.Controls.Items.FindAll(c => c.Visible).Count * 23; }
		}

		/// <summary>
		/// 1-based position of the bar in CommandBars.
		/// </summary>
		public int Index
		{
			get { return this.Core.Owner.Bars.IndexOf(this.Core) + 1; }
		}

		public CommandBarControls Controls
		{
			get { return new CommandBarControls(this, this.Core.Controls); }
		}

		/// <summary>
		/// The first control of that type, id and tag (the arguments given); with recursive also
		/// inside the bar's popups. Null when none matches.
		/// </summary>
		public CommandBarControl FindControl(object type = null, object id = null, object tag = null, object visible = null, object recursive = null)
		{
			bool deep = !Arg.IsMissing(recursive) && Convert.ToBoolean(recursive);
			bool onlyVisible = !Arg.IsMissing(visible) && Convert.ToBoolean(visible);
			ControlCore found = Find(this.Core.Controls, type, id, tag, onlyVisible, deep);
			return found == null ? null : CommandBarControl.Wrap(this, found);
		}

		private static ControlCore Find(ControlsCore controls, object type, object id, object tag, bool onlyVisible, bool deep)
		{
			foreach (ControlCore c in controls.Items)
			{
				if ((Arg.IsMissing(type) || (int)c.Type == Convert.ToInt32(type))
					&& (Arg.IsMissing(id) || c.Id == Convert.ToInt32(id))
					&& (Arg.IsMissing(tag) || c.Tag == Convert.ToString(tag))
					&& (!onlyVisible || c.Visible))
				{
					return c;
				}
				if (deep && c.Controls != null)
				{
					ControlCore inner = Find(c.Controls, type, id, tag, onlyVisible, true);
					if (inner != null)
					{
						return inner;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removes the bar; the editor's own bars refuse.
		/// </summary>
		public void Delete()
		{
			if (this.Core.BuiltIn)
			{
				throw new InvalidOperationException("The built-in command bar '" + this.Core.Name + "' can't be deleted.");
			}
			this.Core.Owner.Bars.Remove(this.Core);
		}
	}

	/// <summary>
	/// The controls of a bar or of a popup.
	/// </summary>
	public class CommandBarControls : COMObject, IEnumerable
	{
		public CommandBarControls(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal ControlsCore Core
		{
			get { return (ControlsCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// Adds a button (default) or popup, before the 1-based position <paramref name="before"/>
		/// or at the end. The result is a CommandBarButton or CommandBarPopup. Parameter and
		/// temporary are accepted as Office takes them; every bar here lives in memory only.
		/// </summary>
		public CommandBarControl Add(object type = null, object id = null, object parameter = null, object before = null, object temporary = null)
		{
			var control = new ControlCore
			{
				Owner = this.Core,
				Type = Arg.IsMissing(type) ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(type),
				// Office gives custom controls the id 1.
				Id = Arg.IsMissing(id) ? 1 : Convert.ToInt32(id)
			};
			if (control.Type == MsoControlType.msoControlPopup)
			{
				control.Controls = new ControlsCore();
			}
			int position = Arg.IsMissing(before) ? this.Core.Items.Count : Math.Min(Convert.ToInt32(before) - 1, this.Core.Items.Count);
			this.Core.Items.Insert(Math.Max(position, 0), control);
			return CommandBarControl.Wrap(this, control);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (ControlCore c in this.Core.Items.ToArray())
			{
				yield return CommandBarControl.Wrap(this, c);
			}
		}
	}

	/// <summary>
	/// A control of a bar.
	/// </summary>
	public class CommandBarControl : COMObject
	{
		public CommandBarControl(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
		}

		internal ControlCore Core
		{
			get { return (ControlCore)this.UnderlyingObject; }
		}

		/// <summary>
		/// Wraps a control as the type it is (button or popup), as NetOffice does.
		/// </summary>
		internal static CommandBarControl Wrap(ICOMObject parent, ControlCore control)
		{
			if (control.Type == MsoControlType.msoControlPopup)
			{
				return new CommandBarPopup(parent, control);
			}
			return new CommandBarButton(parent, control);
		}

		public string Caption
		{
			get { return this.Core.Caption; }
			set { this.Core.Caption = value ?? ""; }
		}

		public string Tag
		{
			get { return this.Core.Tag; }
			set { this.Core.Tag = value ?? ""; }
		}

		public bool Visible
		{
			get { return this.Core.Visible; }
			set { this.Core.Visible = value; }
		}

		public bool BeginGroup
		{
			get { return this.Core.BeginGroup; }
			set { this.Core.BeginGroup = value; }
		}

		/// <summary>
		/// Removes the control from its bar or popup.
		/// </summary>
		public void Delete()
		{
			this.Core.Owner.Items.Remove(this.Core);
		}
	}

	/// <summary>
	/// A button; its click handlers belong to the control, whichever wrapper added them.
	/// </summary>
	public class CommandBarButton : CommandBarControl
	{
		public CommandBarButton(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
			if (this.Core.Type != MsoControlType.msoControlButton)
			{
				throw new InvalidCastException("The control is no button.");
			}
		}

		public string ShortcutText
		{
			get { return this.Core.ShortcutText; }
			set { this.Core.ShortcutText = value ?? ""; }
		}

		public event CommandBarButton_ClickEventHandler ClickEvent
		{
			add { this.Core.Click += value; }
			remove { this.Core.Click -= value; }
		}

		/// <summary>
		/// Clicks the button: raises ClickEvent.
		/// </summary>
		public void Execute()
		{
			CommandBarButton_ClickEventHandler handler = this.Core.Click;
			if (handler != null)
			{
				bool cancelDefault = false;
				handler(this, ref cancelDefault);
			}
		}
	}

	/// <summary>
	/// A popup (menu) with controls of its own.
	/// </summary>
	public class CommandBarPopup : CommandBarControl
	{
		public CommandBarPopup(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy)
		{
			if (this.Core.Type != MsoControlType.msoControlPopup)
			{
				throw new InvalidCastException("The control is no popup.");
			}
		}

		public CommandBarControls Controls
		{
			get { return new CommandBarControls(this, this.Core.Controls); }
		}
	}
}
