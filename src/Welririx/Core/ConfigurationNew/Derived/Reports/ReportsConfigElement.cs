/*
 * Wraps the REPORTS root element: the global options are read and written straight from its
 * attributes, while pages are wrapped once in a list that the add and delete methods keep matched
 * with the XML. Loading builds every page and, through it, every report, then renumbers reports
 * whose ids are missing or repeated, so ids are unique from the start. New report ids come from
 * NextUniqueId, which pages call when adding a report.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// The REPORTS root: the global report options and the pages. The General page is
    /// "general:general" and the Dashboard page "dboard:dboard".
    /// </summary>
    public class ReportsConfigElement
    {
        internal const string GeneralMoniker = "general";
        internal const string DashboardMoniker = "dboard";

        /// <summary>
        /// Page wrappers in document order; GetPage returns the first match, so with duplicate PAGE
        /// elements the later ones are not found by name.
        /// </summary>
        private readonly List<PageConfigElement> _pages;

        internal ReportsConfigElement(XElement element)
        {
            Element = element;
            _pages = element.Elements("PAGE").Select(e => new PageConfigElement(e, this)).ToList();
            // Report ids must be unique across the configuration; missing or repeated ones get
            // a new id.
            HashSet<int> seen = new HashSet<int>();
            // ToList finishes the scan before any id changes: the filter's seen.Add has side
            // effects, and NextUniqueId enumerates the same reports. For ids 3, 3 and a missing
            // one, the first 3 is kept, the second becomes 4 and the missing one 5, since the
            // highest id at each step is 3 and then 4. Ids of 0 or below skip seen.Add through the
            // short-circuit.
            foreach (ReportConfigElement report in AllReports().Where(r => r.UniqueId <= 0 || !seen.Add(r.UniqueId)).ToList())
            {
                report.UniqueId = NextUniqueId();
            }
        }

        internal XElement Element { get; private set; }

        #region Pages

        public IEnumerable<PageConfigElement> Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// The page, compared ignoring case, or null when absent.
        /// </summary>
        public PageConfigElement GetPage(string appletMoniker, string pageName)
        {
            return _pages.FirstOrDefault(p => ConfigXml.SameName(p.AppletMoniker, appletMoniker) && ConfigXml.SameName(p.PageName, pageName));
        }

        /// <summary>
        /// Adds the page (or returns it when it exists) with its content details loaded, so
        /// it can be placed under its menu families straight away.
        /// </summary>
        public PageConfigElement AddPage(string appletMoniker, string pageName)
        {
            PageConfigElement page = GetPage(appletMoniker, pageName);
            if (page == null)
            {
                page = AddPageElement(appletMoniker, pageName);
                // Content details load only for a new page, and each such call reads the Menu
                // Groupings again; an existing page is returned as it is.
                ReportsConfig.LoadContentDetails(page, ReportsConfig.LoadMenuGroupings());
            }
            return page;
        }

        public void DeletePage(string appletMoniker, string pageName)
        {
            PageConfigElement page = GetPage(appletMoniker, pageName);
            if (page != null)
            {
                // Removing the PAGE element drops its reports as well; an unknown page does
                // nothing.
                page.Element.Remove();
                _pages.Remove(page);
            }
        }

        public PageConfigElement GetGeneralReports()
        {
            // Null when the configuration has no general:general page; this method never creates
            // it.
            return GetPage(GeneralMoniker, GeneralMoniker);
        }

        public PageConfigElement GetDashboardReports()
        {
            return GetPage(DashboardMoniker, DashboardMoniker);
        }

        public PageConfigElement CreateOrGetDashboardReports()
        {
            // Unlike AddPage, a page made here gets no content details, so PageTitle, License and
            // MenuAncestry stay null until LoadReportContentDetails runs.
            return GetDashboardReports() ?? AddPageElement(DashboardMoniker, DashboardMoniker);
        }

        private PageConfigElement AddPageElement(string appletMoniker, string pageName)
        {
            // The attributes are written directly, not through ConfigXml, so empty text is kept as
            // an empty attribute; a null moniker or name makes the XAttribute constructor throw.
            XElement element = new XElement("PAGE", new XAttribute("applet", appletMoniker), new XAttribute("name", pageName));
            Element.Add(element);
            PageConfigElement page = new PageConfigElement(element, this);
            _pages.Add(page);
            return page;
        }

        internal IEnumerable<ReportConfigElement> AllReports()
        {
            // Lazy: each enumeration walks the current pages and their reports in document order.
            return _pages.SelectMany(p => p.Reports);
        }

        internal int NextUniqueId()
        {
            // One past the highest id in use, or 1 when there are no reports: ids 2 and 7 give 8.
            // Ids are not held back once used, so deleting the highest report lets its id be
            // handed out again.
            return AllReports().Select(r => r.UniqueId).DefaultIfEmpty(0).Max() + 1;
        }

        #endregion

        #region Options

        public string SSRSReportWebServiceUrl
        {
            get { return ConfigXml.Get(Element, "ssrsReportWebServiceUrl"); }
            set { ConfigXml.Set(Element, "ssrsReportWebServiceUrl", value); }
        }

        public string SSRSReportManagerUrl
        {
            get { return ConfigXml.Get(Element, "ssrsReportManagerUrl"); }
            set { ConfigXml.Set(Element, "ssrsReportManagerUrl", value); }
        }

        public string SSRSRootReportPath
        {
            get { return ConfigXml.Get(Element, "ssrsRootReportPath"); }
            set { ConfigXml.Set(Element, "ssrsRootReportPath", value); }
        }

        public string CrystalEnterpriseServerUrl
        {
            get { return ConfigXml.Get(Element, "crystalEnterpriseServerUrl"); }
            set { ConfigXml.Set(Element, "crystalEnterpriseServerUrl", value); }
        }

        /// <summary>
        /// A CrystalReportsVersion name, kept as text.
        /// </summary>
        public string CrystalReportsVersion
        {
            get { return ConfigXml.Get(Element, "crystalReportsVersion"); }
            set { ConfigXml.Set(Element, "crystalReportsVersion", value); }
        }

        public string DefaultBaseUrl
        {
            get { return ConfigXml.Get(Element, "defaultBaseUrl"); }
            set { ConfigXml.Set(Element, "defaultBaseUrl", value); }
        }

        public string DefaultBaseFilePath
        {
            get { return ConfigXml.Get(Element, "defaultBaseFilePath"); }
            set { ConfigXml.Set(Element, "defaultBaseFilePath", value); }
        }

        public string DefaultReportFileSystemPath
        {
            get { return ConfigXml.Get(Element, "defaultReportFileSystemPath"); }
            set { ConfigXml.Set(Element, "defaultReportFileSystemPath", value); }
        }

        public string ReportFileExportPath
        {
            get { return ConfigXml.Get(Element, "reportFileExportPath"); }
            set { ConfigXml.Set(Element, "reportFileExportPath", value); }
        }

        public bool ArrangeInAlphaOrder
        {
            get { return ConfigXml.GetBool(Element, "arrangeInAlphaOrder"); }
            set { ConfigXml.SetBool(Element, "arrangeInAlphaOrder", value); }
        }

        public bool UseReportServerForParameterOptions
        {
            get { return ConfigXml.GetBool(Element, "useReportServerForParameterOptions"); }
            set { ConfigXml.SetBool(Element, "useReportServerForParameterOptions", value); }
        }

        public AdHocReportsReportTypes AdHocReportsReportType
        {
            // A missing or unparsable value reads as None, and setting None removes the attribute,
            // so None is never stored.
            get { return ConfigXml.GetEnum(Element, "adHocReportsReportType", AdHocReportsReportTypes.None); }
            set { ConfigXml.Set(Element, "adHocReportsReportType", value == AdHocReportsReportTypes.None ? null : value.ToString()); }
        }

        public string AdHocReportsCrystalReportPath
        {
            get { return ConfigXml.Get(Element, "adHocReportsCrystalReportPath"); }
            set { ConfigXml.Set(Element, "adHocReportsCrystalReportPath", value); }
        }

        public string AdHocReportsXslPath
        {
            get { return ConfigXml.Get(Element, "adHocReportsXslPath"); }
            set { ConfigXml.Set(Element, "adHocReportsXslPath", value); }
        }

        public string AdHocReportsXslTemporaryPath
        {
            get { return ConfigXml.Get(Element, "adHocReportsXslTemporaryPath"); }
            set { ConfigXml.Set(Element, "adHocReportsXslTemporaryPath", value); }
        }

        #endregion
    }
}
