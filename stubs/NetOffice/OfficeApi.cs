// Stand-in for Word/NetOffice: the Office command bars of Word's VBA editor (NetOffice.OfficeApi),
// kept in memory. The editor's "Code Window" bar exists from the start.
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
		public readonly List<CommandBar> Bars = new List<CommandBar>();

		public CommandBarsCore()
		{
			// The editor's own bar.
			this.Bars.Add(new CommandBar(this, "Code Window", MsoBarPosition.msoBarPopup));
		}

		public CommandBar Find(string name)
		{
			return this.Bars.Find(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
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
		public string Caption = "";
		public string Tag = "";
		public string ShortcutText = "";
		public bool BeginGroup;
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
			get { return this.Core.Find(Convert.ToString(index)); }
		}

		/// <summary>
		/// Adds a new (hidden) bar; a name that is taken fails as in Office.
		/// </summary>
		public CommandBar Add(object name = null, object position = null, object menuBar = null, object temporary = null)
		{
			string barName = Convert.ToString(name);
			if (this.Core.Find(barName) != null)
			{
				throw new ArgumentException("A command bar named '" + barName + "' already exists.");
			}
			var bar = new CommandBar(this.Core, barName, position == null || position == Type.Missing ? MsoBarPosition.msoBarFloating : (MsoBarPosition)Convert.ToInt32(position));
			this.Core.Bars.Add(bar);
			return bar;
		}

		public IEnumerator GetEnumerator()
		{
			return this.Core.Bars.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// One command bar: its place on the screen and its controls. Kept in CommandBars itself.
	/// </summary>
	public class CommandBar : COMObject
	{
		private readonly ControlsCore _controls = new ControlsCore();

		internal CommandBar(CommandBarsCore owner, string name, MsoBarPosition position) : base(null, owner)
		{
			this.Name = name;
			this.Position = position;
		}

		public string Name { get; private set; }
		public bool Visible { get; set; }
		public MsoBarPosition Position { get; set; }
		public int Top { get; set; }
		public int Left { get; set; }
		public int RowIndex { get; set; }

		/// <summary>
		/// The bar is as wide as its controls (23 px each, Office's button size).
		/// </summary>
		public int Width
		{
			get { return this._controls.Items.Count * 23; }
		}

		/// <summary>
		/// 1-based position of the bar in CommandBars.
		/// </summary>
		public int Index
		{
			get { return ((CommandBarsCore)this.UnderlyingObject).Bars.IndexOf(this) + 1; }
		}

		public CommandBarControls Controls
		{
			get { return new CommandBarControls(this, this._controls); }
		}

		/// <summary>
		/// The first control of that type and tag, or null.
		/// </summary>
		public CommandBarControl FindControl(object type, object id, object tag)
		{
			ControlCore found = this._controls.Items.Find(c => (int)c.Type == Convert.ToInt32(type) && c.Tag == Convert.ToString(tag));
			return found == null ? null : new CommandBarButton(this, found);
		}

		public void Delete()
		{
			((CommandBarsCore)this.UnderlyingObject).Bars.Remove(this);
		}
	}

	/// <summary>
	/// The controls of a bar.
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
		/// Adds a button at the end. Id, parameter, before and temporary are accepted as Office
		/// takes them; every bar here lives in memory only.
		/// </summary>
		public CommandBarControl Add(object type = null, object id = null, object parameter = null, object before = null, object temporary = null)
		{
			var control = new ControlCore
			{
				Owner = this.Core,
				Type = (MsoControlType)Convert.ToInt32(type)
			};
			this.Core.Items.Add(control);
			return new CommandBarButton(this, control);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (ControlCore c in this.Core.Items.ToArray())
			{
				yield return new CommandBarButton(this, c);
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

		public bool BeginGroup
		{
			get { return this.Core.BeginGroup; }
			set { this.Core.BeginGroup = value; }
		}

		/// <summary>
		/// Removes the control from its bar.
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
}
