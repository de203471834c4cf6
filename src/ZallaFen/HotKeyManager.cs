using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>
    /// Owns the window that receives WM_HOTKEY for every registered HotKey and raises
    /// HotKeyPressed.
    /// </summary>
    public static class HotKeyManager
    {
        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_ALT = 0x0001;
        private const uint MOD_CONTROL = 0x0002;
        private const uint MOD_SHIFT = 0x0004;
        private const uint MOD_NOREPEAT = 0x4000;

        private static MessageWindow _window;
        private static int _lastId = 0;

        /// <summary>
        /// Occurs when a registered hotkey is pressed.
        /// </summary>
        public static event EventHandler<HotKeyEventArgs> HotKeyPressed;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Registers the key and gives the id of the registration.
        /// </summary>
        internal static int Register(Keys key, Keys modifiers)
        {
            // The window is made on first use, on the thread that registers (Word's UI thread),
            // which is where the WM_HOTKEY messages arrive.
            if (_window == null)
            {
                _window = new MessageWindow();
            }

            uint mods = MOD_NOREPEAT;
            if ((modifiers & Keys.Alt) == Keys.Alt) mods |= MOD_ALT;
            if ((modifiers & Keys.Control) == Keys.Control) mods |= MOD_CONTROL;
            if ((modifiers & Keys.Shift) == Keys.Shift) mods |= MOD_SHIFT;

            // Application ids must lie in 0x0001..0xBFFF.
            int id = (_lastId % 0xBFFF) + 1;
            if (!RegisterHotKey(_window.Handle, id, mods, (uint)key))
            {
                // E.g. another program holds the key.
                throw new Win32Exception(Marshal.GetLastWin32Error(), "RegisterHotKey failed: " + new HotKey(key, modifiers).ToString());
            }
            _lastId = id;
            return id;
        }

        internal static void Unregister(int id)
        {
            if (_window != null)
            {
                UnregisterHotKey(_window.Handle, id);
            }
        }

        private static void OnHotKeyPressed(HotKeyEventArgs e)
        {
            var eh = HotKeyPressed;
            if (eh != null)
            {
                eh(null, e);
            }
        }

        /// <summary>
        /// An invisible window that is never shown; it only receives WM_HOTKEY.
        /// </summary>
        private class MessageWindow : NativeWindow
        {
            public MessageWindow()
            {
                this.CreateHandle(new CreateParams { Caption = "HotKeyManager" });
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_HOTKEY)
                {
                    // lParam: low word the MOD_ flags, high word the virtual key.
                    long lParam = m.LParam.ToInt64();
                    uint mods = (uint)(lParam & 0xFFFF);
                    Keys modifiers = Keys.None;
                    if ((mods & MOD_ALT) != 0) modifiers |= Keys.Alt;
                    if ((mods & MOD_CONTROL) != 0) modifiers |= Keys.Control;
                    if ((mods & MOD_SHIFT) != 0) modifiers |= Keys.Shift;
                    OnHotKeyPressed(new HotKeyEventArgs((Keys)((lParam >> 16) & 0xFFFF), modifiers));
                    return;
                }
                base.WndProc(ref m);
            }
        }
    }
}
