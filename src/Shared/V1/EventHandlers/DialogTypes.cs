using System;

namespace Quaretix.Installer.Shared.V1.EventHandlers
{
    /// <summary>
    /// The values match UI.Components.DialogButton, which UI.Utils.Helpers casts to and from.
    /// </summary>
    [Flags]
    public enum DialogButton
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8
    }

    /// <summary>
    /// The values match UI.Components.DialogIcon.
    /// </summary>
    public enum DialogType
    {
        None = 0,
        Info = 1,
        Warning = 3,
        Error = 4
    }

    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }
}
