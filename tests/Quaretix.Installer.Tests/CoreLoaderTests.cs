using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Tests
{
    /// <summary>
    /// Under the test host Globals.AssemblyFolder is the host's folder, so each test points it at
    /// the tests' output folder, where the exe and the core sit as they do in the core's output.
    /// </summary>
    public class CoreLoaderTests : IDisposable
    {
        private const string CoreFile = "Quaretix.Installer.Core.dll";

        private readonly string _assemblyFolder = Globals.AssemblyFolder;
        private readonly string _outputFolder = Path.GetDirectoryName(new Uri(typeof(CoreLoaderTests).Assembly.CodeBase).LocalPath);

        public CoreLoaderTests()
        {
            Globals.AssemblyFolder = _outputFolder;
            CoreHelpers.UpdateCoreAssemblyPath(null);
        }

        public void Dispose()
        {
            Globals.AssemblyFolder = _assemblyFolder;
            CoreHelpers.UpdateCoreAssemblyPath(null);
        }

        /// <summary>
        /// Job 1. Core.InitInternal can't run under Mono: its body names WPF's Application
        /// (Utils.cs:122), and Core.Init raises Core.Loaded, whose handler in Models/Settings.cs
        /// calls WPF code. So this takes InitInternal's steps after the program's path lookup.
        /// </summary>
        [Fact]
        public void TheCoreBesideTheExe_LoadsAndInitializes()
        {
            string path = CoreHelpers.GetCoreAssemblyPath();
            Assert.Equal(Path.Combine(_outputFolder, CoreFile), path);

            Type type = Assembly.LoadFile(path).GetType("Quaretix.Installer.Core.Core");
            var core = (ICore)Activator.CreateInstance(type, Mode.Interactive);
            try
            {
                Assert.Equal(Errors.OK, core.InitResult);
            }
            finally
            {
                core.Unload();
            }
        }

        [Fact]
        public void WithNoCoreBesideTheExe_TheCorePathOfVerJson_ElseNone()
        {
            string verFile = Path.Combine(Globals.CommonQuaretixAppDataPath, "Quaretix.Installer.Ver.json");
            string oldVer = File.Exists(verFile) ? File.ReadAllText(verFile) : null;
            string emptyFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string commonCore = Path.Combine(emptyFolder, "common", CoreFile);
            Directory.CreateDirectory(Path.GetDirectoryName(commonCore));
            File.Copy(Path.Combine(_outputFolder, CoreFile), commonCore);
            Directory.CreateDirectory(Globals.CommonQuaretixAppDataPath);
            File.WriteAllText(verFile, JsonConvert.SerializeObject(new { CorePath = commonCore }));
            Globals.AssemblyFolder = emptyFolder;
            try
            {
                Assert.Equal(commonCore, CoreHelpers.GetCoreAssemblyPath());

                File.Delete(verFile);
                CoreHelpers.UpdateCoreAssemblyPath(null);
                Assert.Null(CoreHelpers.GetCoreAssemblyPath());
            }
            finally
            {
                Directory.Delete(emptyFolder, true);
                if (oldVer != null)
                {
                    File.WriteAllText(verFile, oldVer);
                }
                else
                {
                    File.Delete(verFile);
                }
            }
        }
    }
}
