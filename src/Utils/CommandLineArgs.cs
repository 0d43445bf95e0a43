namespace Quaretix.Installer.Utils
{
  /// <summary>
  /// This class retrieves argument values from Environment.GetCommandLineArgs()
  /// Else if it will find argument name and it has no value behind it then 
  /// it tries to retrieve value from environment variable
  /// </summary>
  class CommandLineArgs : CommandLineArgsBase
  {
    /// <summary>
    /// When an argument is present without a value, its value is read from this environment
    /// variable.
    /// </summary>
    private const string ENVIRONMENT_VARIABLE = "CLRHostConfig";

    public static bool RunningFromTemp => GetBool("runningfromtemp") == true;

    public static void Init()
    {
      Init(ENVIRONMENT_VARIABLE);
    }
  }
}
