// STAND-IN for the host program (the platform's web server and browser): hosts ASP.NET in-process
// over the site folder (src/) and reads typed commands from standard input, one a line, printing
// what the applets send back. Arguments "key=value" override the site's settings.
using System;
using System.IO;
using System.Web.Hosting;
using Welririx.UI.Web;

namespace Welririx.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string sSite = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            var oRunner = (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/", sSite);
            oRunner.Configure(args);
            string sLine;
            while ((sLine = Console.In.ReadLine()) != null)
            {
                if (sLine.Trim().Length == 0 || sLine.StartsWith("#")) continue;
                string sOutput = oRunner.Execute(sLine);
                if (sOutput.Length > 0) Console.WriteLine(sOutput);
            }
            return 0;
        }
    }
}
