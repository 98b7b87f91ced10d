using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// The reports configuration document: one XML file with a REPORTS root holding the global
    /// options as attributes, PAGE elements and their REPORT elements. Content details of the
    /// pages (title, menu ancestry, licence) come from the content configuration and are not
    /// stored in the file.
    /// </summary>
    public class ReportsConfig
    {
        private const string MenuGroupingsName = "Menu Groupings";

        private readonly ReportsConfigElement _config;

        internal ReportsConfig(XElement root)
        {
            _config = new ReportsConfigElement(root);
        }

        public ReportsConfigElement Config
        {
            get { return _config; }
        }

        /// <summary>
        /// The file Save writes to. Load sets it to the file read.
        /// </summary>
        public string FilePath { get; set; }

        public static ReportsConfig Load(string path)
        {
            ReportsConfig config = new ReportsConfig(XElement.Load(path));
            config.FilePath = path;
            return config;
        }

        /// <summary>
        /// Writes the configuration to FilePath with the comment on top.
        /// </summary>
        public void Save(string comment)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            // "--" is not allowed inside an XML comment.
            string text = " " + (comment ?? "").Replace("--", "- -") + " ";
            new XDocument(new XComment(text), new XElement(_config.Element)).Save(FilePath);
        }

        /// <summary>
        /// A deep copy that can be edited without touching this configuration. The content
        /// details already loaded are copied as well.
        /// </summary>
        public object CreateWritableClone()
        {
            ReportsConfig clone = new ReportsConfig(new XElement(_config.Element));
            clone.FilePath = FilePath;
            List<PageConfigElement> source = _config.Pages.ToList();
            List<PageConfigElement> target = clone.Config.Pages.ToList();
            for (int i = 0; i < source.Count; i++)
            {
                target[i].PageTitle = source[i].PageTitle;
                target[i].License = source[i].License;
                target[i].MenuAncestry = source[i].MenuAncestry == null ? null : (string[])source[i].MenuAncestry.Clone();
            }
            return clone;
        }

        /// <summary>
        /// Fills every page's title, menu ancestry and licence from the "Menu Groupings" of the
        /// content configuration.
        /// </summary>
        public void LoadReportContentDetails()
        {
            XElement groupings = LoadMenuGroupings();
            foreach (PageConfigElement page in _config.Pages)
            {
                LoadContentDetails(page, groupings);
            }
        }

        #region In use lists

        public IEnumerable<string> GetUrlsInUse()
        {
            return InUse(_config.AllReports(), r => r.Url);
        }

        public IEnumerable<string> GetUrlsInUse(ReportType reportType)
        {
            return InUse(_config.AllReports().Where(r => r.ReportType == reportType), r => r.Url);
        }

        public IEnumerable<string> GetFileBasePathsInUse()
        {
            return InUse(_config.AllReports(), r => r.FileBasePath);
        }

        public IEnumerable<string> GetCrystalEnterprisePathsInUse()
        {
            return InUse(_config.AllReports(), r => r.CrystalEnterprisePath);
        }

        private static IEnumerable<string> InUse(IEnumerable<ReportConfigElement> reports, Func<ReportConfigElement, string> value)
        {
            return reports.Select(value).Where(v => !string.IsNullOrEmpty(v)).Distinct().ToList();
        }

        #endregion

        #region Content configuration

        /// <summary>
        /// The "Menu Groupings" GROUPING element of the content configuration, or null.
        /// </summary>
        internal static XElement LoadMenuGroupings()
        {
            XmlTextReader reader;
            Welririx.UI.Web.ServerApplication.ContentConfig.FindGroupingNode(MenuGroupingsName, out reader);
            if (reader == null)
            {
                return null;
            }
            try
            {
                return reader.NodeType == XmlNodeType.Element ? XElement.Load(reader.ReadSubtree()) : null;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Looks the page up as APPLET mon / PAGE name. MenuAncestry lists the FAMILY and
        /// SUBFAMILY names nearest first, License is the nearest licence on the way up. A page
        /// that is not found, or has no family, keeps a null MenuAncestry.
        /// </summary>
        internal static void LoadContentDetails(PageConfigElement page, XElement groupings)
        {
            XElement node = null;
            if (groupings != null)
            {
                node = groupings.Descendants("PAGE").FirstOrDefault(p =>
                    ConfigXml.SameName((string)p.Attribute("name"), page.PageName) &&
                    p.Parent != null && ConfigXml.SameName((string)p.Parent.Attribute("mon"), page.AppletMoniker));
            }
            if (node == null)
            {
                page.PageTitle = page.PageName;
                page.MenuAncestry = null;
                page.License = null;
                return;
            }
            page.PageTitle = (string)node.Attribute("title") ?? page.PageName;
            string[] ancestry = node.Ancestors()
                .Where(e => e.Name == "FAMILY" || e.Name == "SUBFAMILY")
                .Select(e => (string)e.Attribute("name"))
                .ToArray();
            page.MenuAncestry = ancestry.Length > 0 ? ancestry : null;
            page.License = node.AncestorsAndSelf()
                .Select(e => (string)e.Attribute("license"))
                .FirstOrDefault(l => !string.IsNullOrEmpty(l));
        }

        #endregion
    }
}
