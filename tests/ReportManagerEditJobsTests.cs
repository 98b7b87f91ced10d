/*
 * Drives the Report Manager applet through HostedSite scripts and checks both the command text
 * each Run returns and the configuration file found at SavedFile. A script is a newline-separated
 * list of host commands: open the applet, select tree nodes, set controls, fire rules, answer
 * message boxes or return popup values, and usually end with DefaultSaveRule to write the file.
 * Within one using block the site keeps the applet's state between Run calls, so a later script
 * can continue where an earlier one stopped without opening the applet again. Checks match
 * substrings because the output interleaves many commands.
 */
using System.IO;
using Xunit;

namespace Welririx.Reports.Tests
{
    /// <summary>Report Manager jobs on pages, shown reports, saving, parameters and the SSRS
    /// server, through the host runner.</summary>
    public class ReportManagerEditJobsTests
    {
        /// <summary>
        /// Script prefix that opens the applet before the test's own commands.
        /// </summary>
        private const string Open = "open Welririx.Core.Reports.ReportsManagerApplet\n";
        /// <summary>
        /// Node id of the Employee Details page with an opening quote but no closing one; tests
        /// append #4 plus a quote for a report, or just a quote for the page, so ids with spaces
        /// stay one argument.
        /// </summary>
        private const string Details = "\"Reports.WelririxReports.Human Resources.Employees.Employee Details";

        /// <summary>
        /// OnAddPage opens the add-page popup, the tree line picks an applet and page in it with
        /// the #applet|page form, and OnSelect closes the popup with that pair; the applet then
        /// shows the Employees family expanded, adds a New Report under the page and selects it.
        /// </summary>
        [Fact]
        public void AddPage()
        {
            using (var oSite = new HostedSite())
            {
                string sOut = oSite.Run(Open + "rule OnAddPage\ntree \"#Welririx.Resources.EmployeeApplet|Absences\"\nrule OnSelect\nrule DefaultSaveRule");
                Assert.Contains("child Welririx.Core.Reports.AddPagePopupApplet", sOut);
                Assert.Contains("close Welririx.Core.Reports.AddPagePopupApplet Welririx.Resources.EmployeeApplet Absences", sOut);
                Assert.Contains("[Reports.WelririxReports.Human Resources.Employees \"Employees\" Unknown three-state expanded", sOut);
                Assert.Contains("[Reports.WelririxReports.Human Resources.Employees.Employee Absences#8 \"New Report\"", sOut);
                Assert.Contains("CmdTreeSelectNode tree Reports.WelririxReports.Human Resources.Employees.Employee Absences#8", sOut);
                // The regex allows any whitespace between the new PAGE and its REPORT, so it pins
                // the pairing and not the formatting.
                Assert.Matches("<PAGE applet=\"Welririx.Resources.EmployeeApplet\" name=\"Absences\">\\s*<REPORT id=\"8\"", File.ReadAllText(oSite.SavedFile));
            }
        }

        [Fact]
        public void AddPageThatExistsShowsPageExist()
        {
            using (var oSite = new HostedSite())
            {
                // Details is already in the seed configuration, so choosing it again only brings
                // an Info message and no node gets selected.
                string sOut = oSite.Run(Open + "rule OnAddPage\ntree \"#Welririx.Resources.EmployeeApplet|Details\"\nrule OnSelect");
                Assert.Contains("messagebox Info \"\" \"This page is already in the reports configuration.\"", sOut);
                Assert.DoesNotContain("CmdTreeSelectNode", sOut);
            }
        }

        [Fact]
        public void DeletePage()
        {
            using (var oSite = new HostedSite())
            {
                // Report #4 first gets a formula through the popup (the return line answers it);
                // then the page itself is selected, deleted and the YesNo prompt confirmed.
                string sOut = oSite.Run(Open + "tree " + Details + "#4\"\nrule OnTreeSelect\nrule OnPopupFormula\nreturn \"return true;\"\n"
                    + "tree " + Details + "\"\nrule OnDeletePage\nanswer yes\nrule DefaultSaveRule");
                // the group nodes offer no Delete Page
                Assert.Contains("[Reports.GeneralReports \"General Reports\" menu=OnAddReport]", sOut);
                Assert.Contains("messagebox YesNo \"Delete Page\" \"Delete the page \"Employee Details\" and all its reports?\"", sOut);
                // Cuts the output at the first Delete Page, which is the prompt's title, so the
                // following checks see only what the confirmed delete produced; the check before
                // guarantees IndexOf is not -1.
                sOut = sOut.Substring(sOut.IndexOf("Delete Page"));
                // Deleting the page also removes the stored formula handler of its report, named
                // after applet, page and report id.
                Assert.Contains("store handler AllowReport_Welririx_Resources_EmployeeApplet_Details_4 deleted", sOut);
                Assert.Contains("swap userControlContainer ~/Welririx/Core/Reports/Blank.ascx", sOut);
                // The trailing newline stops an id from matching longer ids below it; the page and
                // the Employees family it emptied are removed while Human Resources stays, since
                // Positions is still in it.
                Assert.Contains("CmdTreeDeleteNode tree Reports.WelririxReports.Human Resources.Employees.Employee Details\n", sOut);
                Assert.Contains("CmdTreeDeleteNode tree Reports.WelririxReports.Human Resources.Employees\n", sOut);
                Assert.DoesNotContain("CmdTreeDeleteNode tree Reports.WelririxReports.Human Resources\n", sOut);
                string sSaved = File.ReadAllText(oSite.SavedFile);
                Assert.DoesNotContain("name=\"Details\"", sSaved);
                Assert.Contains("name=\"Positions\"", sSaved);

                // the only Welririx page left goes with its family, but the group stays and takes a new page
                sOut = oSite.Run("tree \"Reports.WelririxReports.Human Resources.Positions\"\nrule OnDeletePage\nanswer yes\n"
                    + "tree Reports.WelririxReports\nrule OnAddPage\ntree \"#Welririx.Resources.EmployeeApplet|Absences\"\nrule OnSelect\nrule DefaultSaveRule");
                Assert.Contains("CmdTreeDeleteNode tree Reports.WelririxReports.Human Resources\n", sOut);
                Assert.DoesNotContain("CmdTreeDeleteNode tree Reports.WelririxReports\n", sOut);
                Assert.Contains("CmdTreeSelectNode tree Reports.WelririxReports.Human Resources.Employees.Employee Absences#8", sOut);
                // The second save rewrites the file, so it is read again.
                sSaved = File.ReadAllText(oSite.SavedFile);
                Assert.DoesNotContain("name=\"Positions\"", sSaved);
                Assert.Contains("name=\"Absences\"", sSaved);
            }
        }

        [Fact]
        public void ShowOrHideReports()
        {
            using (var oSite = new HostedSite())
            {
                // The Opts line selects Opts and carries the tree's pending check changes, + for
                // the Employees family and - for Position Chart #6; selecting and saving applies
                // them.
                string sOut = oSite.Run(Open + "tree Opts \"+Reports.WelririxReports.Human Resources.Employees\" \"-Reports.WelririxReports.Human Resources.Positions#6\"\n"
                    + "rule OnTreeSelect\ntree Opts\nrule DefaultSaveRule");
                // A successful save resets the tree's change list; a failed save leaves it in
                // place, as the export-folder test in ReportManagerJobsTests shows.
                Assert.Contains("CmdTreeResetStateChangeList tree", sOut);
                string sSaved = File.ReadAllText(oSite.SavedFile);
                Assert.Contains("displayText=\"Employee Card\" listOrder=\"2\" url=\"http://localhost/cards\" show=\"true\"", sSaved);
                // listOrder directly after displayText shows Position Chart was written without
                // show="true".
                Assert.Contains("displayText=\"Position Chart\" listOrder=\"1\"", sSaved);
            }
        }

        [Fact]
        public void HideAllSSRSDorverenReports()
        {
            using (var oSite = new HostedSite())
            {
                // OnDisableAllSSRSReports rebuilds the whole tree, so OnExpandChildren on General
                // Reports is needed before its reports are listed again.
                string sOut = oSite.Run(Open + "rule OnDisableAllSSRSReports\ntree Reports.GeneralReports\nrule OnExpandChildren\nrule DefaultSaveRule");
                // Keeps only the output after the rebuild sequence (delete Opts and Reports,
                // re-add the roots), so the check states read below come from the rebuilt tree and
                // not from the first load.
                sOut = sOut.Substring(sOut.IndexOf("CmdTreeDeleteNode tree Opts\ncommand CmdTreeDeleteNode tree Reports\ncommand CmdAddRootTreeNode tree [Opts"));
                // The SSRSDorverenReport Employee List ends up unchecked while Absence Summary
                // keeps its check.
                Assert.Contains("[Reports.GeneralReports#1 \"Employee List\" Unchecked", sOut);
                Assert.Contains("[Reports.GeneralReports#2 \"Absence Summary\" Checked", sOut);
                string sSaved = File.ReadAllText(oSite.SavedFile);
                Assert.Contains("type=\"SSRSDorverenReport\" displayText=\"Employee List\" listOrder=\"1\"", sSaved);
                Assert.Contains("displayText=\"Absence Summary\" show=\"true\"", sSaved);
            }
        }

        [Fact]
        public void SaveWritesTheConfiguration()
        {
            // The setting string gives the host a user name, which the save writes into an XML
            // comment in the file.
            using (var oSite = new HostedSite("UserName=jane"))
            {
                // Report #4 is turned from an SSRSReport into a FileSystemReport: the type is set,
                // OnReportTypeChanged runs, then the file path is picked before saving.
                oSite.Run(Open + "tree " + Details + "#4\"\nrule OnTreeSelect\nset ddReportType FileSystemReport\nrule OnReportTypeChanged\n"
                    + "set ddFilePath Reports/Details.pdf\nrule DefaultSaveRule");
                string sSaved = File.ReadAllText(oSite.SavedFile);
                Assert.Contains("<!-- Edited by user jane in the Report Manager Applet -->", sSaved);
                // the SSRS url and all parameters are gone
                Assert.Contains("<REPORT id=\"4\" type=\"FileSystemReport\" displayText=\"Employee Details\" show=\"true\" listOrder=\"1\" filename=\"Reports/Details.pdf\" />", sSaved);
                Assert.DoesNotContain("FromDate", sSaved);
            }
        }

        [Fact]
        public void CancelClosesWithoutSaving()
        {
            using (var oSite = new HostedSite())
            {
                // A report is added and the applet cancelled, so no file may appear at SavedFile.
                string sOut = oSite.Run(Open + "tree Reports.GeneralReports\nrule OnAddReport\nrule OnCancel");
                Assert.Contains("close Welririx.Core.Reports.ReportsManagerApplet", sOut);
                Assert.False(File.Exists(oSite.SavedFile));
                // Reopening in the same site reloads the configuration: report #3 is still listed
                // and the New Report added before the cancel is gone.
                sOut = oSite.Run(Open + "tree Reports.GeneralReports\nrule OnExpandChildren");
                Assert.Contains("Reports.GeneralReports#3", sOut);
                Assert.DoesNotContain("New Report", sOut);
            }
        }

        [Fact]
        public void EditReportParameters()
        {
            using (var oSite = new HostedSite())
            {
                // Adds a component list parameter, renames user option FromDate to StartDate
                // through its former name, deletes query parameter Format and adds Lang=en;
                // SaveGridData applies the grid edits and the show lines print the grids
                // afterwards.
                string sOut = oSite.Run(Open + "tree " + Details + "#4\"\nrule OnTreeSelect\n"
                    + "grid gdParameters add gcParamName=EmpId gcComponentId=Employee\n"
                    + "grid gdOptions update gcFormerOptionName=FromDate gcOptionName=StartDate gcUserPrompt=Start\n"
                    + "grid gdQueryParameters delete Format\ngrid gdQueryParameters add gcQueryParamName=Lang gcValue=en\n"
                    + "rule SaveGridData\nshow gdParameters\nshow gdOptions\nrule DefaultSaveRule");
                // Each row prints the name twice, then the component id or the prompt.
                Assert.Contains("gdParameters Grid \"Component list parameters\" [EmpId|EmpId|Employee]", sOut);
                Assert.Contains("gdOptions Grid \"User options\" [StartDate|StartDate|Start]", sOut);
                // The saved REPORT lists the user prompt, component and static query parameters in
                // that order, with nothing else before its close tag.
                Assert.Matches("<USERPROMPTPARAMETER name=\"StartDate\" userPrompt=\"Start\" />\\s*<COMPONENTPARAMETER name=\"EmpId\" componentListId=\"Employee\" />\\s*<STATICQUERYPARAMETER name=\"Lang\" value=\"en\" />\\s*</REPORT>",
                    File.ReadAllText(oSite.SavedFile));
            }
        }

        [Fact]
        public void NameInUseAndDashboardList()
        {
            using (var oSite = new HostedSite())
            {
                // Appends a Dashboard page (applet and name dboard) holding report #9 before the
                // applet opens, so the Dashboard group has a report to select.
                File.WriteAllText(oSite.ConfigFile, File.ReadAllText(oSite.ConfigFile).Replace("</REPORTS>",
                    "<PAGE applet=\"dboard\" name=\"dboard\"><REPORT id=\"9\" type=\"SSRSReport\" displayText=\"Gauge\" listOrder=\"1\" /></PAGE></REPORTS>"));
                // a used name is refused with a message; the other rows are still applied
                string sOut = oSite.Run(Open + "tree " + Details + "#4\"\nrule OnTreeSelect\n"
                    + "grid gdParameters add gcParamName=Format gcComponentId=X\ngrid gdParameters add gcParamName=EmpId gcComponentId=Employee\n"
                    + "grid gdQueryParameters update gcFormerQueryParamName=Format gcQueryParamName=FromDate gcValue=Short\n"
                    + "rule SaveGridData\nshow gdParameters\nshow gdQueryParameters");
                // Counts occurrences by splitting: two refusals give three pieces, and 3 - 1 = 2.
                // Format is refused as a component parameter because a query parameter has that
                // name, and renaming query parameter Format to FromDate is refused because user
                // option FromDate exists.
                Assert.Equal(2, sOut.Split(new[] { "messagebox Error \"\" \"The parameter name is already in use\"" }, 0).Length - 1);
                // The newline right after the EmpId row shows it is the only component row, so the
                // refused Format row was not kept.
                Assert.Contains("Grid \"Component list parameters\" [EmpId|EmpId|Employee]\n", sOut);
                // The refused rename leaves the Format row with its old value Long, not Short.
                Assert.Contains("Grid \"Query parameters\" [Format|Format|Long]\n", sOut);
                // a Dashboard report shows the fixed list
                sOut = oSite.Run("tree Reports.DashboardReports#9\nrule OnTreeSelect\nshow gdParameters");
                Assert.Contains("[ItemKey|ItemKey|Key of the item the dashboard shows] [EmpId|EmpId|", sOut);
                // The last fixed row has empty name columns and holds only a note.
                Assert.Contains("[||Other parameters are passed in by name]", sOut);
            }
        }

        [Fact]
        public void OpenSSRSReportManagerAndBuilder()
        {
            using (var oSite = new HostedSite())
            {
                // Both rules open an outside window of 1024 by 768; the manager window uses the
                // configured manager url and the builder window a path on the report server url.
                string sOut = oSite.Run(Open + "rule OnOpenSSRSReportManager\nrule OnOpenSSRSReportBuilder");
                Assert.Contains("command CmdOpenNonWelririxWindow http://localhost/Reports 1024 768", sOut);
                Assert.Contains("command CmdOpenNonWelririxWindow http://localhost/ReportServer/ReportBuilder/ReportBuilder_3_0_0_0.application 1024 768", sOut);
            }
        }

        [Fact]
        public void SSRSRemoteErrors()
        {
            using (var oSite = new HostedSite())
            {
                // Selecting Opts loads the options editor whose web service url the two rules use;
                // each rule makes the server call (the ssrs line) and then reports the new state.
                string sOut = oSite.Run(Open + "tree Opts\nrule OnTreeSelect\nrule enableRemoteErrorsLabel_Rule\nrule disableRemoteErrorsLabel_Rule");
                Assert.Contains("ssrs http://localhost/ReportServer EnableRemoteErrors=True\nmessagebox Info \"\" \"Remote errors are now enabled on the report server.\"", sOut);
                Assert.Contains("ssrs http://localhost/ReportServer EnableRemoteErrors=False\nmessagebox Info \"\" \"Remote errors are now disabled on the report server.\"", sOut);
            }
        }

        [Fact]
        public void FailingServerAndNoUrl()
        {
            using (var oSite = new HostedSite())
            {
                // With the unreachable url the rule ends in an Error result carrying the exception
                // text, and no ssrs call is recorded.
                string sOut = oSite.Run(Open + "tree Opts\nrule OnTreeSelect\nset ebSSRSReportWebServiceUrl ftp://nowhere\nrule enableRemoteErrorsLabel_Rule");
                Assert.Contains("result Error -1 System.InvalidOperationException: The report server at 'ftp://nowhere' cannot be reached.", sOut);
                Assert.DoesNotContain("ssrs ", sOut);
                // set with no value clears the url; the rule then only asks for it, and Equal
                // checks that this message is the whole output.
                sOut = oSite.Run("set ebSSRSReportWebServiceUrl\nrule disableRemoteErrorsLabel_Rule");
                Assert.Equal("\nmessagebox Info \"\" \"Enter the SSRS report web service url first.\"\n", sOut);
            }
        }

        [Fact]
        public void OptionToggles()
        {
            using (var oSite = new HostedSite())
            {
                // Each radio choice enables one control of its pair and disables the other: Custom
                // disables the drop-down and PreConfigured the edit box. The same holds for the
                // new-report options on reports #4 and #5 and on General report #2.
                string sOut = oSite.Run(Open + "tree Opts\nrule OnTreeSelect\n"
                    + "set radUrlCustom True\nrule OnChangeUrlOption\nshow ddDefaultUrl\nshow ebDefaultUrl\n"
                    + "set radUrlPreConfigured True\nrule OnChangeUrlOption\nshow ddDefaultUrl\nshow ebDefaultUrl\n"
                    + "set radCryCustom True\nrule OnChangeCrystalOption\nshow ddDefaultFileBasePath\n"
                    + "tree " + Details + "#4\"\nrule OnTreeSelect\nset radUrlCustom True\nrule OnChangeUrlNewReportOption\nshow ddUrl\n"
                    + "tree " + Details + "#5\"\nrule OnTreeSelect\nset radCryEntCustom True\nrule OnChangeCrystalNewReportOption\nshow ddCrystalEnterprisePath\n"
                    + "tree Reports.GeneralReports#2\nrule OnTreeSelect\nset radCECustom True\nrule OnChangeCENewReportOption\nshow ddBasePath\nshow ebBasePath");
                Assert.Contains("ddDefaultUrl DropDownBox Enabled=false =", sOut);
                Assert.Contains("ebDefaultUrl EditBox =", sOut);
                Assert.Contains("ddDefaultUrl DropDownBox =", sOut);
                Assert.Contains("ebDefaultUrl EditBox Enabled=false =", sOut);
                Assert.Contains("ddDefaultFileBasePath DropDownBox Enabled=false =", sOut);
                Assert.Contains("ddUrl DropDownBox Enabled=false =", sOut);
                Assert.Contains("ddCrystalEnterprisePath DropDownBox Enabled=false =", sOut);
                Assert.Contains("ddBasePath DropDownBox Enabled=false =", sOut);
                Assert.Contains("ebBasePath EditBox =", sOut);
            }
        }

        [Fact]
        public void DeleteReportAnswerDeletesTheConfirmedReport()
        {
            using (var oSite = new HostedSite())
            {
                // the tree's action node moves before the answer
                string sOut = oSite.Run(Open + "tree Reports.GeneralReports#2\nrule OnDeleteReport\ntree Reports.GeneralReports#3\nanswer yes\nrule DefaultSaveRule");
                // Report #2, the one the prompt was raised for, is the one removed, though #3 was
                // selected before the yes.
                Assert.Contains("CmdTreeDeleteNode tree Reports.GeneralReports#2", sOut);
                string sSaved = File.ReadAllText(oSite.SavedFile);
                Assert.DoesNotContain("Absence Summary", sSaved);
                Assert.Contains("Welcome Letter", sSaved);
            }
        }
    }
}
