using System;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using Welririx.UI.Web;
using Xunit;

// The hosted sites share ASP.NET's compilation of the views, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Reports.Tests
{
    /// <summary>The host program's runner in an ASP.NET application domain over src/, on copies of
    /// the configuration in a temporary folder.</summary>
    public sealed class HostedSite : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "rmtest-" + Guid.NewGuid().ToString("N"));
        private readonly Runner m_Runner;

        public HostedSite(params string[] settings)
        {
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(Root, "src/App_Data/ReportsConfig.xml"), ConfigFile);
            m_Runner = (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/", Path.Combine(Root, "src"));
            m_Runner.Configure(new[] { "ReportsConfigFile=" + ConfigFile, "ReportsConfigSaveFile=" + SavedFile }.Concat(settings).ToArray());
        }

        public string ConfigFile { get { return Path.Combine(Folder, "ReportsConfig.xml"); } }
        public string SavedFile { get { return Path.Combine(Folder, "ReportsConfig.saved.xml"); } }

        /// <summary>Runs the commands, one a line, and returns all they printed.</summary>
        public string Run(string commands)
        {
            string sOutput = "";
            foreach (string sLine in commands.Split('\n'))
                if (sLine.Trim().Length > 0) sOutput += m_Runner.Execute(sLine) + "\n";
            return sOutput;
        }

        private static string FindRoot()
        {
            string sDir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(sDir, "Welririx.Reports.csproj"))) sDir = Path.GetDirectoryName(sDir.TrimEnd('/'));
            return sDir;
        }

        public void Dispose() { Directory.Delete(Folder, true); }
    }
}
