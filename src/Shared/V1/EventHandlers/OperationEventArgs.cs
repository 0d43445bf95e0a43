using System;

namespace Quaretix.Installer.Shared.V1.EventHandlers
{
    /// <summary>
    /// The end of an install or uninstall, with its result.
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(Error result)
        {
            Result = result;
        }

        public Error Result { get; }
    }
}
