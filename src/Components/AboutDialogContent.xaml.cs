/*
 * Fills in the installer's about dialog and opens the bundled license texts. The constructor shows
 * the assembly version and, when the core library is loaded and reports a non-empty display name,
 * replaces the title with that name plus " Installer". Each button handler passes a resource
 * suffix to OpenLicenseText, which copies the embedded text to a temporary file, opens it in
 * Notepad and deletes the file when Notepad exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Components
{
    public partial class AboutDialogContent
    {
        public AboutDialogContent()
        {
            InitializeComponent();

            Version.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            // Set title (in case the core DLL is loaded)
            if (Globals.CoreLoaded)
            {
                var title = Core.Instance?.GetDisplayName();
                if (!string.IsNullOrEmpty(title))
                {
                    Title.Text = title + " Installer";
                }
            }
        }

        private void OpenLicenseText(string licenseResource) {
            var licenseStream = Application.GetResourceStream(new Uri("pack://application:,,,/License_" + licenseResource + ".txt"));
            using (var stream = licenseStream?.Stream)
            {
                if (stream == null)
                    return;

                using (var reader = new StreamReader(stream))
                {
                    try
                    {
                        // GetTempFileName creates an empty, uniquely named file, which
                        // WriteAllText then overwrites with the whole license text before Notepad
                        // is started on it.
                        var tempFile = Path.GetTempFileName();
                        File.WriteAllText(tempFile, reader.ReadToEnd());
                        var process = Process.Start("notepad.exe", tempFile);
                        if (process != null)
                        {
                            // Exited is only raised when EnableRaisingEvents is set, so without
                            // this line the temporary file would never be removed.
                            process.EnableRaisingEvents = true;
                            process.Exited += (sender, e) =>
                            {
                                try
                                {
                                    File.Delete(tempFile);
                                }
                                catch (Exception e1)
                                {
                                    e1.Log();
                                }
                            };
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures while writing the file or starting Notepad are logged, and the
                        // click then has no visible effect.
                        e.Log();
                    }
                }
            }
        }

        private void MarkdownXAMLButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("MarkdownXAML");
        }

        private void SevenZipSharpButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("SevenZipSharp");
        }

        private void SevenZipExtractorButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("SevenZipExtractor");
        }

        private void SevenZipButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("SevenZip");
        }

        private void NewtonsoftJSONButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("NewtonsoftJSON");
        }

        private void TinyJsonButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("TinyJson");
        }

        private void SchedulerButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("Scheduler");
        }

        private void QueryStringButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLicenseText("QueryString");
        }
    }
}
