using Xunit;

namespace Welririx.Reports.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void OpensTheReportManager()
        {
            using (var oSite = new HostedSite())
            {
                string sOutput = oSite.Run("open Welririx.Core.Reports.ReportsManagerApplet");
                Assert.Contains("CmdAddRootTreeNode tree [Opts", sOutput);
            }
        }
    }
}
