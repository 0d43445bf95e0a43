/*
 * Contract for progress animations: set a percentage or clear it.
 */
namespace Quaretix.Installer.Components
{
    internal interface IInstallAnimation
    {
        void SetProgress(int percent);

        void ResetProgress();
    }
}
