/*
 * Wraps one REPORT element and reads and writes each setting straight from its attributes through
 * ConfigXml, so the XML is the only store of values and nothing is cached. Parameters are the
 * exception: the constructor wraps the three kinds of parameter child elements in lists once, and
 * the add and delete methods change the list and the XML together to keep them matching. The
 * report's id, together with its page's applet moniker and page name, makes up the access
 * formula's handler name, which GetFormula loads through a server component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Welririx.Core.AccessControl;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// A REPORT element: one report with its location, output, access and parameters. Values
    /// that do not apply to the report's type are left empty.
    /// </summary>
    public class ReportConfigElement
    {
        /// <summary>
        /// Wrappers for the parameter child elements, built in document order by the constructor;
        /// editing Element's children directly would leave these lists stale.
        /// </summary>
        private readonly List<ComponentParameterConfigElement> _componentParameters;
        private readonly List<UserPromptParameterConfigElement> _userOptionParameters;
        private readonly List<StaticQueryParameterConfigElement> _staticQueryParameters;

        /// <summary>
        /// PageConfigElement calls this both when loading and from AddNewReport, where the element
        /// is still empty and so the three lists start empty.
        /// </summary>
        internal ReportConfigElement(XElement element, PageConfigElement page)
        {
            Element = element;
            Page = page;
            _componentParameters = element.Elements("COMPONENTPARAMETER").Select(e => new ComponentParameterConfigElement(e)).ToList();
            _userOptionParameters = element.Elements("USERPROMPTPARAMETER").Select(e => new UserPromptParameterConfigElement(e)).ToList();
            _staticQueryParameters = element.Elements("STATICQUERYPARAMETER").Select(e => new StaticQueryParameterConfigElement(e)).ToList();
        }

        internal XElement Element { get; private set; }

        /// <summary>
        /// The owning page; FormulaMethodName and IsOnDashboardPage read the page's applet moniker
        /// and name through it.
        /// </summary>
        public PageConfigElement Page { get; private set; }

        #region Identity

        /// <summary>
        /// The report's id, unique across the configuration (the General reports lookup
        /// returns it).
        /// </summary>
        public int UniqueId
        {
            // A missing, non-numeric or out-of-range id reads as 0; ReportsConfigElement's
            // constructor replaces such ids when the configuration is loaded.
            get { return ConfigXml.GetInt(Element, "id") ?? 0; }
            // Always writes the attribute, since the int converts to a non-null int?; 0 is stored
            // as "0".
            internal set { ConfigXml.SetInt(Element, "id", value); }
        }

        /// <summary>
        /// The UniqueId as text; it keys the report on its page and in the tree.
        /// </summary>
        public string ReportId
        {
            // Changing UniqueId changes this key and also the access formula's method name built
            // from it.
            get { return UniqueId.ToString(); }
        }

        public bool IsOnDashboardPage
        {
            get
            {
                // Both the applet moniker and the page name must equal "dboard", ignoring case, as
                // on the page CreateOrGetDashboardReports makes.
                return ConfigXml.SameName(Page.AppletMoniker, ReportsConfigElement.DashboardMoniker)
                    && ConfigXml.SameName(Page.PageName, ReportsConfigElement.DashboardMoniker);
            }
        }

        #endregion

        #region General settings

        public ReportType ReportType
        {
            // A missing or unparsable type reads as the first member, SSRSReport; parsing ignores
            // case, and Enum.TryParse also accepts numeric text.
            get { return ConfigXml.GetEnum(Element, "type", default(ReportType)); }
            set { ConfigXml.Set(Element, "type", value.ToString()); }
        }

        public string DisplayText
        {
            get { return ConfigXml.Get(Element, "displayText"); }
            // An empty or null text removes the attribute, as for every string setting here;
            // reading it back then gives "".
            set { ConfigXml.Set(Element, "displayText", value); }
        }

        public bool Show
        {
            get { return ConfigXml.GetBool(Element, "show"); }
            // False removes the attribute and a missing attribute reads false, so the two
            // round-trip; only the text "true", in any case, reads as true, as for every bool
            // setting here.
            set { ConfigXml.SetBool(Element, "show", value); }
        }

        public int ReportListOrder
        {
            get { return ConfigXml.GetInt(Element, "listOrder") ?? 0; }
            // Unlike AccessId, 0 is written out as "0" rather than removing the attribute; a
            // missing or unparsable order reads as 0. AddNewReport sets it to one past the page's
            // highest.
            set { ConfigXml.SetInt(Element, "listOrder", value); }
        }

        public bool IsDefaultPrint
        {
            get { return ConfigXml.GetBool(Element, "isDefaultPrint"); }
            set { ConfigXml.SetBool(Element, "isDefaultPrint", value); }
        }

        public bool IsDocument
        {
            get { return ConfigXml.GetBool(Element, "isDocument"); }
            set { ConfigXml.SetBool(Element, "isDocument", value); }
        }

        public bool IsForLookupOnly
        {
            get { return ConfigXml.GetBool(Element, "isForLookupOnly"); }
            set { ConfigXml.SetBool(Element, "isForLookupOnly", value); }
        }

        public string ReportOutput
        {
            get { return ConfigXml.Get(Element, "reportOutput"); }
            set { ConfigXml.Set(Element, "reportOutput", value); }
        }

        #endregion

        #region Location

        public string Url
        {
            get { return ConfigXml.Get(Element, "url"); }
            set { ConfigXml.Set(Element, "url", value); }
        }

        public bool UsesDefaultPath
        {
            get { return ConfigXml.GetBool(Element, "usesDefaultPath"); }
            set { ConfigXml.SetBool(Element, "usesDefaultPath", value); }
        }

        public bool UseSSRSRootPath
        {
            get { return ConfigXml.GetBool(Element, "useSSRSRootPath"); }
            set { ConfigXml.SetBool(Element, "useSSRSRootPath", value); }
        }

        public string Filename
        {
            get { return ConfigXml.Get(Element, "filename"); }
            set { ConfigXml.Set(Element, "filename", value); }
        }

        public string FileBasePath
        {
            get { return ConfigXml.Get(Element, "fileBasePath"); }
            set { ConfigXml.Set(Element, "fileBasePath", value); }
        }

        public string Connectivity
        {
            get { return ConfigXml.Get(Element, "connectivity"); }
            set { ConfigXml.Set(Element, "connectivity", value); }
        }

        public string CrystalEnterprisePath
        {
            get { return ConfigXml.Get(Element, "crystalEnterprisePath"); }
            set { ConfigXml.Set(Element, "crystalEnterprisePath", value); }
        }

        public string CrystalEnterpriseDocName
        {
            get { return ConfigXml.Get(Element, "crystalEnterpriseDocName"); }
            set { ConfigXml.Set(Element, "crystalEnterpriseDocName", value); }
        }

        public int? AttachmentKey
        {
            get { return ConfigXml.GetInt(Element, "attachmentKey"); }
            // Null removes the attribute, and unparsable text reads back as null.
            set { ConfigXml.SetInt(Element, "attachmentKey", value); }
        }

        public string AttachmentCatalog
        {
            get { return ConfigXml.Get(Element, "attachmentCatalog"); }
            set { ConfigXml.Set(Element, "attachmentCatalog", value); }
        }

        public string AttachmentComponent
        {
            get { return ConfigXml.Get(Element, "attachmentComponent"); }
            set { ConfigXml.Set(Element, "attachmentComponent", value); }
        }

        #endregion

        #region Keyword, correspondence, e-mail and formula settings

        public string BusinessObjectComponent
        {
            get { return ConfigXml.Get(Element, "businessObjectComponent"); }
            set { ConfigXml.Set(Element, "businessObjectComponent", value); }
        }

        public string KeywordTemplateFilePath
        {
            get { return ConfigXml.Get(Element, "keywordTemplateFilePath"); }
            set { ConfigXml.Set(Element, "keywordTemplateFilePath", value); }
        }

        public string KeywordXSLTFilePath
        {
            get { return ConfigXml.Get(Element, "keywordXSLTFilePath"); }
            set { ConfigXml.Set(Element, "keywordXSLTFilePath", value); }
        }

        public string KeywordReportOutput
        {
            get { return ConfigXml.Get(Element, "keywordReportOutput"); }
            set { ConfigXml.Set(Element, "keywordReportOutput", value); }
        }

        public string CorrespondanceProcessSetup
        {
            get { return ConfigXml.Get(Element, "correspondanceProcessSetup"); }
            set { ConfigXml.Set(Element, "correspondanceProcessSetup", value); }
        }

        public string EmailDeliveryMethod
        {
            get { return ConfigXml.Get(Element, "emailDeliveryMethod"); }
            set { ConfigXml.Set(Element, "emailDeliveryMethod", value); }
        }

        public string EmailComponent
        {
            get { return ConfigXml.Get(Element, "emailComponent"); }
            set { ConfigXml.Set(Element, "emailComponent", value); }
        }

        public string FormulaType
        {
            get { return ConfigXml.Get(Element, "formulaType"); }
            set { ConfigXml.Set(Element, "formulaType", value); }
        }

        public string FormulaSource
        {
            get { return ConfigXml.Get(Element, "formulaSource"); }
            set { ConfigXml.Set(Element, "formulaSource", value); }
        }

        #endregion

        #region Access

        public int AccessId
        {
            get { return ConfigXml.GetInt(Element, "accessId") ?? 0; }
            // 0 removes the attribute and a missing one reads as 0, so 0 stands for no access id
            // in both directions.
            set { ConfigXml.SetInt(Element, "accessId", value == 0 ? (int?)null : value); }
        }

        public string RequiredComplistId
        {
            get { return ConfigXml.Get(Element, "requiredComplistId"); }
            set { ConfigXml.Set(Element, "requiredComplistId", value); }
        }

        /// <summary>
        /// Whether an access formula (an event handler named FormulaMethodName) decides if the
        /// report is allowed.
        /// </summary>
        public bool UsesAccessFormula
        {
            get { return ConfigXml.GetBool(Element, "usesAccessFormula"); }
            set { ConfigXml.SetBool(Element, "usesAccessFormula", value); }
        }

        /// <summary>
        /// The handler method name of the report's access formula, e.g.
        /// "AllowReport_Welririx_Resources_EmployeeApplet_Details_3".
        /// </summary>
        public string FormulaMethodName
        {
            // Every character other than an ASCII letter, digit or underscore becomes an
            // underscore: applet "Welririx.Resources.EmployeeApplet", page "Details" and id 3 give
            // the example above. The name depends on the page and the id, so moving the report or
            // renumbering it points it at a different handler.
            get { return Regex.Replace("AllowReport_" + Page.AppletMoniker + "_" + Page.PageName + "_" + ReportId, "[^A-Za-z0-9_]", "_"); }
        }

        /// <summary>
        /// Loads the access formula's handler. NoDataFound (and a null handler) when there is
        /// none.
        /// </summary>
        public Result GetFormula(IAccessUser user, out IEventHandler handler)
        {
            // A new EventHandler component is created for the user on every call; it is handed out
            // only when the load found a row.
            Welririx.Core.EventHandler eventHandler = (Welririx.Core.EventHandler)Welririx.UI.Web.ServerApplication.NewComponent("Welririx.Core.EventHandler", user);
            Result result = eventHandler.LoadByMethodName(FormulaMethodName);
            // A failed load and a NoDataFound result both give a null handler, while the result
            // itself goes back unchanged, so callers check the handler or the result before use.
            handler = (result.IsSuccess && !result.IsNoDataFound) ? eventHandler : null;
            return result;
        }

        #endregion

        #region Parameters

        public IEnumerable<ComponentParameterConfigElement> ComponentParameters
        {
            // Returns the live list, not a copy; changes made through this report show up in an
            // enumeration already handed out, and adding or deleting while enumerating it throws.
            get { return _componentParameters; }
        }

        public IEnumerable<UserPromptParameterConfigElement> UserOptionParameters
        {
            get { return _userOptionParameters; }
        }

        public IEnumerable<StaticQueryParameterConfigElement> StaticQueryParameters
        {
            get { return _staticQueryParameters; }
        }

        /// <summary>
        /// The parameter of any kind with this name, or null.
        /// </summary>
        public object GetParameter(string name)
        {
            // Searches component parameters first, then user prompts, then static values, and
            // returns the first hit; names compare case-sensitively, unlike page lookups. The
            // caller casts the object to the kind it expects.
            return _componentParameters.Concat<ParameterConfigElement>(_userOptionParameters).Concat(_staticQueryParameters)
                .FirstOrDefault(p => p.Name == name);
        }

        public void AddComponentParameter(string name, string componentListId)
        {
            // No check for an existing name is made, so a name can repeat; GetParameter then
            // returns the first and DeleteParameter removes them all.
            _componentParameters.Add(new ComponentParameterConfigElement(AddParameterElement("COMPONENTPARAMETER", name, "componentListId", componentListId)));
        }

        public void AddUserPromptParameter(string name, string userPrompt)
        {
            _userOptionParameters.Add(new UserPromptParameterConfigElement(AddParameterElement("USERPROMPTPARAMETER", name, "userPrompt", userPrompt)));
        }

        public void AddStaticQueryParameter(string name, string value)
        {
            _staticQueryParameters.Add(new StaticQueryParameterConfigElement(AddParameterElement("STATICQUERYPARAMETER", name, "value", value)));
        }

        /// <summary>
        /// Removes every parameter with this name, of any kind. An unknown name does nothing.
        /// </summary>
        public void DeleteParameter(string name)
        {
            // Each of the three lists is searched, so a name shared by different kinds of
            // parameter loses all of them.
            RemoveParameters(_componentParameters, name);
            RemoveParameters(_userOptionParameters, name);
            RemoveParameters(_staticQueryParameters, name);
        }

        private static void RemoveParameters<T>(List<T> parameters, string name) where T : ParameterConfigElement
        {
            // The matches are copied with ToList before the loop because removing from the list
            // being enumerated would throw; both the XML element and its wrapper go, keeping list
            // and document matching.
            foreach (T p in parameters.Where(p => p.Name == name).ToList())
            {
                p.Element.Remove();
                parameters.Remove(p);
            }
        }

        /// <summary>
        /// Appends the new element after the report's existing children. Set skips empty text, so
        /// an empty name or value leaves that attribute out and reads back as "".
        /// </summary>
        private XElement AddParameterElement(string elementName, string name, string valueName, string value)
        {
            XElement element = new XElement(elementName);
            ConfigXml.Set(element, "name", name);
            ConfigXml.Set(element, valueName, value);
            Element.Add(element);
            return element;
        }

        #endregion
    }
}
