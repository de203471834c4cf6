using System;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>
    /// The key combination of a pressed global hotkey.
    /// </summary>
    public class HotKeyEventArgs : EventArgs
    {
        public HotKeyEventArgs(Keys key, Keys modifiers)
        {
            this.Key = key;
            this.Modifiers = modifiers;
        }

        /// <summary>
        /// The key without modifiers.
        /// </summary>
        public Keys Key { get; private set; }

        /// <summary>
        /// Keys.Control, Keys.Shift and Keys.Alt combined.
        /// </summary>
        public Keys Modifiers { get; private set; }
    }
}
