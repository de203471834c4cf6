using System;

namespace VBEditor.Events
{
    /// <summary>
    /// The code module whose text was changed in the active code pane.
    /// </summary>
    public class VBEModuleStatusEventArgs : EventArgs
    {
        public VBEModuleStatusEventArgs(string moduleName)
        {
            this.ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }
}
