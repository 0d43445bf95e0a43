namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// Extra values sent with an analytics screen.
    /// </summary>
    public class AnalyticsDimensions
    {
        public string Error { get; set; }
    }
}
