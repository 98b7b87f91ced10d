/*
 * Checks the tree that ReportHierarchyService builds from a loaded configuration and a user's
 * licences. The tree has three groups under Reports, then menu families and subfamilies, then
 * pages named by title, with reports appended as #id. Item ids join titles with dots from the
 * root. The tests use these ids to find items, switch report visibility, add or remove pages and
 * reports, and resolve items back to configuration elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.Reports.ReportHierarchy;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Reports.Tests
{
    [Collection("ServerApplication")]
    public class ReportHierarchyTests
    {
        /// <summary>
        /// A subfamily item id: the root, group, family and subfamily names joined by dots.
        /// </summary>
        private const string Employees = "Reports.WelririxReports.Human Resources.Employees";
        /// <summary>
        /// Pages are named by their title, Employee Details, not by the page name Details.
        /// </summary>
        private const string Details = Employees + ".Employee Details";

        private static ReportHierarchyService Service(out ReportsConfig config, params string[] licenses)
        {
            // Content details are loaded because the tree places pages by their menu ancestry, and
            // the dashboard page is created so that the DashboardReports group exists.
            config = ModelData.Load();
            config.Config.CreateOrGetDashboardReports();
            return new ReportHierarchyService(config, new TestUser { Licenses = licenses });
        }

        private static string[] ChildIds(ReportHierarchyService service, string id)
        {
            // Sorted so that the asserts do not depend on the order in which the service lists
            // children.
            return service.Find(id).Items.Select(i => i.Id).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void TreeHoldsGroupsFamiliesPagesAndReports()
        {
            ReportsConfig config;
            ReportHierarchyService service = Service(out config);
            Assert.Equal(new[] { "Reports.DashboardReports", "Reports.GeneralReports", "Reports.WelririxReports" }, ChildIds(service, "Reports"));
            Assert.Equal(new[] { "Reports.GeneralReports#1", "Reports.GeneralReports#2" }, ChildIds(service, "Reports.GeneralReports"));
            Assert.Equal(new[] { Details + "#4", Details + "#5" }, ChildIds(service, Details));
            Assert.Equal(ItemTypes.Family, service.Find("Reports.WelririxReports.Human Resources").ItemType);
            // A page item's ConfigKey is the applet name and the page name joined by a colon.
            Assert.Equal("Welririx.Resources.EmployeeApplet:Details", service.Find(Details).ConfigKey);
        }

        [Fact]
        public void LicensedPagesNeedTheLicenceAndPagesWithoutFamilyAreLeftOut()
        {
            ReportsConfig config;
            // Without licences, only Human Resources shows. With PAYROLL, the Payroll family and
            // its Runs page appear, while the Old page, which has no family, never does.
            Assert.Equal(new[] { "Reports.WelririxReports.Human Resources" }, ChildIds(Service(out config), "Reports.WelririxReports"));
            ReportHierarchyService licensed = Service(out config, "PAYROLL");
            Assert.Equal(new[] { "Reports.WelririxReports.Human Resources", "Reports.WelririxReports.Payroll" }, ChildIds(licensed, "Reports.WelririxReports"));
            Assert.NotNull(licensed.Find("Reports.WelririxReports.Payroll.Payroll Runs#7"));
            Assert.DoesNotContain(licensed.Items, i => i.DisplayText == "O1");
        }

        [Fact]
        public void ParentStateFollowsTheReports()
        {
            ReportsConfig config;
            ReportHierarchyService service = Service(out config);
            // Details holds report 4, shown, and report 5, not shown, so its state is Unknown;
            // Positions has a single shown report, so it is Checked.
            Assert.Equal(TreeCheckedState.Unknown, service.Find(Details).State);
            Assert.Equal(TreeCheckedState.Checked, service.Find("Reports.WelririxReports.Human Resources.Positions").State);
            // Unchecking a group writes Show false to every report below it, down to report 6.
            service.UpdateLeadNodesVisibility("Reports.WelririxReports", TreeCheckedState.Unchecked);
            Assert.Equal(TreeCheckedState.Unchecked, service.Find("Reports.WelririxReports").State);
            Assert.False(config.Config.GetPage("Welririx.Resources.PositionApplet", "Positions").GetReport("6").Show);
            service.UpdateLeadNodesVisibility(Details, TreeCheckedState.Checked);
            Assert.True(config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Details").Reports.All(r => r.Show));
            // With Details checked again and Positions still unchecked, the group is mixed and
            // reads Unknown.
            Assert.Equal(TreeCheckedState.Unknown, service.Find("Reports.WelririxReports").State);
        }

        [Fact]
        public void PagesAndReportsAreAddedAndRemoved()
        {
            ReportsConfig config;
            ReportHierarchyService service = Service(out config);
            ReportHierarchyItem added = service.AddPageAndReport("Welririx.Resources.EmployeeApplet", "Absences");
            // The new page gets a DorverenReport with id 9, following the renumbered 8, and it
            // starts checked.
            Assert.Equal(Employees + ".Employee Absences#9", added.Id);
            Assert.Equal(TreeCheckedState.Checked, added.State);
            PageConfigElement absences = config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Absences");
            Assert.Equal(ReportType.DorverenReport, absences.GetReport("9").ReportType);

            ReportHierarchyItem second = service.AddReport(service.Find("Reports.GeneralReports"));
            // AddReport takes the next id, 10, and the new report is shown.
            Assert.Equal("Reports.GeneralReports#10", second.Id);
            Assert.True(config.Config.GetGeneralReports().GetReport("10").Show);

            service.RemoveReport(Details + "#4");
            Assert.False(service.Exist(Details + "#4"));
            Assert.Null(config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Details").GetReport("4"));

            // Removing the page takes its remaining report with it and leaves Details as the
            // subfamily's only child.
            service.RemovePage(Employees + ".Employee Absences");
            Assert.False(service.Exist(added));
            Assert.Null(config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Absences"));
            Assert.Equal(new[] { Details }, ChildIds(service, Employees));
        }

        [Fact]
        public void GetConfigResolvesEachItemType()
        {
            ReportsConfig config;
            ReportHierarchyService service = Service(out config);
            PageConfigElement details = config.Config.GetPage("Welririx.Resources.EmployeeApplet", "Details");
            // Both the subfamily item and the page item resolve to the Details page element, the
            // same instance the configuration holds.
            Assert.Same(details, service.GetConfig<PageConfigElement>(Employees));
            Assert.Same(details, service.GetConfig<PageConfigElement>(Details));
            Assert.Same(details.GetReport("5"), service.GetConfig<ReportConfigElement>(Details + "#5"));
            Assert.Same(config.Config.GetGeneralReports(), service.GetConfig<PageConfigElement>("Reports.GeneralReports"));
            Assert.Same(config.Config.GetDashboardReports(), service.GetConfig<PageConfigElement>("Reports.DashboardReports"));
            // Asking a page item for a report returns null, while the WelririxReports group and
            // the root throw NotSupportedException.
            Assert.Null(service.GetConfig<ReportConfigElement>(Details));
            Assert.Throws<NotSupportedException>(() => service.GetConfig<PageConfigElement>("Reports.WelririxReports"));
            Assert.Throws<NotSupportedException>(() => service.GetConfig<PageConfigElement>("Reports"));
        }
    }
}
