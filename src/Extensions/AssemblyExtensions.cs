using System.Diagnostics;
using System.Reflection;
using JetBrains.Annotations;

namespace Quaretix.Installer.Extensions
{
  static class AssemblyExtensions
  {
    /// <summary>
    /// Returns part of User-Agent HTTP header containing information about application and its version.
    /// </summary>
    [NotNull]
    public static string GetUserAgent([NotNull] this Assembly assembly)
    {
      return $"{assembly.GetName().Name}{(Debugger.IsAttached ? ".Debugging" : "")}/{assembly.GetName().Version.ToString(4)}";
    }
  }
}
