/*
 * Runs Report Manager scripts through HostedSite in which a rule opens a child applet, a return
 * line supplies what the child hands back, and the close handler writes that value into the report
 * being edited. After DefaultSaveRule, SavedReport reads the saved configuration back to check the
 * stored attribute. The printed output shows which child opened with which arguments and what the
 * event store did. One site serves a whole test, so later Run calls continue the same session.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Welririx.Reports.Tests
{
    /// <summary>Report Manager jobs in which a rule opens a child applet (the platform's stand-in,
    /// or the file system browser), the host closes it, and the close handler brings the values
    /// back into the report being edited and the saved configuration.</summary>
    public class ReportManagerChildJobsTests
    {
        private const string Open = "open Welririx.Core.Reports.ReportsManagerApplet\n";
        /// <summary>
        /// Quoted because the item id holds spaces.
        /// </summary>
        private const string Details = "\"Reports.WelririxReports.Human Resources.Employees.Employee Details\"";
        /// <summary>
        /// The script expands each level, Employees and then Details, before selecting report 4
        /// under it.
        /// </summary>
        private const string OpenDetails4 = Open + "tree \"Reports.WelririxReports.Human Resources.Employees\"\nrule OnExpandChildren\n"
            + "tree " + Details + "\nrule OnExpandChildren\ntree \"Reports.WelririxReports.Human Resources.Employees.Employee Details#4\"\nrule OnTreeSelect\n";
        private const string OpenPositions6 = Open + "tree \"Reports.WelririxReports.Human Resources.Positions\"\nrule OnExpandChildren\n"
            + "tree \"Reports.WelririxReports.Human Resources.Positions#6\"\nrule OnTreeSelect\n";
        /// <summary>
        /// Report 3 on the General page of the site's configuration copy.
        /// </summary>
        private const string OpenGeneral3 = Open + "tree Reports.GeneralReports\nrule OnExpandChildren\ntree Reports.GeneralReports#3\nrule OnTreeSelect\n";
        /// <summary>
        /// The formula method name for report 4, built from the applet, the page name and the
        /// report id.
        /// </summary>
        private const string Method4 = "AllowReport_Welririx_Resources_EmployeeApplet_Details_4";

        private static XElement SavedReport(HostedSite site, string id)
        {
            // Single throws unless exactly one saved REPORT carries the id.
            return XDocument.Load(site.SavedFile).Descendants("REPORT").Single(r => (string)r.Attribute("id") == id);
        }

        [Fact]
        public void AccessFormulaIsEditedInTheCodeEditorAndDeleted()
        {
            using (var oSite = new HostedSite())
            {
                // The returned text becomes the formula. The event is declared with an out bool
                // result plus the page's primary component, and usesAccessFormula is saved as
                // true.
                string sOut = oSite.Run(OpenDetails4 + "rule OnPopupFormula\nreturn bAllowReport = oEmp != null;\nshow ebFormula\nrule DefaultSaveRule");
                Assert.Contains("store event Resources.EmployeeApplet.Details.AllowReport added: out System.Boolean bAllowReport, Welririx.Resources.IEmployee oEmp", sOut);
                Assert.Contains("child Welririx.EventMaintenance.CodeEventApplet Welririx.Resources.EmployeeApplet AllowReport Applet " + Method4 + " False", sOut);
                Assert.Contains("ebFormula EditBox = bAllowReport = oEmp != null;", sOut);
                Assert.Equal("true", (string)SavedReport(oSite, "4").Attribute("usesAccessFormula"));

                // an existing handler opens by its key; delete asks first
                sOut = oSite.Run("rule OnPopupFormula\nreturn bAllowReport = true;\nrule OnDeleteFormula\nanswer yes\nshow ebFormula");
                // The second popup opens the handler already stored under Method4 and stores no
                // new event, and OnDeleteFormula waits for the yes answer before deleting it.
                Assert.Contains("Applet Welririx.Core.EventHandler " + Method4 + " False", sOut);
                Assert.DoesNotContain("store event", sOut);
                Assert.Contains("store handler " + Method4 + " deleted", sOut);
                Assert.Contains("ebFormula EditBox = (no formula)", sOut);
            }
        }

        [Fact]
        public void DeletingAReportOrAPageDeletesItsFormulas()
        {
            using (var oSite = new HostedSite())
            {
                // Reports 4 and 5 each get a formula. Report 4 is then deleted, followed by the
                // page, which still holds report 5, and the handlers of both are deleted.
                string sOut = oSite.Run(OpenDetails4 + "rule OnPopupFormula\nreturn bAllowReport = true;\n"
                    + "tree \"Reports.WelririxReports.Human Resources.Employees.Employee Details#5\"\nrule OnTreeSelect\nrule OnPopupFormula\nreturn bAllowReport = false;\n"
                    + "tree \"Reports.WelririxReports.Human Resources.Employees.Employee Details#4\"\nrule OnDeleteReport\nanswer yes\n"
                    + "tree " + Details + "\nrule OnDeletePage\nanswer yes\nrule DefaultSaveRule");
                Assert.Contains("store handler " + Method4 + " deleted", sOut);
                Assert.Contains("store handler AllowReport_Welririx_Resources_EmployeeApplet_Details_5 deleted", sOut);
            }
        }

        [Fact]
        public void AReportAddedUnderADeletedReportsIdKeepsItsFormula()
        {
            using (var oSite = new HostedSite())
            {
                // Report 5 is renumbered to 8 in the copy before the site runs, so the deleted
                // report and the report added afterwards share id 8.
                File.WriteAllText(oSite.ConfigFile, File.ReadAllText(oSite.ConfigFile).Replace("id=\"5\"", "id=\"8\""));
                string s8 = "tree \"Reports.WelririxReports.Human Resources.Employees.Employee Details#8\"\n";
                // "return return true;" hands back the code text "return true;". Report 8 is
                // deleted, and a new report added on Details is then selected as id 8.
                string sOut = oSite.Run(Open + s8 + "rule OnTreeSelect\nrule OnPopupFormula\nreturn return true;\n" + s8 + "rule OnDeleteReport\nanswer yes\n"
                    + "tree " + Details + "\nrule OnAddReport\n" + s8 + "rule OnTreeSelect\nrule OnPopupFormula\nreturn return false;\nrule DefaultSaveRule");
                // No handler deletion is printed at all, and the saved report 8 keeps its formula
                // flag.
                Assert.DoesNotContain("deleted", sOut);
                Assert.Equal("true", (string)SavedReport(oSite, "8").Attribute("usesAccessFormula"));
            }
        }

        [Fact]
        public void ASignatureMismatchUpdatesTheEvent()
        {
            // The content file under stubs is copied to a temporary file with the page's component
            // and prefix attributes taken out.
            string sContent = File.ReadAllText(Path.Combine(HostedSite.Root, "stubs/Data/ContentConfig.xml"));
            string sContentFile = Path.GetTempFileName();
            File.WriteAllText(sContentFile, sContent.Replace(" component=\"Welririx.Resources.Employee\" prefix=\"Emp\"", ""));
            try
            {
                using (var oSite = new HostedSite("ContentConfigFile=" + sContentFile))
                {
                    string sOut = oSite.Run(OpenDetails4 + "rule OnPopupFormula\nreturn");
                    // Without a named component, the event gets an Object parameter in that place.
                    Assert.Contains("AllowReport added: out System.Boolean bAllowReport, System.Object oUnused", sOut);

                    // the page now names its primary component: the event's signature is updated
                    File.WriteAllText(sContentFile, sContent);
                    // In the same session, after the content file is restored, the next popup
                    // finds that the signature differs and updates the event.
                    sOut = oSite.Run("rule OnPopupFormula");
                    Assert.Contains("AllowReport updated: out System.Boolean bAllowReport, Welririx.Resources.IEmployee oEmp", sOut);
                }
            }
            finally { File.Delete(sContentFile); }
        }

        [Fact]
        public void RequiredComponentListIdComesFromTheBindEditorAndIsCleared()
        {
            using (var oSite = new HostedSite())
            {
                // The component list id returned from the bind editor is shown and saved as
                // requiredComplistId.
                string sOut = oSite.Run(OpenGeneral3 + "rule OnPopupComponentId\nreturn ebComponentId Text Employee\nshow ebComponentId\nrule DefaultSaveRule");
                Assert.Contains("child Welririx.Content.Editor.BindEditorApplet Select Component List Id Welririx.Resources.Employee ", sOut);
                Assert.Contains("ebComponentId EditBox = Employee", sOut);
                Assert.Equal("Employee", (string)SavedReport(oSite, "3").Attribute("requiredComplistId"));

                // Clearing the id and saving removes the attribute; the business object box is
                // then emptied before the popup is requested again.
                sOut = oSite.Run("rule OnDeleteComponentId\nshow ebComponentId\nrule DefaultSaveRule\nset ebBOComponent\nrule OnPopupComponentId");
                Assert.Contains("ebComponentId EditBox = \n", sOut.Replace("\r", ""));
                Assert.Null(SavedReport(oSite, "3").Attribute("requiredComplistId"));
                // the General page needs the business object component
                Assert.Contains("messagebox Error \"Welririx Core Reporting\" \"Please specify a Business Object Component.\"", sOut);
                // With no business object component, the error message is shown and no child
                // applet opens.
                Assert.DoesNotContain("child", sOut);
            }
        }

        [Fact]
        public void KeywordTemplateAndXsltFilesComeFromTheFileSearch()
        {
            using (var oSite = new HostedSite())
            {
                // Three returns: letter.xml as the template, letter.txt as the template, and
                // letter.XSLT as the XSLT file, each given as a folder and a file name.
                string sOut = oSite.Run(OpenGeneral3 + "rule OnClickKeywordXMLFileAndPath\nreturn C:\\Templates letter.xml\n"
                    + "rule OnClickKeywordXMLFileAndPath\nreturn C:\\Templates letter.txt\n"
                    + "rule OnClickKeywordXSLTFileAndPath\nreturn C:\\Xsl letter.XSLT\nrule DefaultSaveRule");
                // The first popup opens the file search at the repository root.
                Assert.Contains("child Welririx.Core.DataInput.DirectoryFileSearchApplet " + HostedSite.Root, sOut);
                Assert.Contains("child Welririx.Core.DataInput.DirectoryFileSearchApplet C:\\Templates True ABSOLUTEPATH", sOut);
                XElement oReport = SavedReport(oSite, "3");
                // The txt file was not taken, so the template stays letter.xml. Folder and name
                // are joined with a backslash, and the XSLT extension is accepted in upper case.
                Assert.Equal("C:\\Templates\\letter.xml", (string)oReport.Attribute("keywordTemplateFilePath"));
                Assert.Equal("C:\\Xsl\\letter.XSLT", (string)oReport.Attribute("keywordXSLTFilePath"));

                // a path with '/' opens in its folder, one without a folder in the application path
                sOut = oSite.Run("set ebKeywordXSLTFilePath /srv/xsl/a.xsl\nrule OnClickKeywordXSLTFileAndPath\nreturn\n"
                    + "set ebKeywordXMLTemplateFilePath letter.xml\nrule OnClickKeywordXMLFileAndPath");
                Assert.Contains("child Welririx.Core.DataInput.DirectoryFileSearchApplet /srv/xsl True ABSOLUTEPATH", sOut);
                Assert.Contains("child Welririx.Core.DataInput.DirectoryFileSearchApplet " + HostedSite.Root + "/src True ABSOLUTEPATH", sOut);
            }
        }

        [Fact]
        public void AFileOfTheWrongTypeIsNotTaken()
        {
            using (var oSite = new HostedSite())
            {
                // Each file is returned to the box meant for the other type.
                oSite.Run(OpenGeneral3 + "rule OnClickKeywordXMLFileAndPath\nreturn C:\\T letter.xsl\n"
                    + "rule OnClickKeywordXSLTFileAndPath\nreturn C:\\T letter.xml\nrule DefaultSaveRule");
                XElement oReport = SavedReport(oSite, "3");
                // Neither path is saved, since each file's extension belongs to the other box.
                Assert.Null(oReport.Attribute("keywordTemplateFilePath"));
                Assert.Null(oReport.Attribute("keywordXSLTFilePath"));
            }
        }

        [Fact]
        public void FileSystemReportFileIsChosenInTheFileBrowser()
        {
            using (var oSite = new HostedSite())
            {
                string sFile = Path.Combine(HostedSite.Root, "src", "App_Data", "ReportsConfig.xml");
                // The browser's close returns the full path of the chosen file, and the report
                // stores it relative to src.
                string sOut = oSite.Run(OpenPositions6 + "rule OnBrowseFileSystem\ntree " + sFile + "\nrule OnSelect\nshow ddFilePath\nrule DefaultSaveRule");
                Assert.Contains("child Welririx.Core.Reports.FileSystemBrowserApplet", sOut);
                // The path is shown with forward slashes and added to the dropdown's items after
                // the entry already there.
                Assert.Contains("ddFilePath DropDownBox = App_Data/ReportsConfig.xml items=Reports/PositionChart.pdf,App_Data/ReportsConfig.xml", sOut);
                Assert.Equal("App_Data/ReportsConfig.xml", (string)SavedReport(oSite, "6").Attribute("filename"));
            }
        }

        [Fact]
        public void AttachmentReportStoresTheChosenAttachment()
        {
            using (var oSite = new HostedSite())
            {
                // Report 6 is switched to AttachmentReport, key 2 is returned from the popup and
                // saved, and selecting another node and then coming back reloads the boxes from
                // the report.
                string sOut = oSite.Run(OpenPositions6 + "set ddReportType AttachmentReport\nrule OnReportTypeChanged\n"
                    + "rule AttachmentPopupRule\nreturn 2\nrule DefaultSaveRule\ntree Opts\nrule OnTreeSelect\n"
                    + "tree \"Reports.WelririxReports.Human Resources.Positions#6\"\nrule OnTreeSelect\nshow ebAttachments\nshow ebCatalogID");
                Assert.Contains("child Welririx.Core.Attachments.ExistingCatalogsPopupApplet (Welririx.Core.Attachments.AttachmentInfo", sOut);
                Assert.Contains("ebAttachments EditBox = ATT-0002", sOut);
                Assert.Contains("ebCatalogID EditBox = CAT-FORMS", sOut);
                Assert.Equal("2", (string)SavedReport(oSite, "6").Attribute("attachmentKey"));

                // the correspondence report's catalog box; a key that no longer exists shows nothing
                sOut = oSite.Run(OpenGeneral3.Replace(Open, "") + "rule CatalogPopupRule\nreturn 1\nshow ebAttachmentCatalog");
                // The correspondence report's catalog popup returns key 1, and the box shows that
                // catalog's id.
                Assert.Contains("ebAttachmentCatalog EditBox = CAT-POLICIES", sOut);
                // The saved file is rewritten with key 9 before the manager is opened again.
                File.WriteAllText(oSite.SavedFile, File.ReadAllText(oSite.SavedFile).Replace("attachmentKey=\"2\"", "attachmentKey=\"9\""));
                sOut = oSite.Run(OpenPositions6 + "show ebAttachments");
                Assert.Contains("ebAttachments EditBox = \n", sOut.Replace("\r", ""));
            }
        }

        [Fact]
        public void CorrespondenceSetupNameIsShownAndSaved()
        {
            using (var oSite = new HostedSite())
            {
                string sOut = oSite.Run(OpenGeneral3 + "rule OnClickCorrespondanceProcessSetup\nreturn Welcome Letters\n"
                    + "rule OnClickCorrespondanceProcessSetup\nreturn\nshow ebCorrespondanceProcessSetup\nrule DefaultSaveRule");
                // The first open and the open after a name has been returned pass different final
                // arguments, as the two lines show.
                Assert.Contains("child Welririx.Core.Correspondence.CorrespondenceSetupApplet 8 1 1\n", sOut.Replace("\r", ""));
                Assert.Contains("child Welririx.Core.Correspondence.CorrespondenceSetupApplet 8 1 801", sOut);
                // The second return is empty and leaves the name from the first return in place.
                Assert.Contains("ebCorrespondanceProcessSetup EditBox = Welcome Letters", sOut);
                Assert.Equal("Welcome Letters", (string)SavedReport(oSite, "3").Attribute("correspondanceProcessSetup"));
            }
        }

        [Fact]
        public void ACancelledNewSetupLeavesTheBoxAlone()
        {
            using (var oSite = new HostedSite())
            {
                string sOut = oSite.Run(OpenGeneral3 + "rule OnClickCorrespondanceProcessSetup\nreturn\nshow ebCorrespondanceProcessSetup");
                // An empty return from a fresh setup prints no result and stores nothing.
                Assert.DoesNotContain("result", sOut);
                Assert.DoesNotContain("store", sOut);
                Assert.Contains("ebCorrespondanceProcessSetup EditBox = \n", sOut.Replace("\r", ""));
            }
        }

        [Fact]
        public void BusinessObjectComponentIsChosenAndSaved()
        {
            using (var oSite = new HostedSite())
            {
                // The component name returned from the business object picker is shown and saved
                // as businessObjectComponent.
                string sOut = oSite.Run(OpenGeneral3 + "rule OnSelectBusinessObjectComponent\nreturn Welririx.Resources.Position\nshow ebBOComponent\nrule DefaultSaveRule");
                Assert.Contains("child Welririx.Core.Reporting.ReportBoApplet", sOut);
                Assert.Contains("ebBOComponent EditBox = Welririx.Resources.Position", sOut);
                Assert.Equal("Welririx.Resources.Position", (string)SavedReport(oSite, "3").Attribute("businessObjectComponent"));
            }
        }
    }
}
