using System;

namespace VBEditor.Events
{
    /// <summary>
    /// Whether the VBA editor's main window has become (true) or stopped being (false) the
    /// foreground window.
    /// </summary>
    public class VBEWindowStatusEventArgs : EventArgs
    {
        public VBEWindowStatusEventArgs(bool isActive)
        {
            this.IsActive = isActive;
        }

        public bool IsActive { get; private set; }
    }
}
