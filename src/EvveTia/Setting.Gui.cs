using System;
using System.Collections.Generic;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using ZallaFen;

namespace EvveTia
{
	public partial class Setting
	{

		#region Class: GUI Members

		/// <summary>
		/// The VBA editor's context menu of the code window.
		/// </summary>
		private const string CodeWindowBarName = "Code Window";

		/// <summary>
		/// Tags and German captions of the add-in bar's buttons, in their order on the bar. The
		/// tags are the ones _barBtn_ClickEvent handles.
		/// </summary>
		private static readonly string[,] _barButtons = new string[,]
		{
			{ "VBE_BarButton_BelmeTo_Chat", "BelmeTo Chat" },
			{ "VBE_BarButton_Explain_Code", "Code erklären" },
			{ "VBE_BarButton_Complete_Code", "Code vervollständigen" },
			{ "VBE_BarButton_Optimize_Code", "Code optimieren" },
			{ "VBE_BarButton_AddComments", "Kommentare hinzufügen" },
			{ "VBE_BarButton_Custom_Prompt", "Eigene Anweisung" },
			{ "VBE_BarButton_Open_CodeWindow", "Codefenster öffnen" },
			{ "VBE_BarButton_VBAModule_Inspector", "VBA-Modul Inspektor" },
			{ "VBE_BarButton_Import_VBA_Classes", "VBA-Klassen importieren" },
			{ "VBE_BarButton_BelmeTo_Settings", "Einstellungen" }
		};

		/// <summary>
		/// Tags and German captions of the add-in's entries in the code window's context menu.
		/// </summary>
		private static readonly string[,] _contextMenuButtons = new string[,]
		{
			{ "VBE_ContextMenu_BarButton_Explain_Code", "BelmeTo: Code erklären" },
			{ "VBE_ContextMenu_BarButton_Complete_Code", "BelmeTo: Code vervollständigen" },
			{ "VBE_ContextMenu_BarButton_Optimize_Code", "BelmeTo: Code optimieren" },
			{ "VBE_ContextMenu_BarButton_AddComments", "BelmeTo: Kommentare hinzufügen" },
			{ "VBE_ContextMenu_BarButton_Custom_Prompt", "BelmeTo: Eigene Anweisung" }
		};

		// The wrappers carry the click events, so the context menu's ones are kept alive here as
		// the bar's are in CommandBarButtonList.
		private List<CommandBarButton> _lstContextMenuButtons = new List<CommandBarButton>();

		#endregion

		#region Class: GUI Methods

		/// <summary>
		/// Builds the add-in bar in the VBA editor and the entries in the code window's context
		/// menu; what an earlier call (or an earlier start) left is removed first.
		/// </summary>
		private void SetupGuiInternal()
		{
			this.LogEvent("Setup VBE GUI...", false);

			if (NetOfficeHelpers.BarExists(this, AddInBarName))
			{
				NetOfficeHelpers.DeleteBar(this, AddInBarName);
			}
			this.DeleteContextMenuEntries();

			// Temporary: Word does not keep the bar when it closes; the add-in builds it on each start.
			CommandBar bar = this.WordApplication.VBE.CommandBars.Add(AddInBarName, MsoBarPosition.msoBarTop, false, true);
			this.CommandBarButtonList.Clear();
			for (int i = 0; i < _barButtons.GetLength(0); i++)
			{
				this.CommandBarButtonList.Add(this.AddButton(bar, _barButtons[i, 0], _barButtons[i, 1], false));
			}

			bar.Visible = true;
			if (!string.IsNullOrEmpty(this.CommandBarPosition))
			{
				// GetCommandBarPosition stores the position with ";" between the values.
				ParamString oPos = new ParamString(this.CommandBarPosition);
				oPos.ParamDelimiter = ";";
				NetOfficeHelpers.SetCommandBarPosition(this, bar, oPos);
			}

			CommandBar codeWindowBar = this.WordApplication.VBE.CommandBars[CodeWindowBarName];
			if (codeWindowBar != null)
			{
				for (int i = 0; i < _contextMenuButtons.GetLength(0); i++)
				{
					// A separator sets the add-in's entries apart from the editor's own.
					this._lstContextMenuButtons.Add(this.AddButton(codeWindowBar, _contextMenuButtons[i, 0], _contextMenuButtons[i, 1], i == 0));
				}
			}

			this.LogEvent("Setup VBE GUI - End");
		}

		/// <summary>
		/// Removes the add-in's entries from the code window's context menu.
		/// </summary>
		internal void DeleteContextMenuEntries()
		{
			try
			{
				this._lstContextMenuButtons.Clear();
				CommandBar codeWindowBar = this.WordApplication.VBE.CommandBars[CodeWindowBarName];
				if (codeWindowBar != null)
				{
					for (int i = 0; i < _contextMenuButtons.GetLength(0); i++)
					{
						// Loops, since several starts may each have left an entry.
						CommandBarControl control = codeWindowBar.FindControl(MsoControlType.msoControlButton, Type.Missing, _contextMenuButtons[i, 0]);
						while (control != null)
						{
							control.Delete();
							control = codeWindowBar.FindControl(MsoControlType.msoControlButton, Type.Missing, _contextMenuButtons[i, 0]);
						}
					}
				}
			}
			catch (Exception ex)
			{
				StoreLastError(ex, "DeleteContextMenuEntries", this.LogFileHandler);
			}
		}

		private CommandBarButton AddButton(CommandBar bar, string tag, string germanCaption, bool beginGroup)
		{
			CommandBarControl control = bar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			CommandBarButton button = new CommandBarButton(control, control.UnderlyingObject);
			button.Tag = tag;
			button.Caption = this.Translate(tag, germanCaption);
			button.BeginGroup = beginGroup;
			button.ClickEvent += this._barBtn_ClickEvent;
			return button;
		}

		#endregion
	}
}
