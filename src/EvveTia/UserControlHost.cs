using System;
using System.Windows.Forms;

namespace EvveTia
{
    /// <summary>
    /// Holde Instance of an UserControl as child
    /// </summary>
    public class UserControlHost
    {
        #region private fields
        /// <summary>
        /// Attached to an existing window so that its WM_SIZE messages can be received.
        /// </summary>
        SubClassingWindow _subClassingWindow; // receive callback events of the current hwnd

        IntPtr _parentHandle = IntPtr.Zero;
        #endregion private fields

        /// <summary>
        /// constructor
        /// </summary>
        public UserControlHost()
        {
        }

        #region SubClassingWindow
        /// <summary>
        /// helper class with focus on the SubClassingWindow
        /// </summary>
        class SubClassingWindow : NativeWindow
        {
            /// <summary>
            /// framework for all callback messages
            /// </summary>
            public delegate void CallBackProcEventHandler(ref Message m);
            /// <summary>
            /// all events of the window messages
            /// </summary>
            public event CallBackProcEventHandler CallBackProc;

            /// <summary>
            /// construtor
            /// </summary>
            public SubClassingWindow(IntPtr handle)
            {
                // Attaches to a window that already exists, so its messages pass through WndProc
                // below; no window is created here.
                AssignHandle(handle);
            }

            /// <summary>
            /// this is my focus point. Catch all messages and fire an event for the registered listener
            /// </summary>
            /// <param name="m">current msg</param>
            protected override void WndProc(ref Message m)
            {
                //-- 0x005 WM_SIZE message --
                if (m.Msg == 0x005)
                    CallBackProc(ref m);

                // default
                DefWndProc(ref m);
            }

            /// <summary>
            /// release collected rescourses
            /// </summary>
            ~SubClassingWindow()
            {
                // ReleaseHandle detaches from the assigned window first, so the window it was
                // attached to is left in place.
                ReleaseHandle();
                DestroyHandle();
            }
        }
        #endregion SubClassingWindow
    }
}
