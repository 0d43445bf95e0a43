/*
 * Deletes a directory after the current process has exited, through a hidden batch script that
 * waits for the process ID to disappear.
 */
using System;
using System.Diagnostics;
using System.IO;
using Quaretix.Installer.Extensions;

namespace Quaretix.Installer.Utils
{
  static class Cleanup
  {
    public static void Clean(string directory)
    {
      try
      {
        Logger.Log("Cleaning " + directory);

        int pid = Process.GetCurrentProcess().Id;

        // GetTempFileName creates an empty file, which is renamed to the same name plus .bat after
        // removing any file already there.
        string batFileTemp = Path.GetTempFileName();
        string batFile = batFileTemp + ".bat";
        if (File.Exists(batFile))
        {
          File.Delete(batFile);
        }
        File.Move(batFileTemp, batFile);

        // The script checks tasklist every five seconds until no process has this PID, then
        // removes the directory tree and deletes itself.
        String scriptData = $@"@ECHO OFF

:LOOP
tasklist /FI ""PID eq {pid}"" | find /i ""{pid}"" >nul 2>&1
IF ERRORLEVEL 1 (
  GOTO CONTINUE
) ELSE (
  Timeout /T 5 /Nobreak
  GOTO LOOP
)

:CONTINUE

";
        scriptData += $"RMDIR /S /Q \"{directory}\"\n";
        scriptData += $"DEL /F \"{batFile}\"\n";

        File.WriteAllText(batFile, scriptData);

        Process.Start(new ProcessStartInfo()
        {
          FileName = batFile,
          CreateNoWindow = false,
          WindowStyle = ProcessWindowStyle.Hidden
        });
      }
      catch (Exception exception)
      {
        exception.Log();
      }
    }
  }
}
