/*
 * Starts the WPF installer. It disables stylus and touch support through the AppContext switch,
 * called by reflection, and ignores any failure, for example when the runtime lacks AppContext. It
 * then hooks assembly resolution, sets the working directory to the temp folder, and runs the App,
 * returning its exit code.
 */
using System;
using System.IO;
using System.Reflection;
using Quaretix.Installer.Utils;

namespace Quaretix
{
    public static class EntryPoint
    {

        [STAThread]
        private static int Main()
        {
            try
            {
                Assembly.GetAssembly(typeof(object))?.GetType("System.AppContext", false)?.InvokeMember("SetSwitch", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, new object[] { "Switch.System.Windows.Input.Stylus.DisableStylusAndTouchSupport", true });
            } catch { }
            
            // Registered before App is created, so that assemblies App depends on can be resolved
            // when they first load.
            AppDomain.CurrentDomain.AssemblyResolve += AppDomainCallbacks.CurrentDomainOnAssemblyResolve;
            Environment.CurrentDirectory = Path.GetTempPath();
            var application = new Installer.App();
            application.InitializeComponent();
            return application.Run();
        }
    }
}
