using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>
    /// A key with its modifiers. Its text ("Ctrl + Shift + F5") is what the settings store;
    /// Parse(string) reads it back.
    /// </summary>
    public class HotKey
    {
        private const string Separator = " + ";

        private readonly Keys _key;
        private readonly Keys _modifiers;
        private int _hotKeyId = 0;

        public HotKey(Keys key, Keys modifiers)
        {
            this._key = key & Keys.KeyCode;
            this._modifiers = modifiers & Keys.Modifiers;
        }

        /// <summary>
        /// Tag of the command bar button whose job the hotkey starts (shows the shortcut text).
        /// </summary>
        public string ButtonTag { get; set; }

        /// <summary>
        /// Id of the registration with Windows; 0 while the hotkey is not registered.
        /// </summary>
        public int HotKeyId
        {
            get { return this._hotKeyId; }
        }

        /// <summary>
        /// Reads the text that ToString writes, e.g. "Ctrl + Shift + F5" or "Alt + A".
        /// </summary>
        public static HotKey Parse(string text)
        {
            Keys key = Keys.None;
            Keys modifiers = Keys.None;
            foreach (string part in (text ?? "").Split('+'))
            {
                string name = part.Trim();
                if (name.Length == 0)
                {
                    continue;
                }
                switch (name.ToLowerInvariant())
                {
                    case "ctrl":
                        modifiers |= Keys.Control;
                        break;
                    case "shift":
                        modifiers |= Keys.Shift;
                        break;
                    case "alt":
                        modifiers |= Keys.Alt;
                        break;
                    default:
                        // An unknown key name throws; the callers log it.
                        key = (Keys)Enum.Parse(typeof(Keys), name, true);
                        break;
                }
            }
            return new HotKey(key, modifiers);
        }

        /// <summary>
        /// The key pressed in the settings form's shortcut box. A modifier key pressed alone gives
        /// only the modifiers, so the box shows e.g. "Ctrl" until the key follows.
        /// </summary>
        public static HotKey Parse(KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            if (key == Keys.ControlKey || key == Keys.ShiftKey || key == Keys.Menu)
            {
                key = Keys.None;
            }
            return new HotKey(key, e.Modifiers);
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            if ((this._modifiers & Keys.Control) == Keys.Control)
            {
                parts.Add("Ctrl");
            }
            if ((this._modifiers & Keys.Shift) == Keys.Shift)
            {
                parts.Add("Shift");
            }
            if ((this._modifiers & Keys.Alt) == Keys.Alt)
            {
                parts.Add("Alt");
            }
            if (this._key != Keys.None)
            {
                parts.Add(this._key.ToString());
            }
            return string.Join(Separator, parts);
        }

        /// <summary>
        /// Registers the hotkey with Windows for HotKeyManager's window; a press raises
        /// HotKeyManager.HotKeyPressed.
        /// </summary>
        public void Register()
        {
            if (this._hotKeyId == 0)
            {
                this._hotKeyId = HotKeyManager.Register(this._key, this._modifiers);
            }
        }

        /// <summary>
        /// Releases the registration; HotKeyId is 0 afterwards.
        /// </summary>
        public void Unregister()
        {
            if (this._hotKeyId != 0)
            {
                HotKeyManager.Unregister(this._hotKeyId);
                this._hotKeyId = 0;
            }
        }

    }
}
