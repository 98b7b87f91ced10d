/*
 * Exercises the reports configuration model against two XML texts written to a temporary folder.
 * One is a content configuration that places applet pages under menu families; the other is a
 * reports configuration whose pages hold the reports. ModelData.Load points the server
 * application's ContentConfigFile setting at the content text, resets the server application,
 * loads a fresh copy of the reports text and can merge menu details into the pages. Every test
 * therefore starts from the same model, which it then clones, edits, saves, reloads or queries.
 * TestUser supplies the licences that a formula lookup is checked against.
 */
using System;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Xunit;

namespace Welririx.Reports.Tests
{
    /// <summary>
    /// Temp-folder data for the model and hierarchy tests: a content configuration (set as
    /// the stand-in's ContentConfigFile) and a reports configuration.
    /// </summary>
    public static class ModelData
    {
        /// <summary>
        /// Menu tree used for page details: Details and Absences sit under the Employees subfamily
        /// of Human Resources, Positions sits directly under that family, and Runs sits under the
        /// Payroll family, whose licence attribute is the only one in this text.
        /// </summary>
        public const string Content = @"<CONTENT><GROUPING name=""Menu Groupings"">
  <FAMILY name=""Human Resources""><SUBFAMILY name=""Employees"">
    <APPLET mon=""Welririx.Resources.EmployeeApplet"" title=""Employee Manager"">
      <PAGE name=""Details"" title=""Employee Details"" /><PAGE name=""Absences"" title=""Employee Absences"" />
    </APPLET></SUBFAMILY>
    <APPLET mon=""Welririx.Resources.PositionApplet"" title=""Positions""><PAGE name=""Positions"" title=""Positions"" /></APPLET>
  </FAMILY>
  <FAMILY name=""Payroll"" license=""PAYROLL""><APPLET mon=""Welririx.Payroll.PayrollApplet"" title=""Payroll""><PAGE name=""Runs"" title=""Payroll Runs"" /></APPLET></FAMILY>
</GROUPING></CONTENT>";

        /// <summary>
        /// Seven reports on five pages. The Old page's applet has no entry in the content text, and
        /// its report repeats id 7; the load renumbers that report to 8, so reports added later
        /// start at 9.
        /// </summary>
        public const string Reports = @"<REPORTS defaultBaseUrl=""http://a"">
  <PAGE applet=""general"" name=""general"">
    <REPORT id=""1"" type=""SSRSDorverenReport"" displayText=""G1"" show=""true"" listOrder=""1"" url=""/r/g1"" />
    <REPORT id=""2"" type=""CrystalEmbeddedReport"" displayText=""G2"" listOrder=""2"" fileBasePath=""C:\r\"" />
  </PAGE>
  <PAGE applet=""Welririx.Resources.EmployeeApplet"" name=""Details"">
    <REPORT id=""4"" type=""SSRSReport"" displayText=""D1"" show=""true"" listOrder=""1"" url=""http://a"" />
    <REPORT id=""5"" type=""UrlReport"" displayText=""D2"" listOrder=""2"" url=""http://b"" crystalEnterprisePath=""/ce"" fileBasePath=""C:\r\"" />
  </PAGE>
  <PAGE applet=""Welririx.Resources.PositionApplet"" name=""Positions""><REPORT id=""6"" type=""SSRSReport"" displayText=""P1"" show=""true"" url=""http://a"" /></PAGE>
  <PAGE applet=""Welririx.Payroll.PayrollApplet"" name=""Runs""><REPORT id=""7"" type=""SSRSReport"" displayText=""R1"" show=""true"" /></PAGE>
  <PAGE applet=""Welririx.Gone.GoneApplet"" name=""Old""><REPORT id=""7"" type=""SSRSReport"" displayText=""O1"" /></PAGE>
</REPORTS>";

        /// <summary>
        /// Evaluated once per run, so every TempFile call in the run writes into the same
        /// GUID-named folder.
        /// </summary>
        private static readonly string s_Folder = Path.Combine(Path.GetTempPath(), "welririx-model-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Creates the folder on each call, since CreateDirectory does nothing when the folder
        /// exists, and overwrites any file already of that name.
        /// </summary>
        public static string TempFile(string name, string text)
        {
            Directory.CreateDirectory(s_Folder);
            string path = Path.Combine(s_Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Loads the test configuration with the test content configuration in use.</summary>
        public static ReportsConfig Load(bool contentDetails = true)
        {
            // The setting is written before Reset is called, and both happen before the reports
            // load, so content details come from this text. The content file name is fixed and
            // overwritten on each load, while the reports file gets a new GUID name each time.
            Welririx.UI.Web.ServerApplication.Settings["ContentConfigFile"] = TempFile("ContentConfig.xml", Content);
            Welririx.UI.Web.ServerApplication.Reset();
            ReportsConfig config = ReportsConfig.Load(TempFile(Guid.NewGuid().ToString("N") + ".xml", Reports));
            // When false, pages keep only what the reports text holds: no menu ancestry, title or
            // licence from the content text.
            if (contentDetails) config.LoadReportContentDetails();
            return config;
        }
    }

    /// <summary>
    /// Grants exactly the licences in the array, by exact string match; with the default empty
    /// array, no licensed family is available.
    /// </summary>
    public class TestUser : IAccessUser
    {
        public string[] Licenses = new string[0];
        public bool HasPurchasedServerLicense(string license) { return Licenses.Contains(license); }
        public bool IsReportAuthor { get { return true; } }
        public string UserName { get { return "tester"; } }
    }

    /// <summary>
    /// Tests in this collection never run in parallel with each other, because they all write the
    /// shared ServerApplication settings.
    /// </summary>
    [Collection("ServerApplication")]
    public class ConfigurationModelTests
    {
        [Fact]
        public void CloneIsIndependentAndKeepsContentDetails()
        {
            ReportsConfig original = ModelData.Load();
            ReportsConfig clone = (ReportsConfig)original.CreateWritableClone();
            // Applet and page names are matched without regard to case: a lower-case applet name
            // and an upper-case page name still find Employee Details.
            PageConfigElement page = clone.Config.GetPage("welririx.resources.employeeapplet", "DETAILS");
            // Ancestry runs from the innermost menu level outward: the subfamily Employees first,
            // then the family Human Resources.
            Assert.Equal(new[] { "Employees", "Human Resources" }, page.MenuAncestry);
            // NotSame shows that the clone holds its own ancestry array rather than sharing the
            // original's.
            Assert.NotSame(original.Config.GetPage("Welririx.Resources.EmployeeApplet", "Details").MenuAncestry, page.MenuAncestry);

            // Each of these four edits changes only the clone; the asserts below read the original
            // and find the loaded values intact.
            page.GetReport("4").DisplayText = "changed";
            page.DeleteReport("5");
            clone.Config.DeletePage("Welririx.Resources.PositionApplet", "Positions");
            clone.Config.DefaultBaseUrl = "http://changed";

            PageConfigElement originalPage = original.Config.GetPage("Welririx.Resources.EmployeeApplet", "Details");
            Assert.Equal("D1", originalPage.GetReport("4").DisplayText);
            Assert.NotNull(originalPage.GetReport("5"));
            Assert.NotNull(original.Config.GetPage("Welririx.Resources.PositionApplet", "Positions"));
            Assert.Equal("http://a", original.Config.DefaultBaseUrl);
        }

        [Fact]
        public void SaveThenLoadKeepsEveryValue()
        {
            ReportsConfig config = ModelData.Load(false);
            config.Config.ArrangeInAlphaOrder = true;
            config.Config.AdHocReportsReportType = AdHocReportsReportTypes.Xslt;
            config.Config.AdHocReportsXslPath = "x.xsl";
            ReportConfigElement report = config.Config.GetGeneralReports().GetReport("2");
            report.AttachmentKey = 12;
            report.AccessId = 3;
            report.Show = true;
            report.UsesDefaultPath = true;
            report.AddStaticQueryParameter("Q", "v");
            // An empty file is written first so that FilePath names an existing file in the
            // temporary folder.
            config.FilePath = ModelData.TempFile("saved.xml", "");
            config.Save("Edited by user a--b");

            // XML comments may not contain a double hyphen, so Save writes the text with a space
            // inserted between the two hyphens.
            Assert.Contains("<!-- Edited by user a- -b -->", File.ReadAllText(config.FilePath));
            ReportsConfig loaded = ReportsConfig.Load(config.FilePath);
            Assert.True(loaded.Config.ArrangeInAlphaOrder);
            Assert.Equal(AdHocReportsReportTypes.Xslt, loaded.Config.AdHocReportsReportType);
            Assert.Equal("x.xsl", loaded.Config.AdHocReportsXslPath);
            ReportConfigElement again = loaded.Config.GetGeneralReports().GetReport("2");
            Assert.Equal(12, again.AttachmentKey);
            Assert.Equal(3, again.AccessId);
            Assert.True(again.Show && again.UsesDefaultPath);
            Assert.Equal(ReportType.CrystalEmbeddedReport, again.ReportType);
            Assert.Equal("v", again.StaticQueryParameters.Single().Value);
            // Report 1 never had an attachment key, and the round trip keeps it null rather than
            // writing a default.
            Assert.Null(loaded.Config.GetGeneralReports().GetReport("1").AttachmentKey);
            // All five pages survive saving, including the Old page, whose applet has no menu
            // entry.
            Assert.Equal(5, loaded.Config.Pages.Count());
        }

        [Fact]
        public void ContentDetailsComeFromTheMenuGroupings()
        {
            ReportsConfig config = ModelData.Load();
            PageConfigElement details = config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Details");
            Assert.Equal("Employee Details", details.PageTitle);
            // Human Resources carries no licence attribute, so the page's licence is null.
            Assert.Null(details.License);
            PageConfigElement runs = config.Config.GetPage("Welririx.Payroll.PayrollApplet", "Runs");
            // Runs sits directly under Payroll with no subfamily, so its ancestry has one entry,
            // and the page takes the family's PAYROLL licence.
            Assert.Equal(new[] { "Payroll" }, runs.MenuAncestry);
            Assert.Equal("PAYROLL", runs.License);
            PageConfigElement missing = config.Config.GetPage("Welririx.Gone.GoneApplet", "Old");
            // With no menu entry, the ancestry stays null and the title falls back to the page
            // name.
            Assert.Null(missing.MenuAncestry);
            Assert.Equal("Old", missing.PageTitle);
        }

        [Fact]
        public void RepeatedReportIdsAreMadeUnique()
        {
            ReportsConfig config = ModelData.Load(false);
            // UniqueId is compared across all pages, so the repeated 7 on the Old page must come
            // out different from the 7 on Runs.
            int[] ids = config.Config.Pages.SelectMany(p => p.Reports).Select(r => r.UniqueId).ToArray();
            Assert.Equal(ids.Length, ids.Distinct().Count());
            // The repeated id becomes 8, one above the highest id loaded.
            Assert.Equal("8", config.Config.GetPage("Welririx.Gone.GoneApplet", "Old").Reports.Single().ReportId);
        }

        [Fact]
        public void PagesAndReportsAreAddedAndDeleted()
        {
            ReportsConfig config = ModelData.Load(false);
            // Content details were not loaded, yet the new page gets its ancestry and title, so
            // AddPage looks these up for the page it creates.
            PageConfigElement page = config.Config.AddPage("Welririx.Resources.EmployeeApplet", "Absences");
            Assert.Equal(new[] { "Employees", "Human Resources" }, page.MenuAncestry);
            Assert.Equal("Employee Absences", page.PageTitle);
            Assert.Same(page, config.Config.GetPage("welririx.resources.employeeapplet", "absences"));

            ReportConfigElement first = page.AddNewReport(ReportType.DorverenReport, "New Report");
            ReportConfigElement second = page.AddNewReport(ReportType.SSRSReport, "Other");
            // Ids continue after 8, the highest id after renumbering: the first new report is 9
            // and the second is 10.
            Assert.Equal(9, first.UniqueId);
            Assert.Equal("10", second.ReportId);
            // List order is counted within the page, starting at 1 on the newly added empty page.
            Assert.Equal(new[] { 1, 2 }, new[] { first.ReportListOrder, second.ReportListOrder });
            Assert.Same(page, first.Page);
            page.DeleteReport("9");
            Assert.Null(page.GetReport("9"));
            Assert.Same(second, page.Reports.Single());

            config.Config.DeletePage("Welririx.Resources.EmployeeApplet", "Absences");
            Assert.Null(config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Absences"));
        }

        [Fact]
        public void DashboardPageIsCreatedOnce()
        {
            ReportsConfig config = ModelData.Load(false);
            // The loaded text has no dashboard page, so the getter returns null until
            // CreateOrGetDashboardReports adds one.
            Assert.Null(config.Config.GetDashboardReports());
            PageConfigElement dashboard = config.Config.CreateOrGetDashboardReports();
            Assert.Same(dashboard, config.Config.CreateOrGetDashboardReports());
            Assert.True(dashboard.AddNewReport(ReportType.SSRSReport, "d").IsOnDashboardPage);
            Assert.False(config.Config.GetGeneralReports().GetReport("1").IsOnDashboardPage);
        }

        [Fact]
        public void ParametersAreAddedRenamedAndDeleted()
        {
            ReportConfigElement report = ModelData.Load(false).Config.GetGeneralReports().GetReport("1");
            report.AddComponentParameter("EmpId", "Employee");
            report.AddUserPromptParameter("From", "From date");
            report.AddStaticQueryParameter("Mode", "1");
            // GetParameter searches the component, user prompt and static query parameters alike
            // and returns the element of the matching kind; a name found in none of them gives
            // null.
            Assert.IsType<ComponentParameterConfigElement>(report.GetParameter("EmpId"));
            Assert.IsType<UserPromptParameterConfigElement>(report.GetParameter("From"));
            Assert.IsType<StaticQueryParameterConfigElement>(report.GetParameter("Mode"));
            Assert.Null(report.GetParameter("Other"));

            // A rename onto a name in use is refused by the caller through GetParameter.
            Assert.NotNull(report.GetParameter("Mode"));
            // Deleting a parameter and adding one under a new name is how a component parameter is
            // renamed here.
            report.DeleteParameter("EmpId");
            report.AddComponentParameter("PersonId", "Person");
            Assert.Equal("Person", report.ComponentParameters.Single(p => p.Name == "PersonId").ComponentListId);
            Assert.Null(report.GetParameter("EmpId"));

            report.DeleteParameter("From");
            // Deleting a name that is already gone raises no error and leaves the other parameters
            // as they are.
            report.DeleteParameter("From");
            Assert.Empty(report.UserOptionParameters);
            Assert.Equal("1", report.StaticQueryParameters.Single().Value);
        }

        [Fact]
        public void InUseListsAreDistinctAndNotEmpty()
        {
            ReportsConfig config = ModelData.Load(false);
            // Each url appears once, in order of first use: the one shared by reports 4 and 6 is
            // listed once, and report 7, which has no url, adds nothing.
            Assert.Equal(new[] { "/r/g1", "http://a", "http://b" }, config.GetUrlsInUse());
            // Filtering by SSRSReport drops report 1, whose type is SSRSDorverenReport, and report
            // 5, which is a UrlReport.
            Assert.Equal(new[] { "http://a" }, config.GetUrlsInUse(ReportType.SSRSReport));
            // Reports 2 and 5 share one file base path, so the list holds it once.
            Assert.Equal(new[] { @"C:\r\" }, config.GetFileBasePathsInUse());
            Assert.Equal(new[] { "/ce" }, config.GetCrystalEnterprisePathsInUse());
        }

        [Fact]
        public void GetFormulaFindsTheHandlerByMethodName()
        {
            // The new page receives reports 9 and 10, since the loaded ids end at 8.
            PageConfigElement page = ModelData.Load(false).Config.AddPage("Test.FormulaApplet", "P");
            ReportConfigElement withFormula = page.AddNewReport(ReportType.FormulaReport, "f");
            ReportConfigElement without = page.AddNewReport(ReportType.FormulaReport, "g");
            // The name is AllowReport, the applet with dots turned to underscores, the page name
            // and the unique id, joined by underscores: Test.FormulaApplet, P and 9 give the value
            // asserted.
            Assert.Equal("AllowReport_Test_FormulaApplet_P_9", withFormula.FormulaMethodName);
            // Only the first report gets a stored handler; there is nothing stored under the
            // second report's method name.
            Welririx.Core.EventHandler.Save(withFormula.FormulaMethodName, "bAllowReport = true;");
            IEventHandler handler;

            Result result = withFormula.GetFormula(new TestUser(), out handler);
            Assert.True(result.IsSuccess);
            Assert.Equal("bAllowReport = true;", handler.SourceCode);

            result = without.GetFormula(new TestUser(), out handler);
            // A report without a stored handler yields a no-data result and a null handler, not a
            // failure.
            Assert.True(result.IsNoDataFound);
            Assert.Null(handler);
        }
    }
}
