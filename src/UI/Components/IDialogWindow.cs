namespace Quaretix.Installer.UI.Components
{
    /// <summary>
    ///     Interface for setting <see cref="Dialog"/> to windows.
    /// </summary>
    internal interface IDialogWindow
    {
        /// <summary>
        /// Places the given dialog content into the implementing window.
        /// </summary>
        void SetDialog(Dialog control);
    }

    /// <summary>
    ///     Interface for closing windows.
    /// </summary>
    internal interface IForceCloseWindow
    {
        /// <summary>
        /// When force is true the window closes even where a normal close would be refused.
        /// </summary>
        void Close(bool force);
    }
}
