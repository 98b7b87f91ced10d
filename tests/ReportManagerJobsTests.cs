/*
 * Covers the Report Manager from opening to saving: tree loading and expansion, the editor a
 * selection shows, the global options, each report type's views, type changes, list order, and
 * adding and deleting reports. Scripts run through HostedSite in the same way as in
 * ReportManagerEditJobsTests; most tests use the seed configuration, while one writes EveryType,
 * which holds a report of each type. Small helpers build a selection script, check several
 * substrings at once and count occurrences. Results are read from the command output and from the
 * file at SavedFile.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Welririx.Reports.Tests
{
    /// <summary>
    /// Report Manager jobs on the tree, the options and the report editor typed into the host
    /// runner, on the seed configuration unless a test writes its own.
    /// </summary>
    public class ReportManagerJobsTests
    {
        private const string Open = "open Welririx.Core.Reports.ReportsManagerApplet\n";
        /// <summary>
        /// Node id of the Human Resources family; Details and the Positions ids are built on it.
        /// </summary>
        private const string HR = "Reports.WelririxReports.Human Resources";
        private const string Details = HR + ".Employees.Employee Details";
        /// <summary>
        /// Folder of the applet's views; the view, swap and container lines name files under it.
        /// </summary>
        private const string Views = "~/Welririx/Core/Reports/";

        /// <summary>One report of each type, on the General page and on pages.</summary>
        private const string EveryType = @"<REPORTS ssrsReportWebServiceUrl=""http://srv"" defaultBaseFilePath=""Reports\"">
  <PAGE applet=""general"" name=""general"">
    <REPORT id=""1"" type=""SSRSDorverenReport"" displayText=""G1"" url=""/W/List"" useSSRSRootPath=""true"" reportOutput=""Excel"" />
    <REPORT id=""2"" type=""CrystalEmbeddedReport"" displayText=""G2"" filename=""A.rpt"" fileBasePath=""Reports\"" reportOutput=""Word"" />
    <REPORT id=""3"" type=""CorrespondanceReport"" displayText=""G3"" businessObjectComponent=""Welririx.Resources.Employee"" /></PAGE>
  <PAGE applet=""Welririx.Resources.EmployeeApplet"" name=""Details"">
    <REPORT id=""4"" type=""SSRSReport"" displayText=""D4"" url=""http://srv""><USERPROMPTPARAMETER name=""FromDate"" userPrompt=""From"" /></REPORT>
    <REPORT id=""5"" type=""UrlReport"" displayText=""D5"" crystalEnterprisePath=""/ce"" crystalEnterpriseDocName=""Card"" />
    <REPORT id=""10"" type=""SSRSDorverenReport"" displayText=""D10"" url=""/W/Emp"" reportOutput=""Word"" />
    <REPORT id=""11"" type=""CrystalEmbeddedReport"" displayText=""D11"" filename=""E.rpt"" fileBasePath=""Crystal\"" />
    <REPORT id=""12"" type=""AttachmentReport"" displayText=""D12"" attachmentKey=""1"" />
    <REPORT id=""13"" type=""CorrespondanceReport"" displayText=""D13"" emailDeliveryMethod=""Link"" />
    <REPORT id=""14"" type=""FormulaReport"" displayText=""D14"" formulaType=""File"" formulaSource=""a+b"" /></PAGE>
  <PAGE applet=""Welririx.Resources.PositionApplet"" name=""Positions""><REPORT id=""6"" type=""FileSystemReport"" displayText=""P6"" filename=""R/C.pdf"" /></PAGE>
</REPORTS>";

        /// <summary>
        /// Quotes the node id so ids with spaces stay one argument, then fires OnTreeSelect.
        /// </summary>
        private static string Select(string nodeId) { return "tree \"" + nodeId + "\"\nrule OnTreeSelect\n"; }

        /// <summary>
        /// Asserts each part on its own, so a failure names the part that is missing.
        /// </summary>
        private static void Has(string text, params string[] parts) { foreach (string sPart in parts) Assert.Contains(sPart, text); }

        /// <summary>
        /// Counts non-overlapping occurrences by splitting on part: "xax" split on "x" gives three
        /// pieces, so 2.
        /// </summary>
        private static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        [Fact]
        public void OpensWithTheTreeRootsAndTheSsrsMenuItems()
        {
            // Opening alone lays out the page: the Options leaf, the Reports root with its three
            // groups, the blank editor and the action button's SSRS menu items.
            using (var oSite = new HostedSite())
                Has(oSite.Run(Open + "show actionButton"), "view " + Views + "ReportsConfigEditor.aspx", "title \"Report Manager\"",
                    "userControlContainer " + Views + "Blank.ascx", "CmdAddRootTreeNode tree [Opts \"Options\" leaf]", "CmdAddRootTreeNode tree [Reports \"Reports\"]",
                    "tree Reports [Reports.WelririxReports \"Welririx Reports\" Unknown three-state menu=OnAddPage]",
                    "tree Reports [Reports.GeneralReports \"General Reports\" menu=OnAddReport]",
                    "tree Reports [Reports.DashboardReports \"Dashboard Reports\" leaf menu=OnAddReport]",
                    "menu=ssrsReportManagerMenuItem:SSRS Report Manager->OnOpenSSRSReportManager,ssrsReportBuilderMenuItem");
        }

        [Theory]
        [InlineData("IsReportAuthor=false", "")]
        [InlineData("IsReportAuthor=true", "ssrsReportManagerUrl=\"http://localhost/Reports\"")]
        [InlineData("IsReportAuthor=true", "ssrsReportWebServiceUrl=\"http://localhost/ReportServer\"")]
        public void RemovesTheSsrsMenuItemsUnlessAReportAuthorHasBothUrls(string setting, string urlToDrop)
        {
            // setting decides whether the user is a report author; urlToDrop, when not empty, is a
            // whole attribute cut from the seed configuration so that url is missing.
            using (var oSite = new HostedSite(setting))
            {
                if (urlToDrop != "") File.WriteAllText(oSite.ConfigFile, File.ReadAllText(oSite.ConfigFile).Replace(urlToDrop, ""));
                string sOut = oSite.Run(Open + "show actionButton");
                // The button still gets a menu, but no MenuItem text appears, so both SSRS items
                // are gone in each of the three cases.
                Assert.Contains("control actionButton Button menu=", sOut);
                Assert.DoesNotContain("MenuItem", sOut);
            }
        }

        [Fact]
        public void LogsPagesWithNoFamilyAndLeavesThemOut()
        {
            using (var oSite = new HostedSite())
            {
                // Adds a page whose applet belongs to no family the tree knows.
                File.WriteAllText(oSite.ConfigFile, File.ReadAllText(oSite.ConfigFile).Replace("</REPORTS>",
                    "<PAGE applet=\"Welririx.Nowhere.LostApplet\" name=\"Lost\"><REPORT id=\"9\" type=\"UrlReport\" displayText=\"Lost\" show=\"true\" /></PAGE></REPORTS>"));
                string sOut = oSite.Run(Open + "tree Reports.WelririxReports\nrule OnExpandChildren");
                Has(sOut, "log Reports: The following pages could not be loaded", "Welririx.Nowhere.LostApplet:Lost");
                // No command line mentions Lost, so the page got no node; only the log names it.
                Assert.DoesNotContain(sOut.Split('\n'), l => l.StartsWith("command") && l.Contains("Lost"));
            }
        }

        [Fact]
        public void ExpandingANodeAddsItsChildrenOnce()
        {
            using (var oSite = new HostedSite())
            {
                // Human Resources is expanded twice in a row; the counts below show that the
                // second expand adds nothing.
                string sOut = oSite.Run(Open + "tree Reports.WelririxReports\nrule OnExpandChildren\ntree \"" + HR + "\"\nrule OnExpandChildren\nrule OnExpandChildren\n"
                    + "tree Reports.GeneralReports\nrule OnExpandChildren");
                Has(sOut, "tree Reports.WelririxReports [" + HR + " \"Human Resources\" Unknown three-state menu=OnAddPage]",
                    "tree Reports.GeneralReports [Reports.GeneralReports#1 \"Employee List\" Checked three-state leaf menu=OnDeleteReport]");
                // Employees, a family, offers OnAddPage; Positions, a page, offers OnAddReport and
                // OnDeletePage.
                Assert.Equal(1, Count(sOut, "[" + HR + ".Employees \"Employees\" Unknown three-state menu=OnAddPage]"));
                Assert.Equal(1, Count(sOut, "[" + HR + ".Positions \"Positions\" Checked three-state menu=OnAddReport,OnDeletePage]"));
                // the Payroll family carries a licence the user has not bought
                Assert.DoesNotContain("Payroll", sOut);
            }
        }

        [Fact]
        public void SelectingANodeShowsItsEditor()
        {
            using (var oSite = new HostedSite())
            {
                // Options, a page, a report and a group each get their own editor, and a group
                // gets the blank one.
                Has(oSite.Run(Open + Select("Opts")), "userControlContainer " + Views + "ReportOptionsEditor.ascx");
                // The grid title counts the page's records; the row holds id 6, list order 1,
                // name, type and the applet:page pair.
                Has(oSite.Run(Select(HR + ".Positions") + "show gdManageReports"), "userControlContainer " + Views + "ManagePageReports.ascx",
                    "\"Manage Positions Page Reports (1 records)\" [6|1|Position Chart|FileSystemReport|Welririx.Resources.PositionApplet:Positions]");
                Has(oSite.Run(Select("Reports.GeneralReports#1") + "show ebDisplayText"), "userControlContainer " + Views + "ReportConfigEditor.ascx",
                    "ebDisplayText EditBox = Employee List");
                Has(oSite.Run(Select("Reports.GeneralReports")), "userControlContainer " + Views + "Blank.ascx");
            }
        }

        [Fact]
        public void EditsTheGlobalOptions()
        {
            using (var oSite = new HostedSite())
            {
                // Sets each option field, switches the base url to Custom, and picks Xslt ad hoc
                // reports, whose select rule swaps in the Xslt settings view before the xsl paths
                // are set; selecting Reports at the end moves off the Options editor before the
                // save.
                string sOut = oSite.Run(Open + Select("Opts") + "set ebSSRSReportWebServiceUrl http://srv/RS\nset ebSSRSReportManagerUrl http://srv/R\n"
                    + "set ebSSRSRootReportPath /Root\nset ebCrystalEnterpriseServer ce\nset ddCrystalReportsVersion CrystalReportsXI\n"
                    + "set radUrlPreConfigured false\nset radUrlCustom true\nset ebDefaultUrl http://custom\nset ebDefaultReportFileSystemPath C:\\fs\n"
                    + "set ebReportFileExportPath " + oSite.Folder + "\nset chkAlphaOrder true\nset chkUseReportServerForParameterOptions true\n"
                    + "set adHocReportsReportTypeDropDownBox Xslt\nrule adHocReportsReportTypeDropDownBox_Select\n"
                    + "set adHocReportsXslPathEditBox C:\\xsl\nset adHocReportsXslTemporaryPathEditBox C:\\tmp\n" + Select("Reports"));
                Has(sOut, "swap adHocReportsReportTypeSettingsContainer " + Views + "ReportOptionsEditorAdHocReportsXsltSettings.ascx");
                Has(oSite.Run("rule DefaultSaveRule"), "CmdTreeResetStateChangeList");
                // Directory paths gain a trailing separator: C:\fs is saved as C:\fs\ and the
                // export folder with a /, while the xsl paths stay as typed; defaultBaseFilePath
                // is saved as Reports\ though it was not set.
                Has(File.ReadAllText(oSite.SavedFile), "ssrsReportWebServiceUrl=\"http://srv/RS\"", "ssrsReportManagerUrl=\"http://srv/R\"",
                    "ssrsRootReportPath=\"/Root\"", "crystalEnterpriseServerUrl=\"ce\"", "crystalReportsVersion=\"CrystalReportsXI\"",
                    "defaultBaseUrl=\"http://custom\"", "defaultBaseFilePath=\"Reports\\\"", "defaultReportFileSystemPath=\"C:\\fs\\\"",
                    "reportFileExportPath=\"" + oSite.Folder + "/\"", "arrangeInAlphaOrder=\"true\"", "useReportServerForParameterOptions=\"true\"",
                    "adHocReportsReportType=\"Xslt\"", "adHocReportsXslPath=\"C:\\xsl\"", "adHocReportsXslTemporaryPath=\"C:\\tmp\"");
            }
        }

        [Fact]
        public void AMissingExportFolderIsAValidationResultThatKeepsTheTreeChanges()
        {
            using (var oSite = new HostedSite())
            {
                // A path under the site folder that the test never creates.
                string sMissing = Path.Combine(oSite.Folder, "missing");
                oSite.Run(Open + Select("Opts"));
                // the failed collect leaves the tree's change list in place and the configuration unsaved
                string sOut = oSite.Run("set ebReportFileExportPath " + sMissing + "\nrule DefaultSaveRule");
                // The save returns a Validation result with code 34051 that names the path.
                Has(sOut, "result Validation 34051 The report file export directory \"" + sMissing + "\" was not found.");
                Assert.DoesNotContain("CmdTreeResetStateChangeList", sOut);
                Assert.False(File.Exists(oSite.SavedFile));
            }
        }

        [Fact]
        public void EachReportTypeShowsItsViewsWithTheStoredValues()
        {
            // Each case is a node id followed by the view files and control values its selection
            // has to show; Skip(1) below drops the id.
            var aCases = new[]
            {
                new[] { "Reports.GeneralReports#1", "/GeneralSSRSReportSettings.ascx", "/SSRSLocation.ascx", "ebSSRSReportPath EditBox = /W/List", "useSSRSRootReportPath CheckBox = True", "ddSSRSReportOutput DropDownBox = Excel" },
                new[] { "Reports.GeneralReports#2", "/GeneralCrystalEmbeddedReportSettings.ascx", "/FileReportLocation.ascx", "ebFilename EditBox = A.rpt", "ddReportOutput DropDownBox = Word" },
                new[] { "Reports.GeneralReports#3", "/GeneralCorrespondanceReportSettings.ascx", "/GeneralAccessControl.ascx", "ebBOComponent EditBox = Welririx.Resources.Employee", "ddKeywordReportOutput DropDownBox = Html" },
                new[] { Details + "#4", "/GeneralReportSettings.ascx", "/UrlReportLocation.ascx", "ddUrl DropDownBox = http://srv", "\"User options\" [FromDate|FromDate|From]" },
                new[] { Details + "#5", "/GeneralReportSettings.ascx", "/CrystalEnterpriseLocation.ascx", "ddCrystalEnterprisePath DropDownBox = /ce", "ebDocumentName EditBox = Card" },
                new[] { Details + "#10", "/SSRSReportSettings.ascx", "/SSRSLocation.ascx", "ebSSRSReportPath EditBox = /W/Emp", "ddSSRSReportOutput DropDownBox = Word" },
                // a blank output shows (and keeps) Pdf
                new[] { Details + "#11", "/CrystalEmbeddedReportSettings.ascx", "/CrystalEmbeddedDBConnectivity.ascx", "ddBasePath DropDownBox = Crystal\\", "ddReportOutput DropDownBox = Pdf" },
                new[] { Details + "#12", "/AttachmentReportLocation.ascx", "/AttachmentAccessControl.ascx", "ebAttachments EditBox = ATT-0001", "ebCatalogID EditBox = CAT-POLICIES" },
                new[] { Details + "#13", "/CorrespondanceReportSettings.ascx", "/GeneralAccessControl.ascx", "ddDeliveryMethod DropDownBox = Link" },
                new[] { Details + "#14", "/FormulaReportSettings.ascx", "/GeneralAccessControl.ascx", "ebSource EditBox = a+b", "ddType DropDownBox = File" },
                new[] { HR + ".Positions#6", "/GeneralReportSettings.ascx", "/FileSystemReportLocation.ascx", "ddFilePath DropDownBox = R/C.pdf" },
            };
            using (var oSite = new HostedSite())
            {
                // EveryType replaces the seed before the applet opens, so the ids in the cases
                // refer to it.
                File.WriteAllText(oSite.ConfigFile, EveryType);
                oSite.Run(Open);
                // A bare show prints the controls that the parts are matched against.
                foreach (string[] aCase in aCases)
                    Has(oSite.Run(Select(aCase[0]) + "show"), aCase.Skip(1).ToArray());
                // edits are kept when another report is selected before the save
                Has(oSite.Run("set ebDisplayText File 2\n" + Select("Reports.GeneralReports#1") + "set useSSRSRootReportPath False\n" + Select(Details + "#11") + "rule DefaultSaveRule"),
                    "CmdTreeReplaceNode tree " + HR + ".Positions#6 [" + HR + ".Positions#6 \"File 2\"");
                // #11 has no reportOutput in EveryType, and the save writes Pdf for it.
                Has(File.ReadAllText(oSite.SavedFile), "displayText=\"File 2\" filename=\"R/C.pdf\"", "filename=\"E.rpt\" fileBasePath=\"Crystal\\\" reportOutput=\"Pdf\"");
                // Unchecking the box drops useSSRSRootPath from #1 rather than writing it as
                // false.
                Assert.DoesNotContain("useSSRSRootPath", File.ReadAllText(oSite.SavedFile));
            }
        }

        [Fact]
        public void ChangingAReportsTypeShowsTheNewViewsAndKeepsItsValues()
        {
            using (var oSite = new HostedSite())
            {
                // In the seed, report #4 is an SSRSReport with user option FromDate.
                oSite.Run(Open + Select(Details + "#4"));
                // The type change swaps both view containers and clears the node icon, but keeps
                // the display text and the user options; the new output list shows Pdf.
                Has(oSite.Run("set ddReportType CrystalEmbeddedReport\nrule OnReportTypeChanged\nshow"),
                    "swap ucReportSettings " + Views + "CrystalEmbeddedReportSettings.ascx", "swap ucReportLocation " + Views + "FileReportLocation.ascx",
                    "CmdSetTreeNodeIcon tree " + Details + "#4 none", "ebDisplayText EditBox = Employee Details", "ddReportOutput DropDownBox = Pdf",
                    "\"User options\" [FromDate|FromDate|From date]");
                oSite.Run("rule DefaultSaveRule");
                Has(File.ReadAllText(oSite.SavedFile), "<REPORT id=\"4\" type=\"CrystalEmbeddedReport\" displayText=\"Employee Details\"");
                // a correspondence report hides the generic location; the next type shows it again
                string sOut = oSite.Run(Select("Reports.GeneralReports#3") + "set ddReportType SSRSDorverenReport\nrule OnReportTypeChanged\nshow uccGenericReportLocation");
                Has(sOut, "uccGenericReportLocation UserControlContainer ");
                Assert.DoesNotContain("display:none", sOut);
            }
        }

        [Fact]
        public void ReorderingAPagesReportsWritesTheirListOrder()
        {
            using (var oSite = new HostedSite())
            {
                // Rows 0 and 1 of the page grid are reports 4 and 5; swapping their
                // gcReportListOrder values and leaving the editor by selecting Opts lets the save
                // write the new order.
                oSite.Run(Open + Select(Details) + "grid gdManageReports cell 0 gcReportListOrder=2\ngrid gdManageReports cell 1 gcReportListOrder=1\n"
                    + Select("Opts") + "rule DefaultSaveRule");
                Has(File.ReadAllText(oSite.SavedFile), "<REPORT id=\"4\" type=\"SSRSReport\" displayText=\"Employee Details\" show=\"true\" listOrder=\"2\"",
                    "<REPORT id=\"5\" type=\"UrlReport\" displayText=\"Employee Card\" listOrder=\"1\"");
            }
        }

        [Fact]
        public void AddsAVisibleNewReportAndSelectsIt()
        {
            using (var oSite = new HostedSite())
            {
                // The new report gets id 8, is added checked as a leaf whose only menu item is
                // OnDeleteReport, and is then selected.
                Has(oSite.Run(Open + "tree \"" + HR + ".Positions\"\nrule OnAddReport"), "CmdTreeSelectNode tree " + HR + ".Positions#8",
                    "CmdAddTreeNode tree " + HR + ".Positions [" + HR + ".Positions#8 \"New Report\" Checked three-state leaf menu=OnDeleteReport]");
                // a new report's type (DorverenReport) has no views of its own; choosing a type brings them
                string sOut = oSite.Run(Select(HR + ".Positions#8") + "show ddReportType");
                Has(sOut, "ddReportType DropDownBox = DorverenReport");
                Assert.DoesNotContain("swap ucReportSettings", sOut);
                // Choosing UrlReport swaps in the Crystal Enterprise location view, the same view
                // the UrlReport case in the type test shows.
                Has(oSite.Run("set ddReportType UrlReport\nrule OnReportTypeChanged\nrule DefaultSaveRule"), "swap ucReportLocation " + Views + "CrystalEnterpriseLocation.ascx");
                // listOrder 2 follows the one report Positions already had, which has list order
                // 1.
                Has(File.ReadAllText(oSite.SavedFile), "<REPORT id=\"8\" type=\"UrlReport\" displayText=\"New Report\" listOrder=\"2\" show=\"true\"");
                // the General group's reports show their check state too
                Has(oSite.Run("tree Reports.GeneralReports\nrule OnExpandChildren\nrule OnAddReport"), "[Reports.GeneralReports#9 \"New Report\" Checked three-state leaf");
            }
        }

        [Fact]
        public void DeletesAReportWithItsFilesAndFormulaAndTheEmptyPageAndFamily()
        {
            // A GUID makes the file names unique to this run, so the cleanup pattern matches only
            // this test's files.
            string sName = "rmtest" + Guid.NewGuid().ToString("N");
            string sCore = Path.Combine(HostedSite.Root, "src/Core");
            string sViewer = Path.Combine(sCore, "ReportViewerApplet");
            // Remembers whether src/Core already existed, so the finally block deletes it only
            // when this test created it.
            bool bCreated = !Directory.Exists(sCore);
            try
            {
                Directory.CreateDirectory(sViewer);
                // Empty .rpt and .xml files share a base name; the save later renames both.
                File.WriteAllText(Path.Combine(sViewer, sName + ".rpt"), "");
                File.WriteAllText(Path.Combine(sViewer, sName + ".xml"), "");
                using (var oSite = new HostedSite())
                {
                    // Points report #5 (Employee Card) at the .rpt file in place of its url.
                    File.WriteAllText(oSite.ConfigFile, File.ReadAllText(oSite.ConfigFile).Replace("url=\"http://localhost/cards\"", "filename=\"" + sName + ".rpt\""));
                    // Gives #5 a formula, so its delete has a stored handler to remove.
                    oSite.Run(Open + Select(Details + "#5") + "rule OnPopupFormula\nreturn return true;");
                    // a delete that is cancelled with the applet keeps the files and the formula
                    string sOut = oSite.Run("rule OnDeleteReport\nanswer yes\nrule OnCancel");
                    Assert.DoesNotContain("deleted", sOut);
                    Assert.True(File.Exists(Path.Combine(sViewer, sName + ".rpt")));

                    // Reopening reloads the unchanged configuration; answering no leaves the tree
                    // and the files as they were.
                    sOut = oSite.Run(Open + "tree \"" + Details + "#5\"\nrule OnDeleteReport\nanswer no");
                    Has(sOut, "messagebox YesNo \"Delete Report\" \"Delete the report \"Employee Card\"?\"");
                    Assert.DoesNotContain("CmdTreeDeleteNode", sOut);
                    Assert.True(File.Exists(Path.Combine(sViewer, sName + ".rpt")));

                    // A confirmed delete removes only the node: handler and files wait for the
                    // save, so nothing is reported deleted yet.
                    sOut = oSite.Run("rule OnDeleteReport\nanswer yes");
                    Has(sOut, "CmdTreeDeleteNode tree " + Details + "#5");
                    Assert.DoesNotContain("deleted", sOut);

                    // the last report of the page: the page and its emptied family go, Human Resources stays;
                    // the save renames the files and deletes the formula
                    sOut = oSite.Run("tree \"" + Details + "#4\"\nrule OnDeleteReport\nanswer yes\nrule DefaultSaveRule");
                    Has(sOut, "CmdTreeDeleteNode tree " + Details + "\n", "CmdTreeDeleteNode tree " + HR + ".Employees\n",
                        "store handler AllowReport_Welririx_Resources_EmployeeApplet_Details_5 deleted");
                    // Both files get the H8RPTDEL_ prefix instead of being removed.
                    Assert.True(File.Exists(Path.Combine(sViewer, "H8RPTDEL_" + sName + ".rpt")));
                    Assert.True(File.Exists(Path.Combine(sViewer, "H8RPTDEL_" + sName + ".xml")));
                    Assert.DoesNotContain("CmdTreeDeleteNode tree " + HR + "\n", sOut);
                    // No page of the employee applet is left in the saved file.
                    Assert.DoesNotContain("Welririx.Resources.EmployeeApplet", File.ReadAllText(oSite.SavedFile));
                }
            }
            finally
            {
                // The pattern matches the name anywhere, so it also catches the renamed files.
                foreach (string sFile in Directory.GetFiles(sViewer, "*" + sName + "*")) File.Delete(sFile);
                if (bCreated) Directory.Delete(sCore, true);
            }
        }
    }
}
