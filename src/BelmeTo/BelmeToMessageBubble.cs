/*
 * Renders one chat message inside a rounded gradient panel. Setting MessageText clears the inner
 * panel and splits the text on triple-backtick fences. Each plain-text part becomes a read-only
 * rich text box with light markup: **bold** runs, and lines starting with ## or more become larger
 * bold headers. Each fenced part becomes a read-only, syntax-highlighted Scintilla editor.
 * SetBestHeight stacks the children top to bottom and sizes the bubble to fit, and ResizeControl
 * redoes the widths when the host width changes. Mouse wheel events are forwarded to a parent flow
 * layout panel, and the context menu copies either all text or only code.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;


using Newtonsoft.Json;
using ScintillaNET;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace BelmeTo
{
    /// <summary>
    /// A user control holding a rounded panel, whose inner messagePanel hosts the generated text
    /// and code children.
    /// </summary>
    public class BelmeToMessageBubble : System.Windows.Forms.UserControl
    {
        //
        //  In order to simulate the MouseWheel event, we have to override the MouseWheel event, to get the
        // position of the cursor, create the WParam and LParam, exchange the control that is under the cursor
        // with the control that has the focus and send the MouseWheel event to the Parent (e.g. the flowlayoutpanel)
        //

        // Constant value was found in the "winuser.h" file.
        private const int WM_MOUSEWHEEL = 0x020A;

        // Use this function to send the mouse wheel message.
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        // Use this function to make a long from two ints.
        private static IntPtr CreateWParam(int delta)
        {
            // The high word of wParam is the wheel delta and the low word holds the key flags;
            // e.g. delta 120 with Shift held gives (120 << 16) | 0x4 = 0x00780004, and a negative
            // delta keeps its sign in the high word.
            return (IntPtr)((delta << 16) | (GetModifierKeys() & 0xffff));
        }

        // Use this function to make a long from two ints.
        private static IntPtr CreateLParam(Point location)
        {
            // Y goes in the high word and X in the low word; X is masked to 16 bits so a negative
            // X cannot spill into the Y bits, e.g. (10, 20) gives 0x0014000A.
            return (IntPtr)(location.Y << 16 | (location.X & 0xFFFF));
        }

        // Determines the state of the modifier keys
        private static int GetModifierKeys()
        {
            // Maps Control.ModifierKeys to the wheel message key flags MK_SHIFT (0x4) and
            // MK_CONTROL (0x8); other keys and mouse buttons are not reported.
            int keyState = 0;

            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                keyState |= 0x4;
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                keyState |= 0x8;

            return keyState;
        }






        /// <summary>
        /// Raw message text including any ``` fences; SetupControl reads it through CheckCodeBlocks
        /// and SplitTextBlocks.
        /// </summary>
        private string _MessageText = "";
        /// <summary>
        /// Color given to rich text boxes when they are created by GetRichBoxTemplate.
        /// </summary>
        private Color _TextColor = Color.Black;


        public BelmeToMessageBubble()
        {
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
            InitializeComponent();

            // Fügen Sie "InitializeComponent"-Aufrufe nach dem InitializeComponent()-Aufruf hinzu.
            SetControlStyles();
            // Only the bubble itself is subscribed here; each child created in SetupControl
            // subscribes separately so wheel events over text or code also reach the parent list.
            MouseWheel += CustomPanel_MouseWheel;
        }


        /// <summary>
        /// Gets or sets the text message
        /// </summary>
        public string MessageText
        {
            get
            {
                return _MessageText;
            }
            set
            {
                _MessageText = value;
                // Every assignment, even of the same text, hides the control and rebuilds all
                // children.
                SetupControl();
            }
        }

        /// <summary>
        /// Gets the SDRoundedPane
        /// </summary>
        public ZallaFen.Controls.IO.SDRoundedPanel Panel
        {
            get
            {
                return sdRoundedPanel;
            }
        }
        /// <summary>
        /// Gets the controls in the SDRoundedPane
        /// </summary>
        public Control.ControlCollection CurrentControls
        {
            get
            {
                // Children are in creation order, which is also their top-to-bottom order after
                // SetBestHeight.
                return messagePanel.Controls;
            }
        }


        /// <summary>
        /// Gets or sets the TextForeColor
        /// </summary>
        public Color TextForeColor
        {
            get { return _TextColor; }
            // Only stores the value; existing children keep their color until MessageText rebuilds
            // them.
            set { _TextColor = value; }
        }
        /// <summary>
        /// Gets or sets the user control font
        /// </summary>
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Gets or sets the context menue entry for copy text
        /// </summary>
        public string CopyContextMenueEntry
        {
            get { return MenuItemCopy.Text; }
            // The default text comes from InitializeComponent.
            set { MenuItemCopy.Text = value; }
        }
        /// <summary>
        /// Gets or sets the context menue entry for copy code text
        /// </summary>
        public string CopyCodeContextMenueEntry
        {
            get { return MenuItemCopyCode.Text; }
            set { MenuItemCopyCode.Text = value; }
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu strip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void SetControlStyles()
        {
        }


        /// <summary>
        /// Resize the complete control according to the width of the FlowLayoutPanal or SDFlowlayoutPanal
        /// </summary>
        public void ResizeControl()
        {
            try
            {
                // The inner panel is inset by half the border radius on the left and shrunk by the
                // full radius, e.g. radius 30 and width 264 give a left offset of 15 and width
                // 234.
                messagePanel.Left = sdRoundedPanel.Left + sdRoundedPanel.BorderRadius / 2;
                messagePanel.Width = sdRoundedPanel.Width - sdRoundedPanel.BorderRadius;
                messagePanel.Height = sdRoundedPanel.Height - sdRoundedPanel.BorderRadius;

                // Children are matched by their runtime type name, so a subclass with another name
                // is not resized; TransparentRichTextBox is handled through its RichTextBox base.
                for (int n = 0; n < messagePanel.Controls.Count; n++)
                {
                    switch (messagePanel.Controls[n].GetType().Name)
                    {
                        case "TransparentRichTextBox":
                        case "RichTextBox":
                            ((RichTextBox)messagePanel.Controls[n]).Width = messagePanel.Width - SystemInformation.VerticalScrollBarWidth;
                            break;
                        case "Scintilla":
                            ((Scintilla)messagePanel.Controls[n]).Width = messagePanel.Width - SystemInformation.VerticalScrollBarWidth;
                            break;
                    }
                }

                if (messagePanel.Controls.Count > 0)
                {
                    // Heights depend on the new widths, so they are recomputed only after every
                    // width is set.
                    SetBestHeight();
                }
            }
            catch (Exception)
            {
            }
        }


        private void SetTextColor()
        {
            for (int n = 0; n < messagePanel.Controls.Count; n++)
            {
                switch (messagePanel.Controls[n].GetType().Name)
                {
                    case "TransparentRichTextBox":
                    case "RichTextBox":
                        ((RichTextBox)messagePanel.Controls[n]).ForeColor = _TextColor;
                        break;
                    case "Scintilla":
                        ((Scintilla)messagePanel.Controls[n]).Styles[Style.Default].ForeColor = _TextColor;
                        break;
                }
            }
        }


        /// <summary>
        /// Setup the control
        /// </summary>
        private void SetupControl()
        {
            // Stays hidden while the children are torn down and rebuilt.
            Visible = false;

            // Disposing an old child removes it from the panel and releases its handle.
            for (int n = messagePanel.Controls.Count - 1; n >= 0; n--)
            {
                messagePanel.Controls[n].Dispose();
            }


            // Fills _CodeBlocks, which both the branch below and SplitTextBlocks read.
            CheckCodeBlocks();

            if (_CodeBlocks.Count == 0)
            {
                // Without any fence, the whole message goes into a single rich text box.
                ZallaFen.Controls.IO.TransparentRichTextBox rtb = GetRichBoxTemplate(_MessageText);
                rtb.Name = "richTextBox1";      // richTextBox 0-n
                rtb.Dock = DockStyle.Fill; ;
                messagePanel.Controls.Add(rtb);
            }
            else
            {
                SplitTextBlocks();

                // Tracks the next free y position; each child sits 1 pixel below the previous one.
                int top = 0;
                for (int n = 0; n < _lstTextBlocks.Count; n++)
                {
                    // Each block is a ParamString with the keys TextType, Text and, for code,
                    // Language.
                    if (ZallaFen.DataHandler.CString(_lstTextBlocks[n].GetValue("TextType")) == "Text")
                    {
                        var rtb = GetRichBoxTemplate(ZallaFen.DataHandler.CString(_lstTextBlocks[n].GetValue("Text")));
                        rtb.Top = top + 1;
                        messagePanel.Controls.Add(rtb);
                        top += rtb.Height + 1;
                    }
                    else
                    {
                        Scintilla codeEditor = new Scintilla();
                        codeEditor.WrapMode = WrapMode.None;
                        codeEditor.IndentationGuides = IndentView.LookBoth;
                        codeEditor.Name = "codeControl" + messagePanel.Controls.Count;      // codeControl 0-n
                        codeEditor.Dock = DockStyle.None;
                        // The first line, which holds the opening fence and language tag, is
                        // dropped, any remaining ``` is removed and the rest trimmed; "```js\nx =
                        // 1\n```" becomes "x = 1".
                        codeEditor.Text = ZallaFen.StringUtilities.RemoveFirstLines(ZallaFen.DataHandler.CString(_lstTextBlocks[n].GetValue("Text")), 1).Replace(_CodeMarkup, "").Trim();
                        string sLang = ZallaFen.DataHandler.CString(_lstTextBlocks[n].GetValue("Language")).Trim();
                        if (string.IsNullOrEmpty(sLang))
                        {
                            // A fence with no language tag is highlighted as vba.
                            sLang = "vba";      // default
                        }
                        ScintillaHelpers.ScintillaHelper.Prepare(codeEditor, sLang, true);
                        // Colors are set after Prepare so the code block always shows black on
                        // white, whatever Prepare chose.
                        codeEditor.Styles[Style.Default].BackColor = Color.White;
                        codeEditor.Styles[Style.Default].ForeColor = Color.Black;
                        codeEditor.Width = messagePanel.Width;
                        codeEditor.ReadOnly = true;
                        // Measured only after Text and styles are set, because the height depends
                        // on the line count and font.
                        codeEditor.Height = CalcBestHeight(codeEditor);
                        codeEditor.BorderStyle = BorderStyle.None;
                        codeEditor.ContextMenuStrip = contextMenuStrip;
                        codeEditor.Top = top + 1;
                        codeEditor.MouseWheel += CustomPanel_MouseWheel;
                        messagePanel.Controls.Add(codeEditor);
                        top += codeEditor.Height + 1;
                    }
                }
            }

            // Re-lays out all children and sizes the bubble from their final heights.
            SetBestHeight();
        }


        private ZallaFen.Controls.IO.TransparentRichTextBox GetRichBoxTemplate(string sText)
        {
            ZallaFen.Controls.IO.TransparentRichTextBox rtb = new ZallaFen.Controls.IO.TransparentRichTextBox();
            // The name uses the current child count, so names follow insertion order.
            rtb.Name = "richTextBox" + messagePanel.Controls.Count;      // richTextBox 0-n
            rtb.Dock = DockStyle.None;
            rtb.BorderStyle = BorderStyle.None;
            rtb.ScrollBars = RichTextBoxScrollBars.None;
            rtb.ContextMenuStrip = contextMenuStrip;
            rtb.Font = ZallaFen.GlobalSettings.WinFormsDefaultFont;
            rtb.WordWrap = true;
            rtb.ReadOnly = true;
            rtb.ForeColor = _TextColor;

            // The text must be in place before the height is measured at the end of this method.
            SetFormattedTextToRichtextBox(rtb, sText);

            rtb.LinkClicked += pnBoxNew_LinkClicked;
            rtb.Width = messagePanel.Width;
            rtb.ScrollBars = RichTextBoxScrollBars.Vertical;

            rtb.Width = messagePanel.Width;
            rtb.ScrollBars = RichTextBoxScrollBars.Vertical;
            // The height is derived from the formatted content at the final width, so no inner
            // scroll bar is needed.
            rtb.Height = ZallaFen.Controls.IO.TransparentRichTextBox.CalcBestHeight(rtb);
            rtb.MouseWheel += CustomPanel_MouseWheel;

            return rtb;
        }

        /// <summary>
        /// Sets the formatted text to richtextbox
        /// </summary>
        public static string BoldTextPattern = @"\*\*(.*?)\*\*";
        /// <summary>
        /// BoldTextPattern lazily captures the text between each pair of **; HeaderTextPattern
        /// needs at least two # at line start and captures the rest of the line in group 2, e.g.
        /// "## Title" gives " Title" with its leading space.
        /// </summary>
        public static string HeaderTextPattern = "^(###*)(.*)";
        public static void SetFormattedTextToRichtextBox(RichTextBox trb, string sText)
        {
            // RTF input is assigned as is and skips the markup handling.
            if (ZallaFen.Routines.IsRTFMail(sText))
            {
                trb.Rtf = sText;
                return;
            }
            bool hasBoldText = Regex.IsMatch(sText, BoldTextPattern);
            bool hasHeaderText = Regex.IsMatch(sText, HeaderTextPattern, RegexOptions.Multiline);
            if (hasBoldText || hasHeaderText)
            {
                // Splits on all three line-break styles; every line is then re-emitted with
                // Environment.NewLine.
                string[] lines = sText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

                //Highlight the bold text
                foreach (var line in lines)
                {
                    // The bold check comes first, so a header line that also contains ** is
                    // rendered by the bold path with its # marks kept.
                    if (Regex.IsMatch(line, BoldTextPattern))
                    {
                        MatchCollection matches = Regex.Matches(line, BoldTextPattern);
                        // Text between matches is appended unchanged; "a **b** c" appends "a ",
                        // bold "b", sets lastIndex to 7, then appends " c".
                        int lastIndex = 0;
                        foreach (Match match in matches)
                        {
                            if (match.Index > lastIndex)
                            {
                                trb.AppendText(line.Substring(lastIndex, match.Index - lastIndex));
                            }

                            // After AppendText the caret sits at the end, so the selection font
                            // set here applies to the next appended text.
                            trb.SelectionFont = new Font(trb.Font, FontStyle.Bold);
                            trb.AppendText(match.Groups[1].Value); // Bold text, excluding the asterisks
                            trb.SelectionFont = new Font(trb.Font, FontStyle.Regular);
                            lastIndex = match.Index + match.Length;
                        }

                        if (lastIndex < line.Length)
                        {
                            trb.AppendText(line.Substring(lastIndex));
                        }
                    }
                    else if (Regex.IsMatch(line, HeaderTextPattern, RegexOptions.Multiline))
                    {
                        Match match = Regex.Match(line, HeaderTextPattern, RegexOptions.Multiline);
                        // Headers use the box font 2 points larger and bold.
                        trb.SelectionFont = new Font(trb.Font.FontFamily, trb.Font.Size + 2, FontStyle.Bold);
                        trb.AppendText(match.Groups[2].Value);
                        trb.SelectionFont = new Font(trb.Font.FontFamily, trb.Font.Size, FontStyle.Regular);
                        // Together with the newline appended after every line, this leaves a blank
                        // line below each header.
                        trb.AppendText(Environment.NewLine);
                    }
                    else
                    {
                        trb.AppendText(line);
                    }
                    trb.AppendText(Environment.NewLine); // Preserve line breaks
                }
                return;
            }

            // Without any markup the text replaces the box content in one assignment.
            trb.Text = sText;

        }






        public static MatchCollection CheckCodeBlocks(string sMessageText)
        {
            // A lazy match from one fence to the next, so "```a```b```c```" yields two blocks; a
            // final unpaired fence is left in the surrounding text.
            string tpText = _CodeMarkup + @"[\w\W]*?" + _CodeMarkup;
            return Regex.Matches(sMessageText, tpText);
        }
        /// <summary>
        /// Set by CheckCodeBlocks before SplitTextBlocks and the SetupControl branch read it.
        /// </summary>
        MatchCollection _CodeBlocks;
        private void CheckCodeBlocks()
        {
            _CodeBlocks = CheckCodeBlocks(_MessageText);
        }



        public static MatchCollection CheckBoldText(string sMessageText)
        {
            // Uses the same bold pattern as the formatter.
            return Regex.Matches(sMessageText, BoldTextPattern);
        }
        MatchCollection _BoldBlocks;
        private void CheckBoldText()
        {
            _BoldBlocks = CheckBoldText(_MessageText);
        }



        public static MatchCollection CheckHeaderText(string sMessageText)
        {
            // Without RegexOptions.Multiline, ^ only matches at the start of the whole text.
            return Regex.Matches(sMessageText, HeaderTextPattern);
        }
        MatchCollection _HeaderBlocks;
        private void CheckHeaderText()
        {
            _HeaderBlocks = CheckHeaderText(_MessageText);
        }




        /// <summary>
        /// Backticks have no regex meaning, so the marker can be concatenated into a pattern
        /// unescaped.
        /// </summary>
        static string _CodeMarkup = "```";
        /// <summary>
        /// Ordered text and code blocks that SetupControl turns into child controls.
        /// </summary>
        List<ZallaFen.ParamString> _lstTextBlocks;
        private void SplitTextBlocks()
        {
            // For "hi ```js\nx\n``` bye" this yields Text "hi ", then Code with Language "js",
            // then Text " bye". Leading text is added only when non-empty, but the text between
            // two code blocks is always added, even when it is empty.
            _lstTextBlocks = new List<ZallaFen.ParamString>();

            int startIndex = 0;
            int endIndex = 0;
            for (int n = 0; n < _CodeBlocks.Count; n++)
            {
                startIndex = _CodeBlocks[n].Index;

                if (n == 0)
                {
                    if (startIndex > 0)
                    {
                        _lstTextBlocks.Add(new ZallaFen.ParamString("TextType=Text|Text=" + _MessageText.Substring(0, startIndex)));
                    }
                }
                else
                {
                    endIndex = (_CodeBlocks[n - 1].Index + _CodeBlocks[n - 1].Length);
                    _lstTextBlocks.Add(new ZallaFen.ParamString("TextType=Text|Text=" + _MessageText.Substring(endIndex, startIndex - endIndex)));
                }

                // Language is the first line of the block with the fences removed, e.g. "js" from
                // "```js".
                _lstTextBlocks.Add(new ZallaFen.ParamString("TextType=Code|Text=" + _CodeBlocks[n].Value + "|Language=" + ZallaFen.StringUtilities.SplitInLines(_CodeBlocks[n].Value)[0].Replace(_CodeMarkup, "")));

                if (n == _CodeBlocks.Count - 1)
                {
                    startIndex = _CodeBlocks[n].Index + _CodeBlocks[n].Length;
                    if (startIndex < _MessageText.Length)
                    {
                        _lstTextBlocks.Add(new ZallaFen.ParamString("TextType=Text|Text=" + _MessageText.Substring(startIndex)));
                    }
                }
            }
        }




        /// <summary>
        /// Calculate the best height for the control and resize it
        /// </summary>
        public void SetBestHeight()
        {
            // Stacks the children 1 pixel apart; e.g. heights 40 and 60 give a panel height of 41
            // + 61 = 102, and with radius 30 the bubble height is 102 + 2 + 30 = 134.
            int top = 0;
            int newHeight = 0;

            for (int n = 0; n < messagePanel.Controls.Count; n++)
            {
                switch (messagePanel.Controls[n].GetType().Name)
                {
                    case "TransparentRichTextBox":
                    case "RichTextBox":
                        newHeight = ZallaFen.Controls.IO.TransparentRichTextBox.CalcBestHeight((RichTextBox)messagePanel.Controls[n]);
                        messagePanel.Controls[n].Height = newHeight;
                        messagePanel.Controls[n].Top = top + 1;
                        top += (newHeight + 1);
                        break;
                    case "Scintilla":
                        newHeight = CalcBestHeight((Scintilla)messagePanel.Controls[n]);
                        messagePanel.Controls[n].Height = newHeight;
                        messagePanel.Controls[n].Top = top + 1;
                        top += (newHeight + 1);
                        break;
                }
            }

            messagePanel.Height = top;

            // Adds the child count and the border radius so the rounded frame surrounds the
            // stacked content.
            Height = messagePanel.Height + messagePanel.Controls.Count + (sdRoundedPanel.BorderRadius);
        }

        /// <summary>
        /// Calculate the best height for the control
        /// </summary>
        /// <returns></returns>
        public int CalcBestHeight()
        {
            // The same sum as SetBestHeight without changing any control, so it returns the height
            // SetBestHeight would set; 134 in the same example.
            int targetHeight = 0;
            for (int n = 0; n < messagePanel.Controls.Count; n++)
            {
                switch (messagePanel.Controls[n].GetType().Name)
                {
                    case "TransparentRichTextBox":
                    case "RichTextBox":
                        targetHeight += ZallaFen.Controls.IO.TransparentRichTextBox.CalcBestHeight((RichTextBox)messagePanel.Controls[n]) + 1;
                        break;
                    case "Scintilla":
                        targetHeight += CalcBestHeight((Scintilla)messagePanel.Controls[n]) + 1;
                        break;
                }
            }
            return targetHeight + messagePanel.Controls.Count + (sdRoundedPanel.BorderRadius);
        }

        /// <summary>
        /// Calculcate the best height
        /// </summary>
        /// <param name="codeEditor">A Scintilla object</param>
        /// <returns>A value of int</returns>
        private int CalcBestHeight(Scintilla codeEditor)
        {
            int h1;
            // Per-line height is taken from the height of "Text" in the default style font plus 1,
            // times the line count, plus a fixed 30; e.g. 15 + 1 = 16 per line over 5 lines gives
            // 110.
            using (Font font = new Font(codeEditor.Styles[ScintillaNET.Style.Default].Font, codeEditor.Styles[ScintillaNET.Style.Default].Size))
            {
                h1 = TextRenderer.MeasureText("Text", font).Height + 1;
            }
            int h2 = h1 * codeEditor.Lines.Count;
            return h2 + 30;
        }




        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Copy code is offered only when at least one Scintilla child exists.
            MenuItemCopyCode.Visible = false;
            for (int n = 0; n < messagePanel.Controls.Count; n++)
            {
                switch (messagePanel.Controls[n].GetType().Name)
                {
                    case "Scintilla":
                        MenuItemCopyCode.Visible = true;
                        return;
                }
            }
        }

        private void MenuItemCopy_Click(object sender, EventArgs e)
        {
            // Joins the text of all children in order, separated by newlines.
            string sClipboardText = "";
            for (int n = 0; n < messagePanel.Controls.Count; n++)
            {
                switch (messagePanel.Controls[n].GetType().Name)
                {
                    case "TransparentRichTextBox":
                    case "RichTextBox":
                        if (!string.IsNullOrEmpty(sClipboardText))
                        {
                            sClipboardText += Environment.NewLine;
                        }
                        sClipboardText += ((RichTextBox)messagePanel.Controls[n]).Text;
                        break;

                    case "Scintilla":
                        if (!string.IsNullOrEmpty(sClipboardText))
                        {
                            sClipboardText += Environment.NewLine;
                        }
                        sClipboardText += ((Scintilla)messagePanel.Controls[n]).Text;
                        break;
                }
            }

            Clipboard.Clear();
            Clipboard.SetText(sClipboardText);
        }

        private void MenuItemCopyCode_Click(object sender, EventArgs e)
        {
            // Same join as MenuItemCopy_Click, but only Scintilla children are included.
            string sClipboardText = "";
            for (int n = 0; n < messagePanel.Controls.Count; n++)
            {
                switch (messagePanel.Controls[n].GetType().Name)
                {
                    case "Scintilla":
                        if (!string.IsNullOrEmpty(sClipboardText))
                        {
                            sClipboardText += Environment.NewLine;
                        }
                        sClipboardText += ((Scintilla)messagePanel.Controls[n]).Text;
                        break;
                }
            }

            Clipboard.Clear();
            Clipboard.SetText(sClipboardText);
        }


        private void pnBoxNew_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                Uri linkUri;
                // Only absolute http, https and mailto links are opened; other links are ignored
                // and failures to launch are swallowed.
                if (Uri.TryCreate(e.LinkText, UriKind.Absolute, out linkUri) &&
                    (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps || linkUri.Scheme == Uri.UriSchemeMailto))
                {
                    Process.Start(e.LinkText);
                }
            }
            catch (Exception)
            {
            }
        }

        private void CustomPanel_MouseWheel(object sender, MouseEventArgs e)
        {
            // The parent is focused before the message is sent, so the flow panel scrolls itself;
            // under any other parent the wheel event is dropped.
            if (Parent is FlowLayoutPanel)
            {
                FlowLayoutPanel flp = (FlowLayoutPanel)Parent;
                flp.Focus();
                SendMessage(flp.Handle, WM_MOUSEWHEEL, CreateWParam(e.Delta), CreateLParam(e.Location));
                return;
            }

            if (Parent is ZallaFen.Controls.IO.SDFlowLayoutPanel)
            {
                ZallaFen.Controls.IO.SDFlowLayoutPanel flp = (ZallaFen.Controls.IO.SDFlowLayoutPanel)Parent;
                flp.Focus();
                SendMessage(flp.Handle, WM_MOUSEWHEEL, CreateWParam(e.Delta), CreateLParam(e.Location));
                return;
            }
        }


        #region Designer

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The outer rounded gradient frame; its BorderRadius drives the inset and height
        /// calculations.
        /// </summary>
        private ZallaFen.Controls.IO.SDRoundedPanel sdRoundedPanel;
        /// <summary>
        /// The container for the generated children; it lives inside sdRoundedPanel.
        /// </summary>
        private Panel messagePanel;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem MenuItemCopy;
        private ToolStripMenuItem MenuItemCopyCode;

        /// <summary>
        /// Both menu items share one context menu, which is also given to every generated child;
        /// the rounded panel fills the control with a radius of 30.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            contextMenuStrip = new ContextMenuStrip(components);
            MenuItemCopy = new ToolStripMenuItem();
            sdRoundedPanel = new ZallaFen.Controls.IO.SDRoundedPanel();
            messagePanel = new Panel();
            MenuItemCopyCode = new ToolStripMenuItem();
            contextMenuStrip.SuspendLayout();
            sdRoundedPanel.SuspendLayout();
            SuspendLayout();
            //
            // contextMenuStrip
            //
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { MenuItemCopy, MenuItemCopyCode });
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.Size = new Size(182, 70);
            contextMenuStrip.Opening += contextMenuStrip_Opening;
            //
            // MenuItemCopy
            //
            MenuItemCopy.Name = "MenuItemCopy";
            MenuItemCopy.Size = new Size(181, 22);
            MenuItemCopy.Text = "Kopieren";
            MenuItemCopy.Click += MenuItemCopy_Click;
            //
            // sdRoundedPanel
            //
            sdRoundedPanel.BorderRadius = 30;
            sdRoundedPanel.ContextMenuStrip = contextMenuStrip;
            sdRoundedPanel.Controls.Add(messagePanel);
            sdRoundedPanel.Dock = DockStyle.Fill;
            sdRoundedPanel.GradientAngle = 90F;
            sdRoundedPanel.GradientBottomColor = Color.CadetBlue;
            sdRoundedPanel.GradientTopColor = Color.DodgerBlue;
            sdRoundedPanel.Location = new Point(0, 0);
            sdRoundedPanel.Name = "sdRoundedPanel";
            sdRoundedPanel.Size = new Size(264, 166);
            sdRoundedPanel.TabIndex = 0;
            //
            // messagePanel
            //
            messagePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            messagePanel.ContextMenuStrip = contextMenuStrip;
            messagePanel.Location = new Point(16, 17);
            messagePanel.Name = "messagePanel";
            messagePanel.Size = new Size(230, 131);
            messagePanel.TabIndex = 0;
            //
            // MenuItemCopyCode
            //
            MenuItemCopyCode.Name = "MenuItemCopyCode";
            MenuItemCopyCode.Size = new Size(181, 22);
            MenuItemCopyCode.Text = "Kopieren (nur Code)";
            MenuItemCopyCode.Click += MenuItemCopyCode_Click;
            //
            // BelmeToMessageBubble
            //
            Controls.Add(sdRoundedPanel);
            Name = "BelmeToMessageBubble";
            Size = new Size(264, 166);
            contextMenuStrip.ResumeLayout(false);
            sdRoundedPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion Designer
    }
}
