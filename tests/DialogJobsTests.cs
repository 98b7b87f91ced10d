/*
 * Drives three lookup dialogs through HostedSite, each command batch starting with an open line
 * for its applet. The page picker runs over a menu tree written to a temporary content file. The
 * file browser runs over folders made under the web root. The General reports lookup runs over a
 * reports file written into the site's configuration copy. Each test then reads the printed output
 * for tree nodes, grid rows and messages, and for the final close line carrying the value picked.
 */
using System;
using System.IO;
using Xunit;

namespace Welririx.Reports.Tests
{
    /// <summary>The jobs of the page picker, the file browser and the General reports lookup,
    /// driven as the host drives them.</summary>
    public class DialogJobsTests
    {
        private const string Picker = "open Welririx.Core.Reports.AddPagePopupApplet\n";
        private const string Browser = "open Welririx.Core.Reports.FileSystemBrowserApplet\n";
        private const string Lookup = "open Welririx.Core.Reports.GeneralReportsLookupApplet\n";

        /// <summary>
        /// Sales holds nested subfamilies, a licensed subfamily, an empty subfamily and a later
        /// sibling, while Licensed is a family with its own licence, so the picker meets each
        /// listing case.
        /// </summary>
        private const string Content = @"<CONTENT><GROUPING name=""Menu Groupings"">
  <FAMILY name=""Sales"">
    <SUBFAMILY name=""Orders"">
      <SUBFAMILY name=""Returns""><APPLET mon=""Acme.ReturnsApplet"" title=""Returns""><PAGE name=""List"" title=""Return List"" /></APPLET></SUBFAMILY>
      <SUBFAMILY name=""Secret"" license=""SECRET""><APPLET mon=""Acme.SecretApplet"" title=""Secret""><PAGE name=""S"" title=""S"" /></APPLET></SUBFAMILY>
      <APPLET mon=""Acme.OrderApplet"" title=""Order Desk"">
        <PAGE name=""Header"" title=""Order Header"" /><PAGE name=""Lines"" title=""Order Lines"" /><PAGE name=""Notes"" title=""Order Notes"" />
      </APPLET>
    </SUBFAMILY>
    <SUBFAMILY name=""Quiet"" />
    <SUBFAMILY name=""Tail""><APPLET mon=""Acme.TailApplet"" title=""Tail""><PAGE name=""T"" title=""T"" /></APPLET></SUBFAMILY>
  </FAMILY>
  <FAMILY name=""Licensed"" license=""LIC""><APPLET mon=""Acme.LicApplet"" title=""Lic""><PAGE name=""L"" title=""L"" /></APPLET></FAMILY>
</GROUPING></CONTENT>";

        /// <summary>
        /// Only the General page's four reports feed the lookup, including the hidden report 14.
        /// Report 15 sits on another page and has a matching name, which shows that it is not
        /// picked up.
        /// </summary>
        private const string Reports = @"<REPORTS><PAGE applet=""general"" name=""GENERAL"">
  <REPORT id=""11"" type=""CrystalEmbeddedReport"" displayText=""Staff Roster"" show=""true"" listOrder=""1"" />
  <REPORT id=""12"" type=""SSRSDorverenReport"" displayText=""Staff Costs"" show=""true"" listOrder=""2"" />
  <REPORT id=""13"" type=""CorrespondanceReport"" displayText=""O'Brien Letter"" show=""true"" listOrder=""3"" />
  <REPORT id=""14"" type=""CrystalEmbeddedReport"" displayText=""Leave Balances"" show=""false"" listOrder=""4"" />
</PAGE><PAGE applet=""Acme.OrderApplet"" name=""Lines"">
  <REPORT id=""15"" type=""CrystalEmbeddedReport"" displayText=""Staff Lines"" show=""true"" listOrder=""1"" />
</PAGE></REPORTS>";

        /// <summary>Runs the commands on the picker over the content file above.</summary>
        private static string RunPicker(string commands)
        {
            // A new GUID-named file is made on each call, and the finally block removes it even
            // when the run throws.
            string sContent = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(sContent, Content);
            try
            {
                using (var oSite = new HostedSite("ContentConfigFile=" + sContent))
                    return oSite.Run(Picker + commands);
            }
            finally { File.Delete(sContent); }
        }

        private static string RunLookup(string commands)
        {
            using (var oSite = new HostedSite())
            {
                // Written after the site is built and before Run, replacing the copy HostedSite
                // made from the application's configuration.
                File.WriteAllText(oSite.ConfigFile, Reports);
                return oSite.Run(Lookup + commands);
            }
        }

        [Fact]
        public void PagePickerListsUnlicensedFamiliesAndReturnsThePickedPage()
        {
            // Family node ids start with $ and join names with |, while page ids start with # and
            // give applet|page. The script expands Orders, selects a family, then selects the
            // Lines page.
            string sOut = RunPicker("tree \"$Sales|Orders\"\nrule GetChildNodes\ntree $Sales\nrule OnSelect\n"
                + "tree \"#Acme.OrderApplet|Lines\"\nrule OnSelect");
            Assert.Contains("modal \"Add Page\"", sOut);
            // The root lists only families, and the licensed family is absent from it.
            Assert.Contains("tree tree [Root \"Families\" [$Sales \"Sales\"]]", sOut);
            Assert.Contains("command CmdAddTreeNode tree $Sales|Orders [$Sales|Orders|Returns \"Returns\"]", sOut);
            // The subfamily carrying the SECRET licence is not listed.
            Assert.DoesNotContain("Secret", sOut);
            Assert.Contains("\"Order Desk\" [#Acme.OrderApplet|Header \"Order Header\" leaf] [#Acme.OrderApplet|Lines \"Order Lines\" leaf]"
                + " [#Acme.OrderApplet|Notes \"Order Notes\" leaf]]", sOut);
            // Selecting a family is answered with this prompt, and the picker stays open.
            Assert.Contains("messagebox Info \"\" \"Please select a page.\"", sOut);
            Assert.EndsWith("close Welririx.Core.Reports.AddPagePopupApplet Acme.OrderApplet Lines\n", sOut);
        }

        [Fact]
        public void PagePickerFamilyPathThatBreaksOffOrEmptyFamilyHasNoMoreNodes()
        {
            // The first path names a subfamily that does not exist under Sales; the second names
            // an existing subfamily that has no children.
            string sOut = RunPicker("tree \"$Sales|Gone|Returns\"\nrule GetChildNodes\ntree \"$Sales|Quiet\"\nrule GetChildNodes");
            Assert.DoesNotContain("exception", sOut);
            Assert.Contains("command CmdNoMoreTreeNodes tree $Sales|Gone|Returns", sOut);
            Assert.Contains("command CmdNoMoreTreeNodes tree $Sales|Quiet", sOut);
            // Tail would only appear if Sales itself were expanded, which this script never does.
            Assert.DoesNotContain("Tail", sOut);
        }

        /// <summary>Runs the commands on the browser with a folder tree of its own under the web
        /// root: {0} in the commands is that folder's node id, {1} its path.</summary>
        private static string RunBrowser(string commands, out string folderName)
        {
            folderName = "dialogs-" + Guid.NewGuid().ToString("N");
            // Created under src, the site's web root, so that the browser lists it. The sibling
            // folder whose name ends in Config holds a file and must stay hidden.
            string sFolder = Path.Combine(HostedSite.Root, "src", folderName);
            Directory.CreateDirectory(Path.Combine(sFolder, "Sub"));
            Directory.CreateDirectory(Path.Combine(sFolder, "Empty"));
            Directory.CreateDirectory(sFolder + "Config");
            File.WriteAllText(Path.Combine(sFolder, "Sub", "b.rpt"), "b");
            File.WriteAllText(Path.Combine(sFolder + "Config", "secret.txt"), "s");
            try
            {
                using (var oSite = new HostedSite())
                    return oSite.Run(Browser + string.Format(commands, sFolder + "\\", sFolder));
            }
            finally
            {
                // Both folders are removed whatever the run does.
                Directory.Delete(sFolder, true);
                Directory.Delete(sFolder + "Config", true);
            }
        }

        [Fact]
        public void FileBrowserListsTheWebRootAndReturnsThePickedFileRelativeToIt()
        {
            string sName;
            // {0} is the folder with a trailing backslash, the form node ids take. The script
            // expands it, expands Sub, tries to select Sub, then selects b.rpt.
            string sOut = RunBrowser("tree \"{0}\"\nrule GetChildNodes\ntree \"{0}/Sub\\\"\nrule GetChildNodes\n"
                + "rule OnSelect\ntree \"{0}/Sub\\/b.rpt\"\nrule OnSelect", out sName);
            string sFolder = Path.Combine(HostedSite.Root, "src", sName);
            Assert.Contains("modal \"Browse\"", sOut);
            Assert.Contains("[" + sFolder + "\\ \"" + sFolder + "\"]", sOut);
            // an excluded folder ("config") stays hidden in any case
            Assert.DoesNotContain(sName + "Config", sOut);
            Assert.Contains("command CmdAddTreeNode tree " + sFolder + "\\ [" + sFolder + "\\/Sub\\ ", sOut);
            // Files are listed as leaves, and folders as expandable nodes with a trailing
            // backslash.
            Assert.Contains("command CmdAddTreeNode tree " + sFolder + "\\/Sub\\ [" + sFolder + "\\/Sub\\/b.rpt \"" + sFolder + "\\/Sub\\/b.rpt\" leaf]", sOut);
            // the folder picked first leaves the browser open; Mono joins a listed name with '/'
            Assert.EndsWith("close Welririx.Core.Reports.FileSystemBrowserApplet " + sName + "\\/Sub\\/b.rpt\n", sOut);
        }

        [Fact]
        public void FileBrowserEmptyFolderHasNoMoreNodesAndAPathOutsideTheRootNothing()
        {
            string sName;
            // Three expansions: an empty folder, a path climbing two levels out of the folder
            // toward stubs, and the excluded Config folder given by its own path.
            string sOut = RunBrowser("tree \"{0}/Empty\\\"\nrule GetChildNodes\ntree \"{0}/../../stubs\\\"\nrule GetChildNodes\n"
                + "tree \"{1}Config\\\"\nrule GetChildNodes", out sName);
            string sFolder = Path.Combine(HostedSite.Root, "src", sName);
            // An empty folder answers with no more nodes instead of an empty list.
            Assert.Contains("command CmdNoMoreTreeNodes tree " + sFolder + "\\/Empty\\", sOut);
            // Nothing outside the web root is listed.
            Assert.DoesNotContain("stubs", sOut);
            // an excluded folder's node id lists nothing
            Assert.DoesNotContain(sName + "Config", sOut);
        }

        [Fact]
        public void GeneralReportsLookupSearchesClearsAndReturnsThePickedReport()
        {
            // The script shows the dialog, searches by a name pattern, adds a type filter, clears
            // both filters, picks with no row selected, and finally picks row 13.
            string sOut = RunLookup("show\nset ebReportName Staff%\nrule onSearchGeneralReport\nshow gdGeneralReports\n"
                + "set ddReportType CrystalEmbedded\nrule onSearchGeneralReport\nshow gdGeneralReports\n"
                + "rule OnClickClearSearchCriterion\nshow ebReportName\nshow ddReportType\nrule onSelectReportID\n"
                + "grid gdGeneralReports select 13\nrule onSelectReportID");
            // The output ends with a newline, so the last split entry is empty and the close line
            // is second from the end.
            string[] aLines = sOut.Split('\n');
            Assert.Contains("modal \"General Reports Lookup\" 660x425", aLines);
            Assert.Contains("control ddReportType DropDownBox =  items=None,Keyword,CrystalEmbedded", aLines);
            // Before any search, every General report is listed in list order, hidden ones
            // included.
            Assert.Contains("control gdGeneralReports Grid \"General Reports\" [11|Staff Roster|CrystalEmbeddedReport]"
                + " [12|Staff Costs|SSRSDorverenReport] [13|O'Brien Letter|CorrespondanceReport] [14|Leave Balances|CrystalEmbeddedReport]", aLines);
            // % acts as a wildcard after Staff. The two matches come back by display text, Costs
            // before Roster, and Staff Lines is not among them because it sits on another page.
            Assert.Contains("control gdGeneralReports Grid \"General Reports\" [12|Staff Costs|SSRSDorverenReport] [11|Staff Roster|CrystalEmbeddedReport]", aLines);
            // a type is combined with the name filter
            Assert.Contains("control gdGeneralReports Grid \"General Reports\" [11|Staff Roster|CrystalEmbeddedReport]", aLines);
            // Clearing empties the name box and sets the type back to None.
            Assert.Contains("control ebReportName EditBox = ", aLines);
            Assert.Contains("control ddReportType DropDownBox = None items=None,Keyword,CrystalEmbedded", aLines);
            // picking with no row selected leaves the lookup open
            Assert.Single(aLines, l => l.StartsWith("close"));
            Assert.Equal("close Welririx.Core.Reports.GeneralReportsLookupApplet 13", aLines[aLines.Length - 2]);
        }

        [Fact]
        public void GeneralReportsLookupNameWithAQuoteFilters()
        {
            // * serves as a wildcard too, and a pattern holding an apostrophe still matches the
            // name that holds one.
            string sOut = RunLookup("set ebReportName O'B*\nrule onSearchGeneralReport\nshow gdGeneralReports");
            Assert.Contains("control gdGeneralReports Grid \"General Reports\" [13|O'Brien Letter|CorrespondanceReport]\n", sOut);
        }
    }
}
