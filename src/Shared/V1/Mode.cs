namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// How the core is driven; the front end creates it with Interactive.
    /// </summary>
    public enum Mode
    {
        Interactive
    }
}
