using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NetOffice.OfficeApi;
using NetOffice.VBIDEApi;
using NetOffice.WordApi;
using EvveTia;
using ZallaFen.VBE;

namespace ZallaFen
{
    /// <summary>
    /// This module provides helper functions for working with the Microsoft Office automation and the NetOffice library.
    /// </summary>
    public static class NetOfficeHelpers
    {
        /// <summary>
        /// Records the position of the designated command bar for the
        /// next time it is shown within the calling application.
        /// </summary>
        /// <param name="_settings">The current add-in settings.</param>
        /// <param name="_bar">The command bar to be stored.</param>
        /// <returns>A ParamString with the stored info or a NULL object in case of an error.</returns>
        public static ParamString GetCommandBarPosition(Setting _settings, CommandBar _bar)
        {
            ParamString _return = null;
            try
            {
                if (_bar != null)
                {
                    // Position is stored as an int so that SetCommandBarPosition can cast it back
                    // to MsoBarPosition. Width and Index are recorded but never restored.
                    _return = new ParamString("Top=" + _bar.Top + ";" + "RowIndex=" + _bar.RowIndex + ";" + "Left=" + _bar.Left + ";" + "Width=" + _bar.Width + ";" + "Index=" + _bar.Index + ";Visible=" + _bar.Visible + ";" + "Position=" + (int)_bar.Position);
                    _return.ParamDelimiter = ";";
                }
            }
            catch (Exception ex)
            {
                // If _bar is null this line never runs, because no exception occurs when the bar
                // is null.
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCommandBarPosition: " + _bar.Name, _settings.LogFileHandler);
            }
            return _return;
        }

        /// <summary>
        /// Restores the position of the designated command bar displayed
        /// in the host application.
        /// </summary>
        /// <param name="_settings">The current add-in settings.</param>
        /// <param name="_bar">The command bar to be shown/positioned.</param>
        /// <param name="_ps">The ParamString with the position with which the bar should be initialized.</param>
        public static void SetCommandBarPosition(Setting _settings, CommandBar _bar, ParamString _ps)
        {
            try
            {
                if (_bar != null && _ps != null && !string.IsNullOrEmpty(_ps.String))
                {
                    // Position is set before RowIndex, Left and Top, because those coordinates are
                    // read relative to the docking position.
                    _bar.Position = (NetOffice.OfficeApi.Enums.MsoBarPosition)DataHandler.CInt(_ps.GetValue("Position"));
                    _bar.RowIndex = DataHandler.CInt(_ps.GetValue("RowIndex"));
                    _bar.Left = DataHandler.CInt(_ps.GetValue("Left"));
                    _bar.Top = DataHandler.CInt(_ps.GetValue("Top"));
                    _bar.Visible = DataHandler.CBoolean(_ps.GetValue("Visible"));
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "SetCommandBarPosition: " + _bar.Name, _settings.LogFileHandler);
            }
        }


        /// <summary>
        /// Delete the specified control from the command bar.
        /// </summary>
        /// <param name="_settings">Current OpenAI Add-In Settings</param>
        /// <param name="controlName">Name of the control as in the Office bar, not the caption which can contain
        /// hidden special characters. E.g. "&amp;Tools"</param>
        public static void DeleteControl(Setting _settings, string controlName)
        {
            try
            {
                // The localized German bar name is tried before the English one. A missing name
                // can throw into the catch rather than return null, and then the fallback is never
                // reached.
                CommandBar barCommandBar = _settings.WordApplication.VBE.CommandBars["Menüleiste"];
                if (barCommandBar == null)
                {
                    barCommandBar = _settings.WordApplication.VBE.CommandBars["Menu Bar"];
                }
                if (barCommandBar != null)
                {
                    // The third argument matches the control's Tag, not its caption.
                    CommandBarControl menuBar = barCommandBar.FindControl(NetOffice.OfficeApi.Enums.MsoControlType.msoControlPopup, Type.Missing, controlName);
                    if (menuBar != null)
                    {
                        menuBar.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "DeleteControl: " + controlName, _settings.LogFileHandler);
            }
        }

        /// <summary>
        /// Delete the specified command bar.
        /// </summary>
        /// <param name="_settings">Current OpenAI Add-In Settings</param>
        /// <param name="barName">The name of the command bar to be removed</param>
        public static void DeleteBar(Setting _settings, string barName)
        {
            try
            {
                CommandBar bar = _settings.WordApplication.VBE.CommandBars[barName];
                if (bar != null)
                {
                    bar.Delete();
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "DeleteBar: " + barName, _settings.LogFileHandler);
            }
        }


        /// <summary>
        /// Check if the specified command bar exists.
        /// </summary>
        /// <param name="_settings">Current Add-In Settings</param>
        /// <param name="barName">The name of the command bar the existence of which should be checked.</param>
        /// <returns>TRUE in case the bar exists.</returns>
        public static bool BarExists(Setting _settings, string barName)
        {
            bool _return = false;
            try
            {
                // A missing bar may throw instead of returning null. The catch then leaves the
                // result false without logging.
                CommandBar bar = _settings.WordApplication.VBE.CommandBars[barName];
                if (bar != null)
                {
                    _return = true;
                }
            }
            catch (Exception ex)
            {
            }
            return _return;
        }

        /// <summary>
        /// Get the popup within the IDE menu bar with the specified name.
        /// </summary>
        /// <param name="_settings">The current Add-In settings.</param>
        /// <param name="barPopupName">The name of the popup to be fetched.</param>
        /// <returns>The popup command bar control or a NULL object in case the bar does not exist.</returns>
        public static CommandBarControl GetMainBarPopup(Setting _settings, string barPopupName)
        {
            CommandBarControl _return = null;
            try
            {
                // The same German-then-English lookup as in DeleteControl, with the same throw
                // behaviour.
                CommandBar barCommandBar = _settings.WordApplication.VBE.CommandBars["Menüleiste"];
                if (barCommandBar == null)
                {
                    barCommandBar = _settings.WordApplication.VBE.CommandBars["Menu Bar"];
                }
                if (barCommandBar != null)
                {
                    _return = barCommandBar.FindControl(NetOffice.OfficeApi.Enums.MsoControlType.msoControlPopup, Type.Missing, barPopupName);
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetMainBarPopup: " + barPopupName, _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Get the popup from the main window menu bar with the specified name.
        /// </summary>
        /// <param name="_settings">The current Add-In settings.</param>
        /// <returns>The popup command bar or a NULL object in case the bar does not exist.</returns>
        public static CommandBar GetMainBar(Setting _settings)
        {
            CommandBar _return = null;
            try
            {
                // The fallback depends on a missing name returning null. A throw leaves the result
                // null and logs the error.
                CommandBar barCommandBar = _settings.WordApplication.VBE.CommandBars["Menüleiste"];
                if (barCommandBar == null)
                {
                    barCommandBar = _settings.WordApplication.VBE.CommandBars["Menu Bar"];
                }
                _return = barCommandBar;
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetMainBar", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Get the button with the specified tag from the IDE's main bar.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings.</param>
        /// <param name="buttonTag">The desire button's tag.</param>
        /// <returns>The requested button or a NULL object in case the button is not found..</returns>
        public static CommandBarButton GetMainBarButton(Setting _settings, string buttonTag)
        {
            CommandBarButton _return = null;
            try
            {
                CommandBar barCommandBar = GetMainBar(_settings);

                if (barCommandBar != null)
                {
                    CommandBarControl btn = barCommandBar.FindControl(NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, Type.Missing, buttonTag);
                    if (btn != null)
                    {
                        // The control is rewrapped as a CommandBarButton so that button-only
                        // members such as ShortcutText are available.
                        _return = new CommandBarButton(btn, btn.UnderlyingObject);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetMainBarButton: " + buttonTag, _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Assign the designated hot key to the given command bar button.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="button">The button for which the hot key is to be assigned.</param>
        /// <param name="key">The desired hot key.</param>
        public static void AssignHotKey(Setting _settings, CommandBarButton button, HotKey key)
        {
            try
            {
                if (button != null)
                {
                    // Only the shortcut caption text changes here. No key binding is registered by
                    // this call.
                    button.ShortcutText = key.ToString();
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "AssignHotKey: " + button.Tag, _settings.LogFileHandler);
            }
        }


        /// <summary>
        /// Remove (clear) the current hot key from the given command bar button.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="button">The button for which the hot key is to be removed.</param>
        public static void RemoveHotKey(Setting _settings, CommandBarButton button)
        {
            try
            {
                if (button != null)
                {
                    button.ShortcutText = "";
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "RemoveHotKey: " + button.Tag, _settings.LogFileHandler);
            }
        }



        /// <summary>
        /// Assign the designated hot key to the designated OpenAI command bar button.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="buttonTag">The button's tag for which the hot key is to be assigned.</param>
        /// <param name="key">The desired hot key.</param>
        public static void AssignHotKey(Setting _settings, string buttonTag, HotKey key)
        {
            CommandBarButton button = null;
            try
            {
                // This overload searches the add-in's own bar by tag, while the other overload
                // takes a button that was already resolved.
                CommandBar barCommandBar = _settings.WordApplication.VBE.CommandBars[Setting.AddInBarName];
                if (barCommandBar != null)
                {
                    CommandBarControl control = barCommandBar.FindControl(NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, Type.Missing, buttonTag);
                    if (control != null)
                    {
                        button = new CommandBarButton(control, control.UnderlyingObject);
                    }
                    if (button != null)
                    {
                        button.ShortcutText = key.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "AssignHotKey: " + buttonTag, _settings.LogFileHandler);
            }
        }


        /// <summary>
        /// Remove (clear) the hot key from the designated OpenAI command bar button.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="buttonTag">The button's tag for which the hot key is to be removed.</param>
        public static void RemoveHotKey(Setting _settings, string buttonTag)
        {
            CommandBarButton button = null;
            try
            {
                CommandBar barCommandBar = _settings.WordApplication.VBE.CommandBars[Setting.AddInBarName];
                if (barCommandBar != null)
                {
                    CommandBarControl control = barCommandBar.FindControl(NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, Type.Missing, buttonTag);
                    if ((control != null))
                    {
                        button = new CommandBarButton(control, control.UnderlyingObject);
                    }
                    if ((button != null))
                    {
                        button.ShortcutText = "";
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "RemoveHotKey: " + buttonTag, _settings.LogFileHandler);
            }
        }

        /// <summary>
        /// Return a command bar button from the provided collection of buttons
        /// that has a specific tag.
        /// 
        /// This is useful for NetOffice where enumerations do not directly work
        /// as is possible in VBA, JavaScript, Ruby etc.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="lstButtons">List of CommandBarButtons to be searched.</param>
        /// <param name="buttonTag">The tag to be found.</param>
        /// <returns>The found button or NULL in case the button does not exist.</returns>
        public static CommandBarButton FindButtonByTag(Setting _settings, List<CommandBarButton> lstButtons, string buttonTag)
        {
            CommandBarButton _return = null;
            try
            {
                // The first button whose tag matches wins, and duplicate tags after it are
                // ignored. A null list throws and is logged.
                for (int i = 0; i <= lstButtons.Count - 1; i++)
                {
                    if (lstButtons[i].Tag == buttonTag)
                    {
                        _return = lstButtons[i];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "FindButtonByTag: " + buttonTag, _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Fetch the text of the Office/Word document currently loaded.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <returns>The text of the document or an empty string in case of an error.</returns>
        public static string ActiveDocumentText(Setting _settings)
        {
            string _return = "";
            try
            {
                // When no document is open, reading ActiveDocument can throw, which is logged, and
                // an empty string is returned.
                if (_settings.WordApplication.ActiveDocument != null)
                {
                    _return = _settings.WordApplication.ActiveDocument.Content.Text;
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "ActiveDocumentText", _settings.LogFileHandler);
            }
            return _return;
        }

        /// <summary>
        /// Get the text of the current selection in Office/Word.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <returns>The text of the information. If no text is selected or in case of an error an empty string is returned.</returns>
        public static string ActiveSelectedText(Setting _settings)
        {
            string _return = "";
            try
            {
                Selection sel = ActiveSelection(_settings);
                if (sel != null)
                {
                    _return = sel.Text;
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "ActiveSelectedText", _settings.LogFileHandler);
            }
            return _return;
        }

        /// <summary>
        /// Fetch the Selection object from Office/Word application.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <returns>The current Office/Word selection or a NULL object in case there is no seleciton or some other error.</returns>
        public static Selection ActiveSelection(Setting _settings)
        {
            Selection _return = null;
            try
            {
                _return = _settings.WordApplication.Selection;
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "ActiveSelection", _settings.LogFileHandler);
            }
            return _return;
        }

        /// <summary>
        /// Get the code lines of the current selection in the active code pane.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <returns>An VBECodeSelection with information on the current selection in code context 
        /// or a NULL object in case of an error or VBA code window is not active (is not the main application window).</returns>
        public static VBECodeSelection GetCode_Context(Setting _settings)
        {
            VBECodeSelection _return = null;
            try
            {
                _settings.LogEvent("GetCode_Context");
                if (_settings.WordApplication.VBE.ActiveCodePane != null)
                {
                    int _startLine = 0;
                    int _finalLine = 0;
                    int _startCol = 0;
                    int _finalCol = 0;
                    _settings.WordApplication.VBE.ActiveCodePane.GetSelection(out _startLine, out _startCol, out _finalLine, out _finalCol);

                    // A start line of 0 means there is no usable selection, and null is returned.
                    if (_startLine > 0)
                    {
                        _return = new VBECodeSelection();

                        _return.StartLine = _startLine;
                        _return.StartColumn = _startCol;
                        _return.EndLine = _finalLine;
                        _return.EndColumn = _finalCol;
                        _return.Modulename = _settings.WordApplication.VBE.ActiveCodePane.CodeModule.Name;
                        // The line count covers the start and end lines inclusive. For example, a
                        // selection from line 3 to line 5 reads 3 lines.
                        _return.Code = _settings.WordApplication.VBE.ActiveCodePane.CodeModule.Lines(_startLine, _finalLine - _startLine + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCode_Context", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Get the entire body of the currently selected procedure (member).
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_position">The code position for which the context info is to be returned.</param>
        /// <param name="_includePrecedingComments">If True the entire code selection will include the potential code comments in front of the code line the position is given for.</param>
        /// <returns>An VBECodeSelection with information on the current member in code context 
        /// based on the provided code position or a NULL object in case of an error or VBA code window is not active (is not the main application window).</returns>
        public static VBECodeSelection GetCode_Context(Setting _settings, VBECodePosition _position, bool _includePrecedingComments = true)
        {
            VBECodeSelection _return = null;
            try
            {
                if (_position != null)
                {
                    _settings.LogEvent("GetCode_Context From Position");
                    string modCode = GetCode_ModuleCode(_settings, _position.Modulename);

                    if (!string.IsNullOrEmpty(modCode))
                    {
                        string[] lns = StringUtilities.SplitInLines(modCode);
                        if (lns.Length >= _position.Line)
                        {
                            // lns is zero-based, so the 1-based position line N sits at index N -
                            // 1; the guard above keeps the index in range for a line past the
                            // module end.
                            string codeLine = lns[_position.Line - 1];
                        }

                        // Search for the End (can be Sub, Function, or Property)
                        int f = 0; // End Line
                        // The scan starts at the caret line (index Line - 1), so an End Sub, End
                        // Function or End Property at the caret ends this procedure. An indented one
                        // is not seen, because the match is on the whole untrimmed line.
                        for (int i = _position.Line - 1; i < lns.Length; i++)
                        {
                            if (lns[i] == "End Sub" | lns[i] == "End Function" | lns[i] == "End Property")
                            {
                                f = i;
                                break;
                            }
                        }

                        // Search for Start based on Sub, Function, Property...
                        int s = -1; // Start Line (-1: none found yet, as a header may stand at index 0)
                        // The upward scan starts at the caret line (index Line - 1).
                        for (int i = _position.Line - 1; i >= 0; i -= 1)
                        {
                            // Once a header has been found, every further step upward extends s
                            // over directly preceding lines that start with an apostrophe. The
                            // first non-comment line stops the scan.
                            if (s >= 0)
                            {
                                // A Start line was found. Now look for preceding comment lines
                                if (!lns[i].StartsWith("'"))
                                {
                                    break;
                                }
                                // Because s is moved up over comment lines, the returned selection
                                // begins at the first comment of the block and not at the header
                                // itself.
                                s = i;
                            }

                            // Search for first occurence of a procudure in reverse sense up from the line of interest.
                            if (lns[i].StartsWith("Private Function") | lns[i].StartsWith("Public Function") | lns[i].StartsWith("Friend Function") |
                                lns[i].StartsWith("Private Sub") | lns[i].StartsWith("Public Sub") | lns[i].StartsWith("Friend Sub") |
                                lns[i].StartsWith("Private Property") | lns[i].StartsWith("Public Property") | lns[i].StartsWith("Friend Property") |
                                lns[i].StartsWith("Function ") | lns[i].StartsWith("Sub ") | lns[i].StartsWith("Property "))
                            {
                                s = i;
                                // With comments excluded, the first header found ends the search.
                                // Otherwise the loop keeps going so the comment lines above the
                                // header can be collected.
                                if (_includePrecedingComments == false)
                                {
                                    break;
                                }
                            }
                        }

                        // s < f rejects an End line that belongs to a procedure above the caret,
                        // which returns null.
                        if (s >= 0 & f > 0 & s < f)
                        {
                            _return = new VBECodeSelection();
                            // StartLine and EndLine are the 1-based VBE line numbers, as the
                            // overload that reads the active pane selection stores them.
                            _return.StartLine = s + 1;
                            _return.StartColumn = 1;
                            _return.EndLine = f + 1;
                            // The end column equals the length of the End line, for example 7 for
                            // "End Sub".
                            _return.EndColumn = lns[f].Length;
                            _return.Modulename = _position.Modulename;

                            // Assemble the overall code of the selection
                            string codeLns = "";
                            for (int i = s; i <= f; i++)
                            {
                                // Lines are joined with CRLF. An empty first line adds no
                                // separator, so blank lines at the top of the range are dropped
                                // from the joined text.
                                if (!string.IsNullOrEmpty(codeLns))
                                {
                                    codeLns += "\r\n";
                                }
                                codeLns += lns[i];
                            }
                            _return.Code = codeLns;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCode_Context", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Get an VBECodePosition object with information on the current position in code.
        /// 
        /// Please note that the positions are not 1-based but 0-based (line 1 is position 0, line 2=1....)
        /// so in case of Selection.Start.Line of 23 you will get this code line when
        /// passing it to string array splitInLines
        /// ((Selection.Start.Line =23) - 1) Note the (-1) here because of 1-based line count.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings</param>
        /// <returns>An instance of VBECodePosition with information on the current member in code context or a NULL object in case of an error 
        /// or VBA code window is not active (is not the main application window).</returns>
        public static VBECodePosition GetCode_Position(Setting _settings)
        {
            VBECodePosition _return = null;
            try
            {
                if (_settings.WordApplication.VBE.ActiveCodePane != null)
                {
                    _settings.LogEvent("GetCode_Position", false);
                    int _startLine = 0;
                    int _finalLine = 0;
                    int _startCol = 0;
                    int _finalCol = 0;
                    _settings.WordApplication.VBE.ActiveCodePane.GetSelection(out _startLine, out _startCol, out _finalLine, out _finalCol);

                    // The line and column are 1-based as VBE reports them. Callers indexing split
                    // lines must subtract 1.
                    if (_startLine > 0)
                    {
                        _return = new VBECodePosition();

                        _return.Line = _startLine;
                        _return.Column = _startCol;
                        _return.Modulename = _settings.WordApplication.VBE.ActiveCodePane.CodeModule.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCode_Position", _settings.LogFileHandler);
            }
            return _return;
        }

        /// <summary>
        /// Fetch a list of all the standard modules (non class modules) in the current document/application.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings</param>
        /// <returns>A list of all standard modules in the current context. An empty list in case of an error.</returns>
        public static List<string> GetStandardModules(Setting _settings)
        {
            List<string> _return = new List<string>();
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("GetCode_StandardModules");
                    foreach (VBComponent component in _settings.WordApplication.VBE.ActiveVBProject.VBComponents)
                    {
                        // vbext_ct_StdModule
                        if (component.Type == NetOffice.VBIDEApi.Enums.vbext_ComponentType.vbext_ct_StdModule)
                        {
                            _return.Add(component.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetStandardModules", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Fetch a list of all the Class modules (non standard modules) in the current document/application.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings</param>
        /// <returns>A list of all class modules in the current context. An empty list in case of an error.</returns>
        public static List<string> GetClassModules(Setting _settings)
        {
            List<string> _return = new List<string>();
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("GetClassModules");
                    foreach (VBComponent component in _settings.WordApplication.VBE.ActiveVBProject.VBComponents)
                    {
                        // vbext_ct_ClassModule
                        if (component.Type == NetOffice.VBIDEApi.Enums.vbext_ComponentType.vbext_ct_ClassModule)
                        {
                            _return.Add(component.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetClassModules", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Return the entire code of the given module.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings</param>
        /// <param name="_modulename">The name of the module (no extension) whose code is to be returned.</param>
        /// <returns>The code of the given module or an empty string in case of an error or module is not found..</returns>
        public static string GetCode_ModuleCode(Setting _settings, string _modulename)
        {
            string _return = "";
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("GetCode_ModuleCode: " + _modulename);
                    // An empty module has CountOfLines 0, so Lines(1, 0) returns the whole text,
                    // which is empty.
                    VBComponent cmp = _settings.WordApplication.VBE.ActiveVBProject.VBComponents[_modulename];
                    if (cmp != null)
                    {
                        _return = cmp.CodeModule.Lines(1, cmp.CodeModule.CountOfLines);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCode_ModuleCode", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Extract the procedure name from a code line that defines a procedure.
        /// </summary>
        /// <param name="_codeLine">The code line that defines a procedure e.g. 'Public Function MyFunction(...'</param>
        /// <returns>The name of the defined procedure.</returns>
        public static string GetCode_ProcName(string _codeLine)
        {
            string _return = "";

            // Get member type first
            MemberType mType = GetCode_MemberType(_codeLine);

            switch (mType)
            {
                case MemberType.mt_PropertyGetter:
                case MemberType.mt_PropertyLetter:
                case MemberType.mt_PropertySetter:
                    // The offset 13 skips "Property " (9 characters) plus a four-character "Get ",
                    // "Let " or "Set ". The name ends at the first "(", as for a Function.
                    _return = _codeLine.Substring(_codeLine.IndexOf("Property ") + 13).Split('(')[0];
                    break;
                case MemberType.mt_Function:
                    int ip = _codeLine.IndexOf("(");
                    // The offset 9 is the length of "Function ". The name ends at the first "(",
                    // or runs to the end of the line when there is none.
                    int i = _codeLine.IndexOf("Function ") + 9;
                    if (ip > 0)
                    {
                        _return = _codeLine.Substring(i, ip - i);
                    }
                    else
                    {
                        _return = _codeLine.Substring(i);
                    }
                    break;
                case MemberType.mt_Sub:
                    // The name ends at the first "(", as for a Function. For example "Sub Foo(a)"
                    // yields "Foo".
                    _return = _codeLine.Substring(_codeLine.IndexOf("Sub ") + 4).Split('(')[0];
                    break;
                default:
                    break;
            }

            return _return.Trim();
        }


        /// <summary>
        /// Get accessibliity of the procedure/member from the defining code line.
        /// </summary>
        /// <param name="_codeLine">The code line defining the procedure e.g. 'Public Function GetBookList'</param>
        /// <returns>The accessibility or ma_Unknown if the code line is not a procedure definition.</returns>
        public static MemberAccessibility GetCode_Accessibility(string _codeLine)
        {
            // Get accessible type first
            MemberAccessibility _return = MemberAccessibility.ma_Unknown;
            // The match is case-sensitive and on the untrimmed line, so indented or lower-case
            // headers give ma_Unknown.
            if (_codeLine.StartsWith("Public "))
            {
                _return = MemberAccessibility.ma_Public;
            }
            else if (_codeLine.StartsWith("Private "))
            {
                _return = MemberAccessibility.ma_Private;
            }
            else if (_codeLine.StartsWith("Friend "))
            {
                _return = MemberAccessibility.ma_Friend;
            }

            return _return;
        }

        /// <summary>
        /// Look into the given code line where the procedure is defined and extract the member type
        /// (Function, Sub, Get Property, Set Property, Let Property).
        /// </summary>
        /// <param name="_codeLine">The code line to be checked e.g. 'Public Function GetBookList'</param>
        /// <returns>The member type as enumeration value.</returns>
        public static MemberType GetCode_MemberType(string _codeLine)
        {
            // Get member type first
            MemberType _return = MemberType.mt_Unknown;
            // Only a declaration is a member: after the access keyword and Static or Declare, if
            // any, the line starts with Function, Sub or Property. Comments, strings and calls
            // that contain these words are not classed as members.
            string sDeclaration = Regex.Replace(_codeLine.TrimStart(), @"^(?:(?:Public|Private|Friend)\s+)?(?:Static\s+|Declare\s+(?:PtrSafe\s+)?)?", "");
            if (sDeclaration.StartsWith("Function "))
            {
                _return = MemberType.mt_Function;
            }
            else if (sDeclaration.StartsWith("Sub "))
            {
                _return = MemberType.mt_Sub;
            }
            else if (sDeclaration.StartsWith("Property Get "))
            {
                _return = MemberType.mt_PropertyGetter;
            }
            else if (sDeclaration.StartsWith("Property Let "))
            {
                _return = MemberType.mt_PropertyLetter;
            }
            else if (sDeclaration.StartsWith("Property Set "))
            {
                _return = MemberType.mt_PropertySetter;
            }

            return _return;
        }


        /// <summary>
        /// Check if the specified module exists in the current project or not.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings</param>
        /// <param name="_modulename">The name of the module without extension that is to be checked (e.g. 'Module1' or 'Class1').</param>
        /// <returns>TRUE if the module exists or FALSE otherwise (or in case of an error).</returns>
        public static bool ModuleExists(Setting _settings, string _modulename)
        {
            bool _return = false;
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("ModuleExists: " + _modulename);
                    // A missing component name makes the indexer throw, so a missing module is
                    // logged as an error and false is returned.
                    VBComponent cmp = _settings.WordApplication.VBE.ActiveVBProject.VBComponents[_modulename];
                    if (cmp != null)
                    {
                        _return = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "ModuleExists", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Fetch a list of all the members located in the given module.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_modulename">The name of the module (NO extension) for which a list of member information is to be returned.</param>
        /// <returns>A list of VBECodeProcedure, empty in case of an error.</returns>
        public static List<VBECodeProcedure> GetCode_ListAllMembers(Setting _settings, string _modulename)
        {
            List<VBECodeProcedure> _return = new List<VBECodeProcedure>();
            try
            {
                // ModuleExists already guards a null ActiveVBProject and a missing name, so the
                // indexer below finds the component.
                if (ModuleExists(_settings, _modulename))
                {
                    VBComponent cmp = _settings.WordApplication.VBE.ActiveVBProject.VBComponents[_modulename];
                    int lns = cmp.CodeModule.CountOfLines;
                    string fullCode = cmp.CodeModule.Lines(1, lns);

                    // Split the entire code line by line
                    string[] codeLines = StringUtilities.SplitInLines(fullCode);
                    for (int i = 0; i <= codeLines.Length - 1; i++)
                    {
                        string cLine = codeLines[i];

                        // Get accessibility first
                        MemberAccessibility accessibility = GetCode_Accessibility(cLine);

                        // Get member type
                        MemberType type = GetCode_MemberType(cLine);

                        if (type != MemberType.mt_Unknown)
                        {
                            VBECodeProcedure info = new VBECodeProcedure(GetCode_ProcName(cLine), cmp.CodeModule, fullCode, accessibility, type, cLine, i);
                            _return.Add(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCode_ListAllMembers", _settings.LogFileHandler);
            }

            return _return;
        }



        /// <summary>
        /// Fetch a list of all the members located in the given module.
        /// </summary>
        /// <param name="_application">The current Word Application</param>
        /// <param name="_modulename">The name of the module (NO extension) for which a list of member information is to be returned.</param>
        /// <returns>A list of VBECodeProcedure or a null object in case of an error.</returns>
        public static List<VBECodeProcedure> GetCode_ListAllMembers(NetOffice.WordApi.Application _application, string _modulename)
        {
            List<VBECodeProcedure> _return = null;
            try
            {
                VBComponent cmp = _application.VBE.ActiveVBProject.VBComponents[_modulename];
                if (cmp != null)
                {
                    _return = new List<VBECodeProcedure>();
                    int lns = cmp.CodeModule.CountOfLines;
                    string fullCode = cmp.CodeModule.Lines(1, lns);

                    // Split the entire code line by line
                    string[] codeLines = StringUtilities.SplitInLines(fullCode);
                    for (int i = 0; i <= codeLines.Length - 1; i++)
                    {
                        string cLine = codeLines[i];
                        MemberAccessibility accessibility = GetCode_Accessibility(cLine);
                        MemberType type = GetCode_MemberType(cLine);
                        if (type != MemberType.mt_Unknown)
                        {
                            VBECodeProcedure info = new VBECodeProcedure(GetCode_ProcName(cLine), cmp.CodeModule, fullCode, accessibility, type, cLine, i);
                            _return.Add(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return _return;
        }


        /// <summary>
        /// Fetch a list of all the members encountered in the VBA code of a module the code of which
        /// is provided as the second parameter.
        /// </summary>
        /// <param name="_codeModule">The code module whose code is being checked for procedures being defined on a class-level.</param>
        /// <param name="_moduleCode">The code that the module object contains.</param>
        /// <returns>A list of class level members or a NULL object in case of an error.</returns>
        public static List<VBECodeProcedure> GetCode_ListAllMembers(CodeModule _codeModule, string _moduleCode)
        {
            List<VBECodeProcedure> _return = null;
            try
            {
                _return = new List<VBECodeProcedure>();

                // Split the entire code line by line
                string[] codeLines = StringUtilities.SplitInLines(_moduleCode);
                for (int i = 0; i <= codeLines.Length - 1; i++)
                {
                    // This overload trims leading whitespace and skips comment lines before
                    // classifying. The other overloads do neither.
                    string cLine = codeLines[i].TrimStart();
                    if (!cLine.StartsWith("'"))
                    {
                        MemberAccessibility accessibility = GetCode_Accessibility(cLine);
                        MemberType type = GetCode_MemberType(cLine);
                        if (type != MemberType.mt_Unknown)
                        {
                            VBECodeProcedure info = new VBECodeProcedure(GetCode_ProcName(cLine), _codeModule, _moduleCode, accessibility, type, cLine, i);
                            // StartLine is the header's 0-based index i, as given to the constructor.
                            info.StartLine = i; // O-based line index
                            _return.Add(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return _return;
        }


        /// <summary>
        /// Return a list of all the modules (standard and class modules(in the current application context.
        /// </summary>
        /// <param name="_settings">The current Add-In Settings</param>
        /// <returns>A list of all modules in the active document/application.</returns>
        public static List<VBECodeModule> GetCode_ListAllModules(Setting _settings)
        {
            List<VBECodeModule> _return = new List<VBECodeModule>();
            try
            {
                // HasVBProject is checked first so that projects without VBA code yield an empty
                // list.
                if (_settings.WordApplication.ActiveDocument.HasVBProject)
                {
                    foreach (VBComponent modulecode in _settings.WordApplication.ActiveDocument.VBProject.VBComponents)
                    {
                        _return.Add(new VBECodeModule(_settings.WordApplication, modulecode.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetCode_ListAllModules", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Import the VBA code defined as string as a module inside the current document.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_modulename">The name of the module for the code.</param>
        /// <param name="_code">The code as string that is to be imported as VBA code module.</param>
        /// <returns>TRUE if the import could be made, FALSE in case the module does already exists (then no new module created) or in case of an error.</returns>
        public static bool ImportModuleFromString(Setting _settings, string _modulename, string _code)
        {
            bool _return = false;
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    // The name is taken without its extension, so "Module1.bas" is checked and
                    // stored as "Module1".
                    string modname = Routines.FileName(_modulename, false);
                    string modext = Routines.FileExtension(_modulename);

                    // Does the module already exist?
                    if (!ModuleExists(_settings, modname))
                    {
                        // Create the module first
                        VBComponent cm = null;
                        // Only a ".bas" extension creates a standard module. Any other extension,
                        // or none at all, creates a class module.
                        if (modext == "bas")
                        {
                            cm = _settings.WordApplication.VBE.ActiveVBProject.VBComponents.Add(NetOffice.VBIDEApi.Enums.vbext_ComponentType.vbext_ct_StdModule);
                        }
                        else
                        {
                            cm = _settings.WordApplication.VBE.ActiveVBProject.VBComponents.Add(NetOffice.VBIDEApi.Enums.vbext_ComponentType.vbext_ct_ClassModule);
                        }

                        if (cm != null)
                        {
                            // Name the module
                            cm.Name = modname;
                            // Fill the module with our code
                            cm.CodeModule.AddFromString(_code);
                            // Need to remove potential gratuitous lines of code
                            if (cm.CodeModule.Lines(cm.CodeModule.CountOfLines, 1) == "()")
                            {
                                cm.CodeModule.DeleteLines(cm.CodeModule.CountOfLines);
                            }

                            _return = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "ImportModuleFromString: " + _modulename, _settings.LogFileHandler);
            }
            return _return;
        }

        /// <summary>
        /// Fetch a list of all referenced libraries from the current document.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_broken">Flag indicating if only broken links are to be returned.</param>
        /// <returns>A list of all reference names or an empty list in case of an error.</returns>
        public static List<string> GetReferences(Setting _settings, bool _broken = false)
        {
            List<string> _return = new List<string>();
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("GetReferences");
                    foreach (NetOffice.VBIDEApi.Reference l in _settings.WordApplication.VBE.ActiveVBProject.References)
                    {
                        // With _broken false, every reference is listed. Otherwise only references
                        // marked IsBroken are listed.
                        if ((!_broken))
                        {
                            _return.Add(l.Name);
                        }
                        else if (l.IsBroken)
                        {
                            _return.Add(l.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetReferences", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Check weather the designated library/reference is already being referenced in the current document.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_referenceName">The name of the library to be checked for existence.</param>
        /// <returns>TRUE if the library is already referenced, FALSE otherwise.</returns>
        public static bool CheckReference(Setting _settings, string _referenceName)
        {
            bool _return = false;
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("CheckReference");
                    // A name that is not present makes the indexer throw, so a missing reference
                    // is logged as an error and false is returned.
                    NetOffice.VBIDEApi.Reference l = _settings.WordApplication.VBE.ActiveVBProject.References[_referenceName];

                    if (l != null)
                    {
                        _return = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "CheckReference: " + _referenceName, _settings.LogFileHandler);
            }
            return _return;

        }

        /// <summary>
        /// Add a reference to a library in the current document context based on the provided
        /// library guid.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_referenceGuid">The GUID of the library to be referenced.</param>
        /// <returns>True in case the reference could be added, False otherwise.</returns>
        public static bool AddReference_Guid(Setting _settings, string _referenceGuid)
        {
            bool _return = false;
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("AddReference_Guid");
                    // Major and minor version 0 are passed, so the version choice is left to
                    // AddFromGuid.
                    NetOffice.VBIDEApi.Reference l = _settings.WordApplication.VBE.ActiveVBProject.References.AddFromGuid(_referenceGuid, 0, 0);

                    if (l != null)
                    {
                        _return = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "AddReference_Guid: " + _referenceGuid, _settings.LogFileHandler);
            }
            return _return;

        }

        /// <summary>
        /// Add a reference to a library in the current document context based on the provided
        /// library file path.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <param name="_referencePath">The path to the file to be referenced.</param>
        /// <returns>True in case the reference could be added, False otherwise.</returns>
        public static bool AddReference_Path(Setting _settings, string _referencePath)
        {
            bool _return = false;
            try
            {
                if (_settings.WordApplication.VBE.ActiveVBProject != null)
                {
                    _settings.LogEvent("AddReference_Path");
                    // A missing file returns false without any error being logged.
                    if (System.IO.File.Exists(_referencePath))
                    {
                        NetOffice.VBIDEApi.Reference l = _settings.WordApplication.VBE.ActiveVBProject.References.AddFromFile(_referencePath);

                        if (l != null)
                        {
                            _return = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "AddReference_Path: " + _referencePath, _settings.LogFileHandler);
            }
            return _return;

        }



        /// <summary>
        /// Return a list of all standard and class modules.
        /// </summary>
        /// <param name="_settings">The current OpenAI Add-In Settings</param>
        /// <returns>A list of all modules actually existing. Can be empty in case no module is present or in case of an error.</returns>
        public static List<VBComponent> GetAllModules(Setting _settings)
        {
            List<VBComponent> _return = new List<VBComponent>();
            try
            {
                if (_settings.WordApplication.ActiveDocument.HasVBProject)
                {
                    foreach (VBComponent modulecode in _settings.WordApplication.ActiveDocument.VBProject.VBComponents)
                    {
                        // Each component is rewrapped over the same underlying COM object, so the
                        // items outlive the enumeration.
                        VBComponent m = new VBComponent(modulecode, modulecode.UnderlyingObject);
                        _return.Add(m);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInHelpers.StoreLastError(ex, _settings.AddInRegistryPath, _settings.AddInProgId, "GetAllModules", _settings.LogFileHandler);
            }
            return _return;
        }


        /// <summary>
        /// Returns the component's Saved flag. It returns false when the component is missing or
        /// when any error occurs, without logging.
        /// </summary>
        public static bool GetObjectSavedState(NetOffice.WordApi.Application _application, string _objectName)
        {
            bool isSaved = false;
            try
            {
                VBComponent comp = _application.ActiveDocument.VBProject.VBComponents[_objectName];
                if(comp != null)
                {
                    isSaved = comp.Saved;
                }
            }
            catch(Exception e)
            {
                // Nothing to do here (maybe object does not exist)
            }
            return isSaved;
        }
    }
}
