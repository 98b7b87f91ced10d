using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// A PAGE element: the reports of one applet page.
    /// </summary>
    public class PageConfigElement
    {
        private readonly List<ReportConfigElement> _reports;

        internal PageConfigElement(XElement element, ReportsConfigElement owner)
        {
            Element = element;
            Owner = owner;
            _reports = element.Elements("REPORT").Select(e => new ReportConfigElement(e, this)).ToList();
        }

        internal XElement Element { get; private set; }

        internal ReportsConfigElement Owner { get; private set; }

        public string AppletMoniker
        {
            get { return ConfigXml.Get(Element, "applet"); }
        }

        public string PageName
        {
            get { return ConfigXml.Get(Element, "name"); }
        }

        #region Content details (from the content configuration, not stored)

        public string PageTitle { get; internal set; }

        /// <summary>
        /// The nearest licence on the page's menu path, or null.
        /// </summary>
        public string License { get; internal set; }

        /// <summary>
        /// The menu family names, nearest first; null when the page has no place in the menu.
        /// </summary>
        public string[] MenuAncestry { get; internal set; }

        #endregion

        #region Reports

        public IEnumerable<ReportConfigElement> Reports
        {
            get { return _reports; }
        }

        public ReportConfigElement GetReport(string reportId)
        {
            return _reports.FirstOrDefault(r => r.ReportId == reportId);
        }

        /// <summary>
        /// Adds a report with a new id, listed after the page's other reports.
        /// </summary>
        public ReportConfigElement AddNewReport(ReportType type, string displayText)
        {
            XElement element = new XElement("REPORT");
            ReportConfigElement report = new ReportConfigElement(element, this);
            report.UniqueId = Owner.NextUniqueId();
            report.ReportType = type;
            report.DisplayText = displayText;
            report.ReportListOrder = _reports.Select(r => r.ReportListOrder).DefaultIfEmpty(0).Max() + 1;
            Element.Add(element);
            _reports.Add(report);
            return report;
        }

        public void DeleteReport(string reportId)
        {
            ReportConfigElement report = GetReport(reportId);
            if (report != null)
            {
                report.Element.Remove();
                _reports.Remove(report);
            }
        }

        #endregion
    }
}
