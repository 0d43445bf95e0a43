using System.Windows.Media.Animation;

namespace Quaretix.Installer.UI.Utils.DotNet35
{
    /// <summary>
    ///     Interface for backcard compatibility with <see cref="EasingFunctionBase"/> for .NET Framework v3.5.
    /// </summary>
    internal interface IEaseFunction
    {
        /// <summary>
        ///     When implemented in a derived class, represents the easing function.
        /// </summary>
        double Function(double progress);
    }
}
