using System;

namespace Quaretix.Installer.Shared.V1.EventHandlers
{
    /// <summary>
    /// A notification the core asks the front end to show or hide; the answer names the shown
    /// notification.
    /// </summary>
    public delegate Guid NotificationEventHandler(object sender, NotificationEventArgs e);

    /// <summary>
    /// A question the core asks the user; true lets it go on.
    /// </summary>
    public delegate bool ConfirmEventHandler(object sender, EventArgs e);

    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(Guid guid)
        {
            Guid = guid;
        }

        /// <summary>
        /// The notification that is meant, as the show handler answered it.
        /// </summary>
        public Guid Guid { get; }
    }
}
