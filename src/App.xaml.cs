/*
 * Starts the installer or uninstaller. It parses the command line first. When run as the
 * uninstaller, or as a patch executable inside an Autoupdate folder, it copies itself into a new
 * GUID-named folder under the temp path, launches that copy and shuts down. Otherwise it shows the
 * main window on the initialization page and loads the core on a background worker, and
 * InitCompleted uses the result to shut down, show an error page or go to the start page. It also
 * wires the core's notification events to popups and dialogs. On exit it unloads the core and,
 * when running from such a temp folder, schedules that folder's deletion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Localization;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.UI.Components;
using static Quaretix.Installer.UI.Components.Dialog;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.UI.Utils;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer
{
  [Serializable]
  public partial class App : Application
  {
    /// <summary>
    /// Drives the countdown on the terminate popup; _terminateButtonRemains holds the seconds left
    /// before its Yes button is enabled again.
    /// </summary>
    private Timer _terminateButtonTimer;
    private int _terminateButtonRemains;

    private bool RunningFromSubTempDir
    {
      get
      {
        string execPath = CommandLineArgsBase.ExecutablePath;
        if (CommandLineArgs.RunningFromTemp)
        {
          return true;
        }
        if (execPath?.StartsWith(Path.GetTempPath(), StringComparison.InvariantCultureIgnoreCase) != true)
        {
          return false;
        }
        return GuidEx.TryParse(Path.GetFileName(Path.GetDirectoryName(execPath)), out Guid _);
      }
    }

    private void Application_Startup(object sender,
                                   System.Windows.StartupEventArgs e)
    {
      // Subscribed first, so exceptions raised on the UI thread during the rest of startup end on
      // the error page.
      DispatcherUnhandledException += App_DispatcherUnhandledException;
      Logger.Log("------------- Start -------------");
      Exit += App_Exit;
      try
      {
        // A failed parse is only logged; startup goes on with whatever CommandLineArgs holds.
        CommandLineArgs.Init();
      }
      catch (Exception ex)
      {
        Logger.Log(ex);
      }

      if (CommandLineArgsBase.Uninstaller)
      {
        Logger.Log("---------- Uninstaller ----------");
      }

      // this has to happen before core is loaded (and msi patch dll file locked)
      if (RestartUninstaller())
      {
        Shutdown();
        return;
      }

      // this has to happen before core is loaded (and msi patch dll file locked)
      if (RestartZpsPatch())
      {
        Shutdown();
        return;
      }

      // Core.Init runs off the UI thread. Its Error result reaches InitCompleted through
      // RunWorkerCompleted, which is raised on the UI thread because the worker is started from
      // it.
      BackgroundWorker bw = new BackgroundWorker();
      bw.DoWork += (bwSender, bwArgs) =>
                   {
                     bwArgs.Result = Core.Init(null, null);
                   };
      bw.RunWorkerCompleted += InitCompleted;

      // The language is read from Globals.InstallerSettings on every lookup, so a later change to
      // the setting takes effect.
      UI.Utils.Localization.SetLanguageResolver(() =>
                                                          {
                                                            return Globals.InstallerSettings.Language;
                                                          });

      UiLogger.LogEvent += (logSender, args) =>
                           {
                             if (args.Exception != null)
                             {
                               args.Exception.Log();
                             }
                             else
                             {
                               Logger.Log(args.Log);
                             }
                           };
      Security.EnableSecurityProtocols();

      // Every navigation is logged. Breadcrumb and analytics calls happen only once the core is
      // loaded, and the error dimension is the current error page's error name, or Errors.OK's
      // name on any other page.
      BasePage.PageChanged += (pageSender, args) =>
                              {
                                BasePage page = pageSender as BasePage;
                                Logger.Log($"Page change: {page?.NavigationPage}");
                                if (Globals.CoreLoaded && page != null)
                                {
                                  Core.Instance?.SetBreadcrumb("[S] " + page.GaScreen);
                                  CoreHelpers.Analytics(page.GaScreen, page.LastPage, new AnalyticsDimensions()
                                                                                        {
                                                                                          Error = (BasePage.CurrentPage as ErrorPageBase)?.Error?.Name ?? Errors.OK.Name
                                                                                        });
                                }
                              };

      try
      {
        // The window and initialization page are shown before the worker starts, so the core load
        // runs behind them; any failure here is logged and ends the application.
        MainWindow = new MainWindow();
        MainWindow.Show();
        BasePage.Navigate(PageNavigationPage.Initialization);

        bw.RunWorkerAsync();
      }
      catch (Exception exception)
      {
        exception.Log();
        Shutdown();
      }
    }

    /// <summary>
    /// Moves executable file to TEMP directory and starts it
    /// </summary>
    /// <param name="copyDependecies">
    /// If true ZP5 core assemblies will be copied to TEMP directory
    /// </param>
    /// <param name="executableName">
    /// Name of the executable file (e.g. uninstaller or zps19_21306_patch_22793)
    /// </param>
    private bool RestartFromTemp(bool copyDependecies, string executableName, bool AddAppLocationParam)
    {
      // Each call creates a new GUID-named folder under the temp path, the shape
      // RunningFromSubTempDir recognises, and copies the executable into it as executableName,
      // overwriting any existing file.
      String execFileFullPath = CommandLineArgsBase.ExecutablePath;

      DirectoryInfo directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

      Logger.Log("Temporary directory: " + directory.FullName);
      string newExecFileFullPath = Path.Combine(directory.FullName, executableName + ".exe");
      Logger.Log("Copying to temporary directory");
      File.Copy(execFileFullPath, newExecFileFullPath, true);

      if (copyDependecies)
      {
        // Only top-level files of the core assembly's directory are copied, placed next to the new
        // executable; a missing directory is logged and skipped.
        String coreDirectory = Path.GetDirectoryName(CoreHelpers.GetCoreAssemblyPath());
        bool coreDirectoryExists = Directory.Exists(coreDirectory);
        Logger.Log("Current core dir " + coreDirectory + " " + (coreDirectoryExists ? "exists" : "not exists"));
        if (coreDirectoryExists)
        {
          foreach (String file in Directory.GetFiles(coreDirectory))
          {
            string filename = Path.GetFileName(file);
            Logger.Log("Copying " + filename + " to temporary directory");
            File.Copy(file, Path.Combine(directory.FullName, filename), true);
          }
        }
      }

      string arguments = "";
      try
      {
        // Arguments after the executable path are rejoined with spaces, quoting any that contain a
        // space: /x and C:\My Dir become /x "C:\My Dir". A failure leaves the argument string
        // empty.
        List<string> list = Environment.GetCommandLineArgs()?.Skip(1)
                                      .Select(a => a?.Contains(" ") == true ? $"\"{a}\"" : a).ToList();
        if (list != null && list.Any())
        {
          arguments = list.Aggregate((f, s) => f + " " + s) ?? "";
        }
      }
      catch (Exception exception)
      {
        exception.Log();
      }

      string args = AddAppLocationParam ? $"--app \"{Path.GetDirectoryName(execFileFullPath)}\" {arguments}" : arguments;
      Logger.Log("Starting up: " + newExecFileFullPath + " " + args);
      try
      {
        // Returns true once the copy is started, and the caller then shuts this instance down. If
        // starting fails, the error is logged with doNotReportError set and false lets this
        // instance carry on.
        Process.Start(new ProcessStartInfo
                      {
                        FileName = newExecFileFullPath,
                        WorkingDirectory = Path.GetTempPath(),
                        Arguments = args
                      });
        return true;
      }
      catch (Exception exception)
      {
        exception.Log(true);
      }
      return false;
    }

    /// <summary>
    /// Restarts current instance from temporary folder when started as uninstaller
    /// </summary>
    /// <returns>True if instance is uninstaller and restarted from temporary folder</returns>
    public bool RestartUninstaller(bool forceRestart = false)
    {
      if (CommandLineArgsBase.Uninstaller)
      {
        // A copy already running from a GUID temp folder continues as the uninstaller unless
        // forceRestart is set. --app is added only when this instance is not yet in such a folder;
        // a forced restart passes on its own arguments as they are.
        if (RunningFromSubTempDir && !forceRestart)
        {
          return false;
        }

        return RestartFromTemp(true, "uninstaller", !RunningFromSubTempDir);
      }

      return false;
    }


    /// <summary>
    /// Restarts executable from temp directory when run as zps patch (zps19_1_patch_**)
    /// </summary>
    /// <returns>True if restarted</returns>
    public bool RestartZpsPatch()
    {
      try
      {
        string execPath = CommandLineArgsBase.ExecutablePath;

        String name = Path.GetFileNameWithoutExtension(execPath);
        String directory = Path.GetFileName(Path.GetDirectoryName(execPath));

        // Matches names such as zps19_21306_patch_22793 whose parent folder is Autoupdate. The
        // copy in the temp folder no longer has that parent, so it does not restart again. No core
        // files or --app argument are passed.
        Regex patchFileRegex = new Regex(@"zps19_(.+)_patch_(\d+)", RegexOptions.IgnoreCase);

        if (name != null && patchFileRegex.IsMatch(name) && directory?.Equals("Autoupdate", StringComparison.InvariantCultureIgnoreCase) == true)
        {
          return RestartFromTemp(false, name, false);
        }
      }
      catch (Exception exception)
      {
        exception.Log();
      }

      return false;
    }

    private void InitCompleted(object sender,
                               RunWorkerCompletedEventArgs
                                  e)
    {
      // The worker's result is the Error returned by Core.Init; AnotherInstallerRunning and
      // NewCoreAvailable end the application without showing a page.
      Error error = (Error)e.Result;
      Logger.Log($"Core assembly load: {error}");

      if (error == Errors.AnotherInstallerRunning || 
          error == Errors.NewCoreAvailable)
      {
        Shutdown();
        return;
      }

      if (Core.Instance != null)
      {
        // Each popup's Yes action calls the core and sets DoNotCloseDialog, so the popup stays
        // open. These handlers return a new Guid, while the hide handler returns the Guid it was
        // given.
        Core.Instance.NotificationCloseProductEvent += (o, args) =>
          {
            Action<DialogHaveResultEventArgs> dialogAction = dialogArgs =>
            {
              Core.Instance.Stop();
              dialogArgs.DoNotCloseDialog = true;
            };

            BasePage.ShowPopup(dialogAction, Localization.Resources.InfoString, Localization.Resources.CloseProductString, DialogIcon.Information,
              DialogButton.Yes, new Captions
              {
                Yes = Localization.Resources.Btn_CloseProgramString
              });

            return Guid.NewGuid();
          };
        Core.Instance.NotificationTerminateProductEvent += (o, args) =>
          {
            string ButtonContent = Localization.Resources.Btn_TerminateProgramString;

            Action<DialogHaveResultEventArgs> dialogAction = dialogArgs =>
                                                               {
                                                                 Core.Instance.Terminate();
                                                                 dialogArgs.DoNotCloseDialog = true;
                                                               };

            BasePage.ShowPopup(dialogAction, Localization.Resources.InfoString, Localization.Resources.CloseProductString, DialogIcon.Information, DialogButton.Yes, new Captions
            {
              Yes = ButtonContent
            });

            // Any earlier countdown is disposed before a new one starts. The timer fires at once
            // and then every 1000 ms: the first tick takes 30 to 29 and shows the disabled button
            // as "... (29)". The thirtieth tick reaches 0, disposes the timer and re-enables the
            // button with its plain caption.
            _terminateButtonTimer?.Dispose();
            _terminateButtonRemains = 30;
            _terminateButtonTimer = new Timer((state) =>
            {
              if (--_terminateButtonRemains == 0)
              {
                _terminateButtonTimer?.Dispose();
                BasePage.PopupSetButtonEnabled(DialogButton.Yes, true);
                BasePage.PopupSetButtonText(DialogButton.Yes, ButtonContent);
              }
              else
              {
                BasePage.PopupSetButtonEnabled(DialogButton.Yes, false);
                BasePage.PopupSetButtonText(DialogButton.Yes, $"{ButtonContent} ({_terminateButtonRemains})");
              }
            }, null, 0, 1000);

            return Guid.NewGuid();
          };
        Core.Instance.NotificationHideEvent += (o, args) =>
        {
          Dialog.Hide();
          BasePage.HidePopup();
          return args.Guid;
        };
        Core.Instance.ShowWindowEvent += (o, args) => System.Windows.Application.Current?.MainWindow?.Activate();
        Core.Instance.ShutdownEvent += (o, args) => Shutdown();
        // The core goes ahead over a metered connection only when the user picks Yes, captioned as
        // Continue.
        Core.Instance.ConfirmMeteredConnectionEvent += (o, args) =>
        {
          return Dialog.ShowModal(Localization.Resources.ConfirmString, Localization.Resources.ConnectionCostMeteredString, DialogIcon.Question,
                                  DialogButton.YesNo, new Captions
                                                      {
                                                        Yes = Localization.Resources.ContinueString,
                                                        No = Localization.Resources.BackString
                                                      }) == DialogButton.Yes;
        };
      }
      // A requirements failure shows its error page directly. Any other non-OK error is first
      // logged as an exception and then shown with the extra flag set, and OK moves on to the
      // start page.
      if (error == Errors.SystemRequirementsNotMet)
      {
        BasePage.ShowErrorPage(Errors.SystemRequirementsNotMet);
      }
      else if (error != Errors.OK)
      {
        Logger.Log(new Exception($"Core load error: {error.Id} {error.Name}"));
        BasePage.ShowErrorPage(error, true);
      }
      else
      {
        BasePage.NavigateToStart();
      }
    }

    private void App_Exit(object sender,
                                ExitEventArgs
                                  e)
    {
      try
      {
        // The running executable keeps its folder in use, so Cleanup.Clean starts a script that
        // waits for this process to end. All exceptions are swallowed so exit always completes.
        Core.Unload();
        if (RunningFromSubTempDir)
        {
          Cleanup.Clean(Path.GetDirectoryName(CommandLineArgsBase.ExecutablePath));
        }
      }
      catch
      {
      }
    }

    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      e.Exception.Log();
      // Setting Handled keeps the application running on the error page, with the full exception
      // text as its description.
      BasePage.ShowErrorPage(Errors.UnhandledException, description: e.Exception.ToString());

      e.Handled = true;
    }
  }
}
