/*
 * Edits the reports configuration through a tree of an options node and a Reports root holding
 * groups, families, pages and reports. It works on a writable clone of the server configuration
 * and swaps one editor control into userControlContainer for whichever node is selected. Every
 * value that must survive between requests lives in the applet state store through the properties
 * below. CurrentSwapPage records which editor is loaded, and CollectData uses it to choose which
 * controls to read back. Rules that change the tree first call CollectData, then update the
 * ReportHierarchyService cache and send tree commands. Deleted reports are queued, and only
 * DefaultSaveRule releases their files and formulas after writing the clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

using Welririx.Core.AccessControl;
using Welririx.Core.Attachments;
using Welririx.Core.Configuration;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.Correspondence;
using Welririx.Core.Report.Management.ReportProviders;
using Welririx.Core.Reports.ReportHierarchy;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Core.Reports
{
    /// <summary>
    /// The Report Manager is responsible for allowing the user to customize the reports availble in the system.
    /// </summary>
    public class ReportsManagerApplet : Welririx.UI.Web.VisualApplet
    {
        #region constants
        /// <summary>
        /// Resource key of the tooltip that SetPreviouslySetControlValues puts on the lookups-only
        /// checkbox, used only when the report type supports lookups.
        /// </summary>
        private const string LOCALIZED_TOOLTIP_LOOKUPS = "LookupsToolTip";
        /// <summary>
        /// View page loaded by InitView, joined to PagePath with a slash; the control paths below
        /// already start with a slash and are joined to PagePath as they stand.
        /// </summary>
        private const string m_sPageUrl = "ReportsConfigEditor.aspx";
        /// <summary>
        /// Loaded into userControlContainer by SwapEditor. When CurrentSwapPage holds this value,
        /// CollectData and CollectDataToBeSaved read the report fields back from the editor's
        /// controls.
        /// </summary>
        private const string _reportConfigEditorUrl = "/ReportConfigEditor.ascx";
        /// <summary>
        /// Global options editor loaded by SwapOptions; while it is the current swap page,
        /// CollectData copies the option controls into the configuration clone.
        /// </summary>
        private const string m_sReportOptionsEditorUrl = "/ReportOptionsEditor.ascx";
        
        /// <summary>
        /// Empty control. It fills userControlContainer when nothing editable is selected, and it
        /// also blanks the generic location, generic parameter and ad hoc settings containers.
        /// </summary>
        private const string m_sBlankUrl = "/Blank.ascx";
        /// <summary>
        /// Location controls for the report location sub-container. SwapReportLocation picks one
        /// per report type: URL location for SSRSReport, SSRS location for SSRSDorverenReport, file
        /// location for CrystalEmbeddedReport, enterprise location for UrlReport, and the file
        /// system and attachment ones for their types.
        /// </summary>
        private const string m_sUrlReportLocationUrl = "/UrlReportLocation.ascx";
        private const string m_ssrsLocationUrl = "/SSRSLocation.ascx";
        private const string m_sFileReportLocationUrl = "/FileReportLocation.ascx";
        private const string m_sCrystalEnterpriseLocationUrl = "/CrystalEnterpriseLocation.ascx";
        /// <summary>
        /// Query parameter control for the fifth sub-container; CrystalEmbeddedReport loads the DB
        /// connectivity control there instead.
        /// </summary>
        private const string m_sQueryParamUrl = "/QueryParameters.ascx";
        private const string m_sFileSystemReportLocationUrl = "/FileSystemReportLocation.ascx";
        private const string m_sAttachmentReportLocationUrl = "/AttachmentReportLocation.ascx";
        /// <summary>
        /// Settings controls for the ad hoc report type, swapped into
        /// adHocReportsReportTypeSettingsContainer; the None type gets the blank control.
        /// </summary>
        private const string _AdHocReportsCrystalSettingsUrl = "/ReportOptionsEditorAdHocReportsCrystalSettings.ascx";
        private const string _AdHocReportsXsltSettingsUrl = "/ReportOptionsEditorAdHocReportsXsltSettings.ascx";

        /// <summary>
        /// Settings controls for the settings container. Where two variants exist, the General one
        /// is used only when both the page name and the applet moniker equal GENERAL after ToUpper.
        /// </summary>
        private const string m_sGeneralReportSettingsUrl = "/GeneralReportSettings.ascx";
        private const string m_sCorrespondanceReportSettingsUrl = "/CorrespondanceReportSettings.ascx";
        private const string m_sGeneralCorrespondanceReportSettingsUrl = "/GeneralCorrespondanceReportSettings.ascx";
        private const string m_sCrystalEmbeddedReportSettingsUrl = "/CrystalEmbeddedReportSettings.ascx";
        private const string m_sGeneralCrystalEmbeddedReportSettingsUrl = "/GeneralCrystalEmbeddedReportSettings.ascx";
        private const string m_sFormulaReportSettingsUrl = "/FormulaReportSettings.ascx";
        /// <summary>
        /// Access control controls; every report type handled by SwapReportLocation uses the
        /// general one except AttachmentReport.
        /// </summary>
        private const string m_sGeneralAccessControlUrl = "/GeneralAccessControl.ascx";
        private const string m_sAttachmentAccessControlUrl = "/AttachmentAccessControl.ascx";

        /// <summary>
        /// Component list and user option parameter controls, loaded by SwapReportLocation for the
        /// SSRS, Crystal embedded and URL report types; CrystalEmbeddedReport skips the user
        /// options one on the general page.
        /// </summary>
        private const string m_sComponentListParamUrl = "/ComponentListParameters.ascx";
        private const string m_sUserOptionsParamUrl = "/UserOptionsParameters.ascx";
        private const string m_sCrystalEmbeddedDBConnectivityUrl = "/CrystalEmbeddedDBConnectivity.ascx";
        /// <summary>
        /// Editor shown for a page node; it holds the gdManageReports grid through which the order
        /// of the page's reports is edited.
        /// </summary>
        private const string m_sManagePageReportsUrl = "/ManagePageReports.ascx";
        /// <summary>
        /// Keys of values kept in the applet state store between requests, each read and written
        /// through a property or helper below.
        /// </summary>
        private const string m_sCurrentSwapPage_StateId = "CurrentSwapPage";
        private const string m_sConfig_StateId = "Configuration";
        private const string m_sReportConfig_StateId = "ReportConfig";
        private const string m_sSelectedTreeNodeId_StateId = "SelectedTreeNodeId";
        private const string m_sAppletMoniker_StateId = "AppletMoniker";
        private const string m_sPageFileName_StateId = "PageFileName";
        private const string m_sReportLocationUccId_StateId = "ReportLocationUccId";
        private const string m_sExistingTreeNodes_StateId = "ExistingTreeNodes";
        /// <summary>
        /// Key of the node a delete command was started on. The confirmation box closes in a later
        /// request, so the callbacks read the node id from state rather than from the tree.
        /// </summary>
        private const string m_sActionNodeId = "actionNodeId";
        private const string m_sReportQueryParamUccId_StateId = "QueryParameterUccId";
        private const string m_sReportParamGroupAreaId_StateId = "ReportParameterGroupAreaId";
        private const string m_sReportSettingsUccId_StateId = "ReportSettingsUccId";
        private const string m_sAccessControlUccId_StateId = "AccessControlUccId";

        private const string m_sReportComponentListParamUccId_StateId = "ComponentListParameterUccId";
        private const string m_sReportUserOptionsParamUccId_StateId = "UserOptionsParameterUccId";
        /// <summary>
        /// Keys of the two lists of deleted reports that DefaultSaveRule works through after
        /// saving; one list releases report files, the other deletes formulas.
        /// </summary>
        private const string m_sReportFilesToDelete_StateId = "ReportFilesToDelete";
        private const string m_sReportFormulasToDelete_StateId = "ReportFormulasToDelete";

        //PageServiceState
        private const string ReportHierarchyServiceStateId = "ReportHierarchyService";

        //services
        private const string directoryFileSearchAppletMoniker = "Welririx.Core.DataInput.DirectoryFileSearchApplet";
        /// <summary>
        /// Appended to the SSRS web service URL, after its trailing slashes are trimmed, to form
        /// the address OnOpenSSRSReportBuilder opens.
        /// </summary>
        private const string SSRSReportBuilderRelativeUrl = "/ReportBuilder/ReportBuilder_3_0_0_0.application";

        /// <summary>
        /// Relative folder of the report viewer; GetReportViewerPath prefixes it with the
        /// application root and maps it to the physical directory where SetFilesToBeDeleted looks
        /// for report files.
        /// </summary>
        private const string m_VIEWER_APPLET_DIRECTORY = "Core/ReportViewerApplet/";
        private const string m_VALID_APPLICATION_DIRECTORY_ROOT = "~/"; //The application directory always starts with ~/
        
        /// <summary>
        /// Prefix given to report files when a save releases them; for example a file Sales.rpt in
        /// the viewer folder is renamed H8RPTDEL_Sales.rpt.
        /// </summary>
        private const string m_sREPORT_TO_DELETE_PREFIX = "H8RPTDEL_";

        /// <summary>
        /// Resource key of the validation message CollectData adds when the report file export path
        /// is not an existing directory; the path is passed to LoadLocalString along with it.
        /// </summary>
        private const string ERROR_EXPORT_DIRECTORY_NOT_FOUND = "ExportDirectoryNotFound";

        //control names
        private const string CTRL_TREE = "tree";
        private const string PAGECMD_TREE = "tree";
        /// <summary>
        /// Base control ids. Every lookup first passes them through GetDecoratedName, directly or
        /// inside PageHasControl. Several editors reuse ids, so SHRDRPTSTG_EB_EMAILCMPT and
        /// GENRPTSTG_EB_EMAILCMPT hold the same value. Where two checkboxes serve one field, such
        /// as the two lookup checkboxes or the two default URL checkboxes, the code tries both
        /// names.
        /// </summary>
        private const string SHRDRPTSTG_DDB_DELIVMTHD = "ddDeliveryMethod";
        private const string SHRDRPTSTG_EB_EMAILCMPT = "ebEmailComponent";
        private const string SSRS_CHB_DEFAULTURL = "cbDefaultSSRSUrl";
        private const string FRMRPTSTG_EB_SOURCE = "ebSource";
        private const string FRMRPTSTG_DDB_TYPE = "ddType";
        private const string SSRS_EDITBOX_REPORT_PATH_ID = "ebSSRSReportPath";
        private const string SSRS_CHECKBOX_USE_ROOT_REPORT_ID = "useSSRSRootReportPath";
        private const string CERPTSTG_DDB_REPOUT = "ddReportOutput";
        private const string CERPTSTG_CHB_LOOKUPS = "cbLookupOnly";
        private const string CERPTSTG_CHB_LOOKUPSALT = "cbIsUseForLookupsOnly";
        private const string CENTRPTSTG_DDB_CENTPATH = "ddCrystalEnterprisePath";
        private const string CENTRPTSTG_EB_DOCNAME = "ebDocumentName";
        private const string KEYRPTSTG_DDB_REPTOUTPUT = "ddKeywordReportOutput";
        private const string KEYRPTSTG_EB_XSLTFLEPTH = "ebKeywordXSLTFilePath";
        private const string KEYRPTSTG_EB_XMLTMPFLEPTH = "ebKeywordXMLTemplateFilePath";
        private const string KEYRPTSTG_EB_BOCMPNT = "ebBOComponent";
        private const string KEYRPTSTG_EB_ATTACHCMPNT = "ebAttachmentComponent";
        private const string KEYRPTSTG_EB_ATTACHCATALG = "ebAttachmentCatalog";
        private const string KEYRPTSTG_EB_CORRPROCSETP = "ebCorrespondanceProcessSetup";
        private const string GENRPTSTG_CHB_DEFAULTURL = "cbDefaultUrl";
        private const string GENRPTSTG_CHB_ISDOCUMENT = "cbIsDocument";
        private const string GENRPTSTG_CHB_DFLTPRINT = "cbDefaultPrint";
        private const string GENRPTSTG_CHB_DFLTPATH = "cbDefaultPath";
        private const string GENRPTSTG_EB_ACCESSID = "ebAccessId";
        private const string GENRPTSTG_EB_DISPTEXT = "ebDisplayText";
        private const string GENRPTSTG_EB_FILENAME = "ebFilename";
        private const string GENRPTSTG_EB_COMPONENTID = "ebComponentId";
        private const string GENRPTSTG_EB_EMAILCMPT = "ebEmailComponent";
        private const string GENRPTSTG_EB_FORMULA = "ebFormula";
        private const string GENRPTSTG_DDB_CONNECTIVITY = "ddDBConnectivity";
        private const string GENRPTSTG_DDB_REPFLEPTH = "ddFilePath";
        private const string GENRPTSTG_DDB_REPTYPE = "ddReportType";
        private const string GENRPTSTG_DDB_URL = "ddUrl";
        private const string GENRPTSTG_DDB_BASEPTH = "ddBasePath";
        private const string GENRPTSTG_BTN_DELFORMULA = "_btDeleteFormula";
        private const string GENRPTSTG_BTN_DELCOMPID = "_btDeleteComponentId";
        private const string GENRPTSTG_GRD_PARAMETERS = "gdParameters";
        private const string GENRPTSTG_GRD_OPTIONS = "gdOptions";
        private const string GENRPTSTG_GRD_QUERYPARAMETERS = "gdQueryParameters";

        //tree node ids
        private const char FamilyNodePrefix = '$';
        private const char NodeSeparator = '|';
        private const string RootNodeId = "$";
        /// <summary>
        /// Id of the global options root node. OnTreeSelect compares the action node with it before
        /// reading the hierarchy item's type, and OnDisableAllSSRSReports deletes it before the
        /// tree is rebuilt.
        /// </summary>
        private const string OptionsNodeId = "Opts";

        internal enum ReportPageType { Dashboard, General, Page }

        #endregion
        /// <summary>
        /// Kept in state so the same item cache serves every request of this screen. InitialLoad
        /// creates it over the configuration clone, and the tree handlers look items up in it by
        /// tree node id.
        /// </summary>
        private ReportHierarchyService ReportHierarchyService
        {
            get { return GetStateValue<ReportHierarchyService>(ReportHierarchyServiceStateId); }
            set { SaveStateValue(ReportHierarchyServiceStateId, value); }
        }

        /// <summary>
        /// Default Constructor. Sets the PageValidationMode to disable since we will dynamically create controls
        /// at server load.
        /// </summary>
        public ReportsManagerApplet()
        {
            PageValidationMode = PageValidationMode.Disable;
        }

        /// <summary>
        /// Implements template function of parent Applet class.
        /// </summary>
        protected override void CleanUpStateSettings()
		{
			// The base cleanup runs first. Then this applet's keys are removed, including the ones
			// set through literal strings by the Generic container properties and by the
			// DisableDorverenReports flag.
			base.CleanUpStateSettings();

            //( state objects that will be destroyed after the user goes to another screen)
            ClearStateValue(m_sCurrentSwapPage_StateId);
            ClearStateValue(m_sConfig_StateId);
            ClearStateValue(m_sReportConfig_StateId);
            ClearStateValue(m_sSelectedTreeNodeId_StateId);
            ClearStateValue(m_sAppletMoniker_StateId);
            ClearStateValue(m_sPageFileName_StateId);
            ClearStateValue(m_sExistingTreeNodes_StateId);
            ClearStateValue(m_sActionNodeId);
            ClearStateValue(m_sReportParamGroupAreaId_StateId);
            ClearStateValue(m_sReportSettingsUccId_StateId);
            ClearStateValue(m_sAccessControlUccId_StateId);
            ClearStateValue(m_sReportFilesToDelete_StateId);
            ClearStateValue(m_sReportFormulasToDelete_StateId);

            ClearStateValue("GenericReportLocationUccId");
            ClearStateValue("GenericReportParametersUccId");
            ClearStateValue("DisableDorverenReports");
            ClearStateValue(ReportHierarchyServiceStateId);
		}

        #region Set/Get attribute values
        /// <summary>
        /// Page name of the page that owns the selected page or report node, set by OnTreeSelect.
        /// Together with CurrentReportAppletMoniker it decides the General variants: both must
        /// equal GENERAL after ToUpper.
        /// </summary>
        private String CurrentReportPageName
        {
            get { return (String)GetStateValue(m_sPageFileName_StateId); }
            set { SaveStateValue(m_sPageFileName_StateId, value); }
        }

        /// <summary>
        /// Applet moniker of the owning page. OnPopupFormula derives the event's business object
        /// and product family from it, and OnPopupComponentId uses it as the business object
        /// outside the general page.
        /// </summary>
        private String CurrentReportAppletMoniker
        {
            get { return (String)GetStateValue(m_sAppletMoniker_StateId); }
            set { SaveStateValue(m_sAppletMoniker_StateId, value); }
        }

        /// <summary>
        /// Node id of the last selection made through OnTreeSelect. CollectData uses it to find the
        /// page being ordered and to replace the report node when its text changes;
        /// OnDeleteReportClosed compares it with ActionNodeId.
        /// </summary>
        private String CurrentNodeId
        {
            get { return (String)GetStateValue(m_sSelectedTreeNodeId_StateId); }
            set { SaveStateValue(m_sSelectedTreeNodeId_StateId, value); }
        }

        // the name of the ucc that holds report location controls.
        private String ReportLocationUccId
        {
            get { return (String)GetStateValue(m_sReportLocationUccId_StateId); }
            set { SaveStateValue(m_sReportLocationUccId_StateId, value); }
        }

        /// <summary>
        /// Decorated id of the container for the generic report location control.
        /// InitializeReportConfigEditor records it so that SwapReportLocation can fill, blank or
        /// hide the container on later requests.
        /// </summary>
        private String GenericReportLocationUccId
        {
            get { return (String)GetStateValue("GenericReportLocationUccId"); }
            set { SaveStateValue("GenericReportLocationUccId", value); }
        }

        /// <summary>
        /// Decorated id of the container for the generic parameter control; ShowReportParameters
        /// shows or hides it together with the parameter group area.
        /// </summary>
        private String GenericReportParametersUccId
        {
            get { return (String)GetStateValue("GenericReportParametersUccId"); }
            set { SaveStateValue("GenericReportParametersUccId", value); }
        }

        // the name of the ucc that holds report settings controls.
        private String ReportSettingsUccId
        {
            get { return (String)GetStateValue(m_sReportSettingsUccId_StateId); }
            set { SaveStateValue(m_sReportSettingsUccId_StateId, value); }
        }

        // the name of the ucc that holds access control controls.
        private String AccessControlUccId
        {
            get { return (String)GetStateValue(m_sAccessControlUccId_StateId); }
            set { SaveStateValue(m_sAccessControlUccId_StateId, value); }
        }

        // the name of the ucc that holds query parameter controls.
        private String ReportQueryParamUccId
        {
            get { return (String)GetStateValue(m_sReportQueryParamUccId_StateId); }
            set { SaveStateValue(m_sReportQueryParamUccId_StateId, value); }
        }

        // the name of the ucc that holds component list parameter controls.
        private String ReportComponentListParamUccId
        {
            get { return (String)GetStateValue(m_sReportComponentListParamUccId_StateId); }
            set { SaveStateValue(m_sReportComponentListParamUccId_StateId, value); }
        }

        // the name of the ucc that holds user options parameter controls.
        private String ReportUserOptionsParamUccId
        {
            get { return (String)GetStateValue(m_sReportUserOptionsParamUccId_StateId); }
            set { SaveStateValue(m_sReportUserOptionsParamUccId_StateId, value); }
        }

        /// <summary>
        /// Path of the control last swapped into userControlContainer. Each Swap helper sets it
        /// before swapping, and CollectData compares it with the editor constants to decide which
        /// controls to read.
        /// </summary>
        private String CurrentSwapPage
        {
            get { return (String)GetStateValue(m_sCurrentSwapPage_StateId); }
            set { SaveStateValue(m_sCurrentSwapPage_StateId, value); }
        }

        /// <summary>
        /// Writable clone of the server reports configuration, created in InitialLoad. Handlers
        /// change this clone, and DefaultSaveRule writes it with Save.
        /// </summary>
        private ReportsConfig CurrentReportsConfig
        {
            get { return (ReportsConfig)GetStateValue(m_sConfig_StateId); }
            set { SaveStateValue(m_sConfig_StateId, value); }
        }

        //when true, this flag will prevent Crystal and xslt reports under the Reports node
        //from displaying checked in the tree.  The flag is set only by the disableAll rule.
        private bool DisableDorverenReports
        {
            get { return GetStateValue<bool>("DisableDorverenReports"); }
            set { SaveStateValue("DisableDorverenReports", value); }
        }

        /// <summary>
        /// Configuration element of the report selected in the tree. OnTreeSelect sets it for
        /// report items only; the editor rules, the grid saves and the formula rules all act on it.
        /// </summary>
        private ReportConfigElement CurrentReportConfig
        {
            get { return (ReportConfigElement)GetStateValue(m_sReportConfig_StateId); }
            set { SaveStateValue(m_sReportConfig_StateId, value); }
        }

        /// <summary>
        /// Node id recorded by OnDeleteReport and OnDeletePage and read back by their confirmation
        /// callbacks.
        /// </summary>
        private String ActionNodeId
        {
            get { return (String)GetStateValue(m_sActionNodeId); }
            set { SaveStateValue(m_sActionNodeId, value); }
        }

        /// <summary>
        /// The reports deleted since the last save whose files or formulas (by state id) are
        /// released when the configuration is saved.
        /// </summary>
        private List<ReportConfigElement> GetDeletedReports(string sStateId)
        {
            // Returns the list stored under the key, creating and storing an empty list on first
            // use so that callers never get null.
            List<ReportConfigElement> reports = (List<ReportConfigElement>)GetStateValue(sStateId);
            if (reports == null)
            {
                reports = new List<ReportConfigElement>();
                SaveStateValue(sStateId, reports);
            }
            return reports;
        }

        /// <summary>
        /// Decorated id of the parameter group area, set in InitializeReportConfigEditor and shown
        /// or hidden by ShowReportParameters.
        /// </summary>
        private String ReportParametersGroupAreaId
        {
            get { return (String)GetStateValue(m_sReportParamGroupAreaId_StateId); }
            set { SaveStateValue(m_sReportParamGroupAreaId_StateId, value); }
        }
            #endregion
        /// <summary>
        /// Initializes the view, calls base class to set view page path
        /// </summary>
        /// <returns>Result</returns>
        public override Result InitView()
        {
            // PagePath and the view page file name are joined with a slash to give the page loaded
            // for this applet.
            Result result = SetViewPage(PagePath + "/" + m_sPageUrl);
            return result;
        }

        /// <summary>
        /// Loads a writable copy of the report configuration and builds the tree.
        /// </summary>
        /// <returns>Result</returns>
        /// 
        protected override Result InitialLoad()
        {
            string tabTitle = LoadLocalString("ReportManagerTitle");
            SetViewTabTitle(tabTitle);

            // The blank control is shown first, which also sets CurrentSwapPage. A CollectData
            // before any selection therefore matches no editor branch and applies only the tree
            // check changes.
            SwapBlank();

            // need to set this flag every initial load
            DisableDorverenReports = false;

            // Edits go to this writable clone, and DefaultSaveRule later writes it. The rules that
            // open the SSRS windows still read ServerApplication.ReportsConfig itself.
            CurrentReportsConfig = (ReportsConfig)ServerApplication.ReportsConfig.CreateWritableClone();
            // The dashboard reports section is created if missing, before the hierarchy is built
            // from the clone.
            CurrentReportsConfig.Config.CreateOrGetDashboardReports();

            //remove report builder button when not an author or if report URls aren't configured
            if (!CurrentUser.IsReportAuthor || string.IsNullOrEmpty(CurrentReportsConfig.Config.SSRSReportManagerUrl) || String.IsNullOrEmpty(CurrentReportsConfig.Config.SSRSReportWebServiceUrl))
            {
                MenuCommandCollection menuItems = FindControl<Button>("actionButton").ContextMenu;
                // Matches are gathered first and removed in a second loop, because removing inside
                // the first loop would change the collection it is enumerating.
                IList<MenuCommand> itemsToRemove = new List<MenuCommand>();
                foreach (MenuCommand item in menuItems)
                {
                    switch(item.ID)
                    {
                        case "ssrsReportManagerMenuItem" :
                        case "ssrsReportBuilderMenuItem" :
                            itemsToRemove.Add(item);
                            break;
                    }
                }
                foreach (MenuCommand item in itemsToRemove)
                {
                    menuItems.Remove(item);
                }
            }

            Result retval = Result.Success;

            // Report content details are loaded into the clone before the hierarchy service is
            // built from it.
            CurrentReportsConfig.LoadReportContentDetails();

            // The service is built over the clone for the current user and stored in state;
            // InitializeTree then reads the Reports group items from it.
            ReportHierarchyService = new ReportHierarchyService(CurrentReportsConfig, CurrentUser);
            InitializeTree(CurrentReportsConfig, false);

            return retval;
        }

        protected override Result InitialLoad(string s)
        {
            return Result.Success;
        }

        #region Interface rules

        /// <summary>
        /// Each access builds a new DirectoryInfo from GetReportViewerPath, which maps the path
        /// through the current HTTP request.
        /// </summary>
        public DirectoryInfo PathToReportViewerApplet
        {
            get
            {
                return new DirectoryInfo(GetReportViewerPath());
            }
        }

        /// <summary>
        /// Runs when a tree node is selected and replaces the control in userControlContainer. The
        /// options node gets the options editor, a page gets the report ordering grid, a report
        /// gets the report editor, and any other item gets the blank control.
        /// </summary>
        public Result OnTreeSelect()
        {
            Result retval = Result.Success;

            // Pending edits in the editor now shown are copied into the clone first, while
            // CurrentSwapPage, CurrentNodeId and CurrentReportConfig still describe the old
            // selection; doing this later would write the old editor's values into the new node.
            CollectData();

            var state = GetControlValue<TreeSelectionState>("tree");          
            // The item may be null, which is why it is tested before CurrentReportConfig is
            // changed.
            var item = ReportHierarchyService.Find(state.ActionNodeId);
            CurrentNodeId = state.ActionNodeId;

            if (item != null && item.ItemType == ItemTypes.Report)
            {
                // CurrentReportConfig changes only for report items, so selecting a page or the
                // options node leaves the last report in place.
                CurrentReportConfig = ReportHierarchyService.GetConfig<ReportConfigElement>(item);
            }

            var actionNodeId = state.ActionNodeId;
            // The options node is matched by id before the item's type is read.
            if (actionNodeId == OptionsNodeId)
            {
                SwapOptions();
                InitializeReportOptionsEditor();
            }
            else if (item.ItemType == ItemTypes.Page)
            {
                // The page's moniker and name are saved first, then the ordering editor is swapped
                // in and its grid is filled.
                PageConfigElement pageConfig = ReportHierarchyService.GetConfig<PageConfigElement>(state.ActionNodeId);
                if (pageConfig != null)
                {
                    this.CurrentReportAppletMoniker = pageConfig.AppletMoniker;
                    this.CurrentReportPageName = pageConfig.PageName;
                }

                string reportPageTitle = pageConfig.PageTitle;
                SwapManagePageReports(reportPageTitle);
                // The grid title carries the page title and the row count; for a page titled
                // Payroll with three reports it reads Manage Payroll Page Reports (3 records).
                int countOfReportsInGrid = 0;
                PopulateManagePageReportGrid(out countOfReportsInGrid);
                SetControlAttribute(GetDecoratedName("gdManageReports"), "Title", "Manage " + reportPageTitle + " Page Reports (" + countOfReportsInGrid.ToString() + " records)");
            }
            else if (item.ItemType == ItemTypes.Report)
            {
                ReportConfigElement reportConfig = ReportHierarchyService.GetConfig<ReportConfigElement>(state.ActionNodeId);
                // A report takes its moniker and page name from its owning page;
                // PopulateReportType and SwapReportLocation rely on them to choose the General
                // variants.
                CurrentReportAppletMoniker = reportConfig.Page.AppletMoniker;
                CurrentReportPageName = reportConfig.Page.PageName;
                // The editor must be swapped in before InitializeReportConfigEditor, which looks
                // for the tab pane and editor controls inside it.
                SwapEditor();
                InitializeReportConfigEditor();
            }
            else
            {
                SwapBlank();
            }

            return retval;
        }

        public Result OnOpenSSRSReportManager()
        {
            // The URL comes from the saved server configuration, not the clone, so a manager URL
            // typed in the options editor is only used after a save. Trailing slashes are trimmed,
            // and the window opens at 1024 by 768.
            string url = ServerApplication.ReportsConfig.Config.SSRSReportManagerUrl.TrimEnd('/');
            return this.Page.AddCommand(new CmdOpenNonWelririxWindow(url, 1024, 768, false));
        }

        public Result OnOpenSSRSReportBuilder()
        {
            // Trailing slashes of the web service URL are trimmed so that the relative builder
            // path, which starts with a slash, joins it with exactly one slash.
            string url = ServerApplication.ReportsConfig.Config.SSRSReportWebServiceUrl.TrimEnd('/') + SSRSReportBuilderRelativeUrl;
            return this.Page.AddCommand(new CmdOpenNonWelririxWindow(url, 1024, 768, false));
        }

        #endregion

        /// <summary>
        /// Adds the base rule's result to Success and returns it; the applet does no work of its
        /// own here.
        /// </summary>
        public override Result GridRearrangeClosed(params object[] args)
        {
            Result result = Result.Success;
            result += base.GridRearrangeClosed(args);
            return result;
        }

        /// <summary>
        /// Fills gdManageReports with the selected page's reports. Rows follow ReportListOrder and
        /// are numbered from 1, so reports stored with orders 5, 10 and 20 show as 1, 2 and 3, and
        /// CollectData writes these numbers back. rowCount stays 0 when the grid can't be found.
        /// </summary>
        private void PopulateManagePageReportGrid(out int rowCount)
        {
            rowCount = 0;

            // The page comes from the tree's action node, not from CurrentNodeId.
            TreeSelectionState state = GetControlValue("tree") as TreeSelectionState;
            PageConfigElement reportPage = ReportHierarchyService.GetConfig<PageConfigElement>(state.ActionNodeId);

            GridState myGridState = null;
            string myGridDecoratedName = GetDecoratedName("gdManageReports");
            if (myGridDecoratedName != null)
            {
                Grid myGridControl = FindControl(myGridDecoratedName) as Grid;
                if (myGridControl != null)
                {
                    myGridState = myGridControl.State;
                }
            }

            if (myGridState != null)
            {
                // Parent key in the form moniker:pagename, kept in a hidden column so that
                // CollectData writes an order only to reports of this same page.
                string parentMonikerAndPageName = reportPage.AppletMoniker + ":" + reportPage.PageName;

                DataTable dataTable = new DataTable();
                // The column names must match the grid's column ids, because CollectData reads
                // gcReportId, gcReportListOrder and gcParent back by name.
                dataTable.Columns.Add(new System.Data.DataColumn("gcReportId", typeof(string)));  // hidden id column
                dataTable.Columns.Add(new System.Data.DataColumn("gcReportListOrder", typeof(int)));
                dataTable.Columns.Add(new System.Data.DataColumn("gcReportDisplayText", typeof(string)));
                dataTable.Columns.Add(new System.Data.DataColumn("gcReportType", typeof(string)));
                dataTable.Columns.Add(new System.Data.DataColumn("gcParent", typeof(string)));  // hidden id column

                var reportList = reportPage.Reports.OrderBy(r => r.ReportListOrder);

                int counter = 1;
                foreach (var report in reportList)
                {
                    dataTable.Rows.Add(new object[] { report.ReportId, counter, report.DisplayText, report.ReportType.ToString(), parentMonikerAndPageName });
                    counter = counter + 1;
                }

                myGridState.AddData(dataTable);
                rowCount = dataTable.Rows.Count;
            }
        }
        
        #region state save/display controls
        /// <summary>
        /// Fills the report type drop-down. On the page where both names are GENERAL the items come
        /// from GeneralReportType without EntitlementsAwarded; elsewhere they come from ReportType
        /// without FormulaReport.
        /// </summary>
        private Result PopulateReportType()
        {
            Result result = Result.Success;
            var dropDown = (DropDownBox)FindControl(GetDecoratedName(GENRPTSTG_DDB_REPTYPE));
            // The items are cleared first because the editor may have been filled for another
            // report before.
            dropDown.Items.Clear();

            EnumerationUtil list;

            if (CurrentReportPageName.ToUpper().Equals("GENERAL") && CurrentReportAppletMoniker.ToUpper().Equals("GENERAL"))
            {
                list = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(GeneralReportType));
                foreach (Enum value in list)
                {
                    if (!Equals(value, GeneralReportType.EntitlementsAwarded))
                    {
                        // Each item's value is the enum member name. GetReportType and
                        // OnReportTypeChanged parse it back with Enum.Parse as ReportType, so a
                        // GeneralReportType name parses only if ReportType has a member of that
                        // name.
                        dropDown.Items.Add(new DropDownItem(list.GetDisplayText(value), value.ToString(), NullDefault.StringDefault));
                    }
                }
            }
            else
            {
                list = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(ReportType));
                foreach (Enum value in list)
                {
                    if (!Equals(value, ReportType.FormulaReport))
                    {
                        dropDown.Items.Add(new DropDownItem(list.GetDisplayText(value), value.ToString(), NullDefault.StringDefault));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs when the report type drop-down changes. CollectData copies the editor into
        /// CurrentReportConfig first, including the new type; then the sub-controls for that type
        /// are loaded and refilled from the report.
        /// </summary>
        public Result OnReportTypeChanged()
        {
            Result result = Result.Success;
            CollectData();

            string ctrlId = GetDecoratedName(GENRPTSTG_DDB_REPTYPE);
            // Enum.Parse throws if the drop-down value is not a ReportType member name.
            var rType = (ReportType)Enum.Parse(typeof(ReportType), (string)GetControlValue(ctrlId));

            result += SwapReportLocation(rType);

            var currReport = CurrentReportConfig;

            var state = GetControlValue("tree") as TreeSelectionState;
            var item = ReportHierarchyService.Find(state.ActionNodeId);
            // The node icon is set to none for every type, matching what CreateReportNode sets.
            Page.AddCommand(new CmdSetTreeNodeIcon("tree", item.Id, "none"));  // always use no icon

            // Refilling comes after SwapReportLocation, since the controls it sets exist only once
            // the new sub-controls are loaded.
            SetPreviouslySetControlValues(currReport);

            return result;
        }

        public Result OnClickKeywordXMLFileAndPath()
        {   
            Result result = Result.Success;
            string CurPath = NullDefault.StringDefault;

            string sDecoratedName = GetDecoratedName(KEYRPTSTG_EB_XMLTMPFLEPTH);
            if (sDecoratedName != null)
            {
                CurPath = (string)GetControlValue(sDecoratedName);
            }

            // An existing path opens the browser in that file's folder, the text before the last
            // backslash or slash; a path without a folder opens it in the application path.
            int iFolderEnd = CurPath.LastIndexOfAny(new char[] { '\\', '/' });
            // For C:\Reports\tmpl.xml the last separator is at index 10 and the browser opens in
            // C:\Reports. For tmpl.xml the index is -1, and for a path whose only separator is its
            // first character it is 0; both open in ServerApplication.Path.
            if (CurPath != NullDefault.StringDefault && iFolderEnd > 0)
            {
                result += CallChildApplet(directoryFileSearchAppletMoniker,
                                          new EventDelegate(OnCloseKeywordXMLFileAndPath),CurPath.Substring(0,iFolderEnd) , true, "ABSOLUTEPATH");
            }
            else
            {
                result += CallChildApplet(directoryFileSearchAppletMoniker,
                                          new EventDelegate(OnCloseKeywordXMLFileAndPath),ServerApplication.Path , true, "ABSOLUTEPATH");
            }

            return result;
        }

        /// <summary>
        /// Callback of the file browser, where index 1 of the arguments holds the chosen path. Only
        /// a name ending in .XML, in any case, is copied into the template box; anything else, or
        /// fewer than two arguments, leaves the box unchanged.
        /// </summary>
        public Result OnCloseKeywordXMLFileAndPath(params object[] p_objFileInfo)
        {
            Result result = Result.Success;
            if (p_objFileInfo != null && p_objFileInfo.Length > 1)
            {
                if (Converter.CastToString(p_objFileInfo[1]).ToUpper().EndsWith(".XML"))
                {
                    string sDecoratedName = GetDecoratedName(KEYRPTSTG_EB_XMLTMPFLEPTH);
                    if (sDecoratedName != null)
                    {
                        result += SetControlValueContaining(sDecoratedName, Converter.CastToString(p_objFileInfo[1]));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same as the XML browse rule but for the keyword XSLT box; the start folder follows the
        /// same rules.
        /// </summary>
        public Result OnClickKeywordXSLTFileAndPath()
        {   
            Result result = Result.Success;
            string CurPath = NullDefault.StringDefault;

            string sDecoratedName = GetDecoratedName(KEYRPTSTG_EB_XSLTFLEPTH);
            if (sDecoratedName != null)
            {
                CurPath = (string)GetControlValue(sDecoratedName);
            }

            int iFolderEnd = CurPath.LastIndexOfAny(new char[] { '\\', '/' });
            if (CurPath != NullDefault.StringDefault && iFolderEnd > 0)
            {
                result += CallChildApplet(directoryFileSearchAppletMoniker,
                                          new EventDelegate(OnCloseKeywordXSLTFileAndPath),CurPath.Substring(0,iFolderEnd) , true, "ABSOLUTEPATH");
            }
            else
            {
                result += CallChildApplet(directoryFileSearchAppletMoniker,
                                          new EventDelegate(OnCloseKeywordXSLTFileAndPath), ServerApplication.Path, true, "ABSOLUTEPATH");
            }

            return result;
        }

        /// <summary>
        /// Accepts names ending in .XSL or .XSLT, in any case, and copies them into the XSLT box;
        /// both endings are listed because a name ending in .XSLT does not end in .XSL.
        /// </summary>
        public Result OnCloseKeywordXSLTFileAndPath(params object[] p_objFileInfo)
        {
            Result result = Result.Success;
            if (p_objFileInfo != null && p_objFileInfo.Length > 1)
            {
                if (Converter.CastToString(p_objFileInfo[1]).ToUpper().EndsWith(".XSL") || 
                    Converter.CastToString(p_objFileInfo[1]).ToUpper().EndsWith(".XSLT"))
                {
                    string sDecoratedName = GetDecoratedName(KEYRPTSTG_EB_XSLTFLEPTH);
                    if (sDecoratedName != null)
                    {
                        result += SetControlValueContaining(sDecoratedName, Converter.CastToString(p_objFileInfo[1]));
                    }
                }
            }
            return result;
        }

        // This rule is called when the user clicks on the "Browse" button next to the
        // File and Relative Path field on the Reports Manager Report General tab.
        // This starts up the fileSystemBrowser applet
        public Result OnBrowseFileSystem()
        {
            Result result = Result.Success;
            result += CallChildApplet("Welririx.Core.Reports.FileSystemBrowserApplet",
                                      new EventDelegate(OnBrowseFileSystemReturn));
            return result;
        }

        // This rule is called when the File System Browser returns its value.
        // It takes the returned string and makes it visible and the value in the dropdown.
        public Result OnBrowseFileSystemReturn(params object[] args)
        {
            Result result = Result.Success;
            // Only the first argument is used; with none, nothing changes.
            if (args.Length > 0)
            {
                string returnString = args[0].ToString();

                // make slashes show up properly
                returnString = returnString.Replace("\\", "/");

                // make this new value visible
                CmdSetDropDownBoxSelections cmd = new CmdSetDropDownBoxSelections(
                                        GetDecoratedName(GENRPTSTG_DDB_REPFLEPTH));
                // The path is added as a drop-down item and then selected, so the selection names
                // an item the list holds; a chosen Sub\r.rpt arrives here as Sub/r.rpt.
                Page.AddCommand(cmd);
                cmd.AddSelection(returnString, returnString);

                // and select it
                result += SetControlValueContaining(GENRPTSTG_DDB_REPFLEPTH, returnString);
            }

            return result;
        }

        /// <summary>
        /// Shows the attachment id and catalog id of the attachment linked to the current report.
        /// </summary>
        /// <returns></returns>
        /// 
        private Result PopulateDDAttachments()
        {
            // Reads the report's attachment key, or -1 when none is set. With no key the boxes are
            // left as they are; otherwise the attachment is loaded and its attachment id and
            // catalog id are shown.
            int attachmentId = CurrentReportConfig.AttachmentKey.HasValue ? CurrentReportConfig.AttachmentKey.GetValueOrDefault() : -1;
            Result result = Result.Success;

            if (attachmentId < 0)
            {
                return result;
            }
            
            IAttachment newAttachment = (IAttachment)NewComponent("Welririx.Core.Attachments.Attachment");
            newAttachment.AttachmentKey = attachmentId;
            result = newAttachment.Load();

            // A missing attachment is returned as NoDataFound without touching the boxes;
            // SwapReportLocation does not use this result.
            if (result.IsNoDataFound)
            {
                return result;
            }

            if (result.IsSuccess)
            {
                string attachmentPK = newAttachment.AttachmentID;
                string bindPK = newAttachment.Catalog.CatalogID;
                
                SetControlValueContaining("ebAttachments", attachmentPK);
                SetControlValueContaining("ebCatalogID", bindPK);

            }
            return result;
        }

        /// <summary>
        /// Callback of the catalog popup. It reads back the employee component that
        /// CatalogPopupRule registered under MyApplication and shows the catalog id of its first
        /// attachment; with no employee or no attachments nothing changes.
        /// </summary>
        public Result CatalogPopupClosed(params object[] obj)
        {
            Result result = Result.Success;

            string complistId = "MyApplication";
            IEmployee employee = (IEmployee)CompList.GetByID(complistId);

            if (employee != null && employee.Attachments.Count > 0)
            {
                IEmployeeAttachment oEmployeeAttachment = (IEmployeeAttachment)employee.Attachments[0];

                string bindID = oEmployeeAttachment.Attachment.Catalog.CatalogID;
                
                SetControlValueContaining(KEYRPTSTG_EB_ATTACHCATALG, bindID);
                
            }
            return result;
        }


        /// <summary>
        /// Callback of the attachment popup. From the first attachment of the registered employee
        /// it shows the attachment and catalog ids and stores the attachment key in
        /// CurrentReportConfig, where PopulateDDAttachments reads it later.
        /// </summary>
        public Result AttachmentPopupClosed(params object[] obj)
        {
            Result result = Result.Success;

            string complistId = "MyApplication";
            IEmployee employee = (IEmployee)CompList.GetByID(complistId);

            if (employee != null && employee.Attachments.Count > 0)
            {
                IEmployeeAttachment oEmployeeAttachment = (IEmployeeAttachment)employee.Attachments[0];

                int attachmentKey = oEmployeeAttachment.Attachment.AttachmentKey;

                string attachmentPK = oEmployeeAttachment.Attachment.AttachmentID;

                string bindPK = oEmployeeAttachment.Attachment.Catalog.CatalogID;

                SetControlValueContaining("ebAttachments", attachmentPK);

                SetControlValueContaining("ebCatalogID", bindPK);

                CurrentReportConfig.AttachmentKey = attachmentKey;

            }
            return result;
        }

        /// <summary>
        /// Opens the existing catalogs popup over a new employee component. The employee is
        /// registered in CompList under MyApplication so the popup binds to its attachment
        /// collection and CatalogPopupClosed can fetch it again by the same id.
        /// </summary>
        public Result CatalogPopupRule()
        {
            Result result = Result.Success;
            string complistId = "MyApplication";
            string popupAppletMoniker = "Welririx.Core.Attachments.ExistingCatalogsPopupApplet";
            string typeName = "Welririx.Resources.Employee";
            var employee = (IEmployee)NewComponent(typeName);
            CompList.Add(employee, complistId);


            if (employee != null)
            {
                IAttachmentLinkCollection attColl = employee.Attachments;
                AttachmentInfo attInfo = new AttachmentInfo
                    {
                        Bind = complistId,
                        Moniker = "Welririx.Resources.EmployeeAttachmentCollection",
                        MainKey = "",
                        KeyType = "System.String"
                    };

                // The popup's values are wrapped in an outer array so they reach the child applet
                // as a single object array argument.
                object[] parms = new object[] { attInfo, attColl, 0, true };
                object[] args = new object[] { parms };
                result = CallChildApplet(popupAppletMoniker, new EventDelegate(CatalogPopupClosed), args);    
            }
            return result;
        }


        //This method calls the existing catalog popup by setting the employee
        //attachment bind list in the arguments

        public Result AttachmentPopupRule()
        {
            Result result = Result.Success;
            string complistId = "MyApplication";
            string popupAppletMoniker = "Welririx.Core.Attachments.ExistingCatalogsPopupApplet";
            string typeName = "Welririx.Resources.Employee";
            var employee = (IEmployee)NewComponent(typeName);
            CompList.Add(employee, complistId);


            if (employee != null)
            {
                IAttachmentLinkCollection attColl = employee.Attachments;
                AttachmentInfo attInfo = new AttachmentInfo
                    {
                        Bind = complistId,
                        Moniker = "Welririx.Resources.EmployeeAttachmentCollection",
                        MainKey = "",
                        KeyType = "System.String"
                    };

                object[] parms = new object[] { attInfo, attColl, 0, true };
                object[] args = new object[] { parms };
                // Differs from CatalogPopupRule only in this callback, which also records the
                // chosen attachment key on the report.
                result = CallChildApplet(popupAppletMoniker, new EventDelegate(AttachmentPopupClosed), args);    
            }
            return result;
        }

        /// <summary>
        /// Opens the bind editor to pick a component list id. On the general page the business
        /// object must be typed into its box first, and matchSourceCode is then true; on other
        /// pages the applet moniker serves as the business object.
        /// </summary>
        public Result OnPopupComponentId()
        {
            Result result = Result.Success;
            String sTitle = LoadLocalString("SelectComponentListIdTitle");
            String sRequestor = sTitle;

            string associatedBusObj = "";
            bool matchSourceCode = false;

            // Fire updateable does not do the bind correctly.  
            // This applet just uses Report and Dashboards as moniker. Need to retrieve the associated Business Object
            if (CurrentReportPageName.ToUpper().Equals("GENERAL") && CurrentReportAppletMoniker.ToUpper().Equals("GENERAL"))
            {
                associatedBusObj = (string)GetControlValue(GetDecoratedName(KEYRPTSTG_EB_BOCMPNT));
                // A blank or whitespace-only entry stops here with an error box instead of opening
                // the editor.
                if (associatedBusObj.Trim().Equals(""))
                {
                    const string errorMessage = "Please specify a Business Object Component.";
                    const string title = "Welririx Core Reporting";
                    return OpenMessageBox(errorMessage, CmdShowMessageBox.MessageBoxType.Error, title);
                }
                else
                {
                    matchSourceCode = true;
                }
            }
            else
            {
                associatedBusObj = CurrentReportAppletMoniker;
                matchSourceCode = false;
            }


            string stateVariables = "";
            string sourceInstanceId = VContext.InstanceId;
            string sourceMoniker = VContext.Moniker.MonikerName;
            string applet = CurrentReportPageName;
            string action = "Peja";
            string eventName = "";
            string defFeatureName = CurrentReportPageName;
            string typeFlag = "any";
            return CallChildApplet("Welririx.Content.Editor.BindEditorApplet", null // event delegate
                                   , sRequestor
                                   , associatedBusObj
                                   , stateVariables
                                   , sourceInstanceId
                                   , sourceMoniker
                                   , typeFlag
                                   , applet
                                   , matchSourceCode
                                   , action
                                   , eventName
                                   , defFeatureName
                );

        }

        /// <summary>
        /// Refreshes the formula box after the code editor closes; the arguments are not used.
        /// </summary>
        public Result OnFormulaEditorClosed(params object[] notUsed)
        {
            RefreshFormula();
            return Result.Success;
        }

        /// <summary>
        /// Makes sure the AllowReport event exists with the current method signature for the
        /// report's business object, product family and page, then opens the code editor on the
        /// report's formula handler.
        /// </summary>
        public Result OnPopupFormula()
        {
            Result result = Result.Success;
            ReportConfigElement tempReport = CurrentReportConfig;

            // Create or load WelririxEvent to store method signature for event.
            IWelririxEvent eWelririxEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent");
            eWelririxEvent.BusinessObjectName = Moniker.GetCompName(CurrentReportAppletMoniker);
            eWelririxEvent.Name = "AllowReport";
            eWelririxEvent.ProductFamilyName = Moniker.GetFamilyName(CurrentReportAppletMoniker);
            eWelririxEvent.PageName = CurrentReportPageName;

            string methodSignature = "out System.Boolean bAllowReport";
            Type entityType;
            string entityPrefix;
            ServerApplication.ContentConfig.GetPrimaryComponent(CurrentReportAppletMoniker, CurrentReportPageName, out entityType, out entityPrefix);
            // The signature gets the page's primary component as a second argument when one
            // exists. For example, a component type Welririx.Resources.Employee with prefix "Emp"
            // gives "out System.Boolean bAllowReport, Welririx.Resources.IEmployee oEmp". Without a
            // primary component the second argument is an object named oUnused, so the signature
            // always has two parameters.
            if (entityType != null)
                methodSignature = string.Format("{0}, {1}.I{2} o{3}", methodSignature, entityType.Namespace, entityType.Name, entityPrefix);
            else
                methodSignature = string.Format("{0}, System.Object oUnused", methodSignature);

            //Attempt to load using the current business object, product family and page.
            result = eWelririxEvent.LoadByID();

            //Load failed, meaning we have to create a new WelririxEvent.
            if (result.IsNoDataFound)
            {
                // A new event stores the computed signature and AR as its method prefix and is
                // added inside a transaction.
                eWelririxEvent.MethodSignature = methodSignature;
                eWelririxEvent.DefaultMethodPrefix = "AR";

                try
                {
                    // An exception rolls the transaction back and is rethrown; a failed result
                    // without an exception is rolled back after the block.
                    BeginTransaction(eWelririxEvent);
                    result = eWelririxEvent.Add();
                    result += Commit(eWelririxEvent);
                }
                catch (Exception)
                {
                    result += Rollback(eWelririxEvent);
                    throw;
                }

                if (result.HasFailed)
                {
                    result += Rollback(eWelririxEvent);
                }
            }
            //Load was successful, but there may be a method signature mismatch. (e.g. arguments changed)
            else if (eWelririxEvent.MethodSignature != methodSignature)
            {
                // Only a changed signature triggers an update; for example, a page that gains a
                // primary component moves from the oUnused form to the typed form.
                eWelririxEvent.MethodSignature = methodSignature;

                BeginTransaction(eWelririxEvent);

                try
                {
                    result = eWelririxEvent.Update();
                    result += Commit(eWelririxEvent);
                }
                catch (Exception)
                {
                    result += Rollback(eWelririxEvent);
                    throw;
                }

                if (result.HasFailed)
                {
                    result += Rollback(eWelririxEvent);
                }
            }

            // The code editor opens only when the load, add or update succeeded.
            if (result.IsSuccess)
            {
                // Select or create the handler for the event.
                tempReport.UsesAccessFormula = true;
                IEventHandler eHandler;
                // UsesAccessFormula is set before the handler lookup; GetFormula returns
                // NoDataFound when the report has no handler yet.
                result = tempReport.GetFormula(CurrentUser, out eHandler);

                //Creating a new handler for the event, with a new name
                if (result.IsNoDataFound)
                {
                    // A new handler is requested under the report's FormulaMethodName;
                    // OnFormulaEditorClosed refreshes the formula box afterwards.
                    result = CallChildApplet("Welririx.EventMaintenance.CodeEventApplet", new EventDelegate(OnFormulaEditorClosed),
                        CurrentReportAppletMoniker, "AllowReport", "Applet", tempReport.FormulaMethodName, false); 
                }
                else
                {
                    //Load with the existing events and handler.
                    result = CallChildApplet("Welririx.EventMaintenance.CodeEventApplet", new EventDelegate(OnFormulaEditorClosed),
                        CurrentReportAppletMoniker, "AllowReport", "Applet", eHandler.GetType().FullName, eHandler.HandlerKey, false);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the control to the bind text; propId is not used.
        /// </summary>
        public Result UpdateBind(string ctrlId, string propId, string bind)
        {
            return SetControlValue(ctrlId, bind);
        }
        #endregion

        #region State Change rules
        /// <summary>
        /// Adds a report under the node the context menu was opened on, which is a page or the
        /// General or Dashboard group, and then selects the new report.
        /// </summary>
        public Result OnAddReport()
        {
            Result result = Result.Success;
            
            try
            {
                // 0 - collect data so that no data will be lost
                CollectData();   

                // 1 - add report
                var state = GetControlValue("tree") as TreeSelectionState;
                var item = ReportHierarchyService.Find(state.ActionNodeId);
                // AddReport creates the report item and its configuration in the service and
                // returns the new item, whose Id is also the new tree node id.
                var report = ReportHierarchyService.AddReport(item);

                // 2 - expand tree
                ExpandChildren(item, true);
                // ExpandChildren sends only items not yet expanded, so the new report node reaches
                // the client before the selection command.
                Page.AddCommand(new CmdTreeSelectNode("tree", report.Id));
            }
            catch (Exception ex)
            {
                // Any exception becomes an error result with code -1 instead of escaping the rule.
                result = new Result(-1, ResultSeverity.Error, ex);
            }

            return result;
        }


        /// <summary>
        /// Asks for confirmation before deleting the report under the context menu. The node id is
        /// kept in ActionNodeId because the callback runs on a later request.
        /// </summary>
        public Result OnDeleteReport()
        {
            CollectData();
            var state = GetControlValue<TreeSelectionState>("tree");
            var report = ReportHierarchyService.GetConfig<ReportConfigElement>(state.ActionNodeId);
            ActionNodeId = state.ActionNodeId;

            string confirmDeleteMessage = LoadLocalString("ConfirmDeleteReportText");
            string confirmDeleteCaption = LoadLocalString("ConfirmDeleteReportCaption");
            // The localized message is a format string that receives the report's display text.
            string text = string.Format(confirmDeleteMessage, report.DisplayText);

            return OpenMessageBox(text, CmdShowMessageBox.MessageBoxType.YesNo, confirmDeleteCaption, String.Empty, 400, 200, false,
                                  new EventDelegate(OnDeleteReportClosed), CmdShowMessageBox.MessageBoxButton.No);
        }

        public Result OnDeleteReportClosed(params object[] confirm)
        {
            Result result = Result.Success;
            // Only an answer of yes, in any case, deletes; No is the default button.
            if (confirm.Length > 0 && Convert.ToString(confirm[0]).ToLower() == "yes")
            {
                string clickedNodeId = ActionNodeId;
                string currentNodeId = CurrentNodeId;
                // If the deleted report is the one being edited, the blank control replaces the
                // editor, so no later CollectData reads editor values into the removed report.
                if (currentNodeId == clickedNodeId)
                {
                    SwapBlank();
                }

                var report = ReportHierarchyService.GetConfig<ReportConfigElement>(clickedNodeId);
                // The parent page is taken before RemoveReport so it can be checked for emptiness
                // afterwards.
                var page = ReportHierarchyService.Find(clickedNodeId).Parent;
                // Files and the formula are read from the report configuration, which is kept
                // until the save releases them; a cancel leaves both in place.
                GetDeletedReports(m_sReportFilesToDelete_StateId).Add(report);
                GetDeletedReports(m_sReportFormulasToDelete_StateId).Add(report);
                // The report leaves the cache here, and the command below deletes its tree node on
                // the client.
                ReportHierarchyService.RemoveReport(clickedNodeId);

                Page.AddCommand(new CmdTreeDeleteNode("tree", clickedNodeId));
                
                // A page left with no reports is deleted too, together with any family that
                // becomes empty.
                if (page.Items.Count == 0)
                {
                    // automatically delete empty page
                    DeletePage(page.Id);
                }
            }
            return result;
        }

        /// <summary>
        /// Renames the report's files in the viewer folder with the delete prefix. When Filename
        /// names an existing file, every file in that folder starting with the name without its
        /// extension plus a dot is renamed; Sales.rpt selects Sales.rpt and Sales.xml.
        /// </summary>
        private Result SetFilesToBeDeleted(ReportConfigElement report)
        {
            Result result = Result.Success;
            try
            {
                string filePath = Path.Combine(PathToReportViewerApplet.FullName, report.Filename);
                if (File.Exists(filePath))
                {
                    FileInfo xmlReportFile = new FileInfo(filePath);
                    string filePrefixPath = Path.GetFileNameWithoutExtension(filePath) + ".";
                    FileInfo[] allMatchingReportFile = PathToReportViewerApplet.GetFiles(filePrefixPath + "*");
                    foreach (FileInfo oFile in allMatchingReportFile)
                    {
                        var destinationPath = Path.Combine(PathToReportViewerApplet.FullName, m_sREPORT_TO_DELETE_PREFIX + oFile.Name);
                        oFile.MoveTo(destinationPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes a warning result instead of an exception, so the save rule
                // carries on with the other queued reports.
                result = new Result(100, ResultSeverity.Warning, LoadLocalString("WRNNODEL", "Unable to set temporary files for deletion in ReportViewerApplet directory. Any temporary files will need to be deleted manually. Exception provided:\n\n" + ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Clears the required component list id in the report and in its box at once, without
        /// confirmation.
        /// </summary>
        public Result OnDeleteComponentId()
        {
            CurrentReportConfig.RequiredComplistId = null;
            return SetControlValue(GetDecoratedName(GENRPTSTG_EB_COMPONENTID), "");
        }

        /// <summary>
        /// Asks for confirmation before the formula handler is deleted.
        /// </summary>
        public Result OnDeleteFormula()
        {
            string confirmDeleteCaption = LoadLocalString("ConfirmDeleteFormulaCaption");
            string confirmDeleteMessage = LoadLocalString("ConfirmDeleteFormulaText");
            return OpenMessageBox(confirmDeleteMessage, CmdShowMessageBox.MessageBoxType.YesNo, confirmDeleteCaption, String.Empty, 400, 200, false,
                                  new EventDelegate(OnConfirmDeleteFormula), CmdShowMessageBox.MessageBoxButton.No);
        }

        public Result OnConfirmDeleteFormula(params object[] oConfirmed)
        {
            // Unlike a report deletion, the handler is deleted at once rather than when the
            // configuration is saved; the box then shows the no-formula text.
            string answer = (string)oConfirmed[0];
            if (answer.ToLower() == "yes")
            {
                DeleteFormula(CurrentReportConfig);
                return RefreshFormula();                
            }
            return Result.Success;
        }

        /// <summary>
        /// Removes a page node, its report nodes and its cache entries, then removes ancestor
        /// families that became empty; an item that is not a page is ignored.
        /// </summary>
        private void DeletePage(string nodeId)
        {
            var page = ReportHierarchyService.Find(nodeId);
            
            if (page.ItemType == ItemTypes.Page)
            {
                var family = page.Parent;

                foreach (var item in page.Items)
                {
                    // Report nodes are deleted on the client one by one before the page node.
                    DeleteLeafTreeNode(item.Id);
                }
                DeleteLeafTreeNode(page.Id); //delete page tree node
                ReportHierarchyService.RemovePage(page.Id); //delete page and its reports from cache

                var itemToDelete = family;
                
                // This walks up from the deleted page's family and removes each family that has
                // just become empty. For example, removing the only page of a family that is the
                // only child of its parent removes both levels. The loop stops at the first
                // ancestor that still has items or is not a family, such as the group.
                while (itemToDelete.ItemType == ItemTypes.Family && itemToDelete.Items.Count == 0)
                {
                    family = itemToDelete.Parent;
                    ReportHierarchyService.RemoveFromCache(itemToDelete.Id); //delete empty family from cache
                    DeleteLeafTreeNode(itemToDelete.Id);
                    itemToDelete = family;
                }
            }
        }
            
        private void DeleteLeafTreeNode(string treeNodeId)
        {
            Page.AddCommand(new CmdTreeDeleteNode("tree", treeNodeId));
        }

        //The OnAddPage rule is used to add pages to the tree. The code works on the concept that a page is added to an already 
        //existing folder.
        public Result OnAddPage()
        {
            //This call is used to pop up the AddPagePopupApplet where the user has to select a folder for the page and its display
            //text from dropdown controls.  The OnAddPageClosed function retrieves the values chosen.
            return CallChildApplet("Welririx.Core.Reports.AddPagePopupApplet", new EventDelegate(OnAddPageClosed));
        }

        /// <summary>
        /// Callback of the add page popup. It expects exactly two arguments, the family moniker and
        /// the page name; any other count gives an error result.
        /// </summary>
        public Result OnAddPageClosed(params object[] parameters)
        {
            Result result = Result.Success;

            //The user has to select from a dropdown list the folder for a page, therefor it already exists.
            if (parameters.Length == 2)
            {
                try
                {
                    string sFamilyMoniker = Convert.ToString(parameters[0]);
                    string sPageName = Convert.ToString(parameters[1]);

                    // A page that already exists in the clone is not added again; a message is
                    // shown instead.
                    if (CurrentReportsConfig.Config.GetPage(sFamilyMoniker, sPageName) == null)
                    {
                        var reportPageItem = ReportHierarchyService.AddPageAndReport(sFamilyMoniker, sPageName);
                        reportPageItem.IsInitiallyExpanded = true;
                        var family = reportPageItem.Parent;
                        // Unexpanded ancestor families are flagged to open, up to the first
                        // ancestor the client already has. ExpandChildren from that ancestor then
                        // sends the missing family and page nodes in one pass; a new page under a
                        // never-opened family sends the family node and then the page node.
                        while (!family.HasExpanded)
                        {
                            family.IsInitiallyExpanded = true;
                            family = family.Parent;
                        }
                        
                        ExpandChildren(family, true);
                        Page.AddCommand(new CmdTreeSelectNode("tree", reportPageItem.Id));
                    }
                    else
                    {
                        OpenMessageBox(LoadLocalString("PageExist"));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions while adding become an error result with code -1.
                    result = new Result(-1, ResultSeverity.Error, ex);
                }
            }
            else
            {
                result = new Result(-1, "moniker and page parameters not found.");
            }

            return result;
        }

        /// <summary>
        /// Asks for confirmation before deleting the page under the context menu, keeping its node
        /// id for the callback.
        /// </summary>
        public Result OnDeletePage()
        {
            CollectData();
            var state = GetControlValue<TreeSelectionState>("tree");
            ActionNodeId = state.ActionNodeId;
            PageConfigElement page = ReportHierarchyService.GetConfig<PageConfigElement>(state.ActionNodeId);
            string pageName = page.PageTitle;
            string confirmDeleteMessage = LoadLocalString("ConfirmDeletePageText");
            string confirmDeleteCaption = LoadLocalString("ConfirmDeletePageCaption");
            string text = string.Format(confirmDeleteMessage, pageName);

            return OpenMessageBox(text, CmdShowMessageBox.MessageBoxType.YesNo, confirmDeleteCaption, String.Empty, 400, 200, false,
                                  new EventDelegate(OnDeletePageClosed), CmdShowMessageBox.MessageBoxButton.No);
        }

        public Result OnDeletePageClosed(params object[] oConfirm)
        {
            if (oConfirm.Length > 0 && Convert.ToString(oConfirm[0]).ToLower() == "yes")
            {
                string nodeId = ActionNodeId;
                PageConfigElement page = ReportHierarchyService.GetConfig<PageConfigElement>(nodeId);

                bool returnToBlankScreen = false;
                ReportConfigElement currentReport = CurrentReportConfig;

                // The formulas of all the page's reports are deleted when the configuration is
                // saved. If one of them is open in the editor, the blank view is shown instead.
                foreach (ReportConfigElement report in page.Reports)
                {
                    GetDeletedReports(m_sReportFormulasToDelete_StateId).Add(report);
                    if (currentReport == report)
                    {
                        returnToBlankScreen = true;
                    }
                }

                if (returnToBlankScreen)
                {
                    SwapBlank();
                }
                // DeletePage sends the tree commands and removes the page and its reports from the
                // cache.
                DeletePage(ActionNodeId);
            }


            return Result.Success;
        }

        public Result OnCancel()
        {
            return CloseView(true);
        }

        /// <summary>
        /// Hides every SSRSDorverenReport report and rebuilds the tree from the options node down.
        /// </summary>
        public Result OnDisableAllSSRSReports()
        {
            var result = Result.Success;

            Page.AddCommand(new CmdTreeDeleteNode("tree", OptionsNodeId)); //bug 23122 if the options page is open, overlap will occur, so delete
            Page.AddCommand(new CmdTreeDeleteNode("tree", "Reports")); //bug 23122 delete report folder cleanly

            // Each report item is visited; the item's checked state is changed along with its
            // configuration, so nodes sent later match Show.
            foreach (var item in ReportHierarchyService.Items.Where(i => i.ItemType == ItemTypes.Report))
            {
                var report = ReportHierarchyService.GetConfig<ReportConfigElement>(item.Id);
                // Only SSRSDorverenReport entries are hidden, and every other report keeps its
                // visibility.
                if (report.ReportType == ReportType.SSRSDorverenReport)
                {
                    report.Show = false;
                    item.State = TreeCheckedState.Unchecked;
                }
            }
           
            // ResetExpanded runs before the rebuild: ExpandItem sends a node only while its item's
            // HasExpanded is false, and the Reports nodes were deleted on the client above.
            ReportHierarchyService.ResetExpanded();

            // The flag is raised only for the duration of the rebuild so that the report nodes
            // created during it show SSRSDorverenReport entries unchecked. It is cleared again
            // straight after, because a later node replacement should follow the report's Show
            // value.
            DisableDorverenReports = true;
            InitializeTree(CurrentReportsConfig, true);
            DisableDorverenReports = false;
            return result;
        }
        #endregion

        #region tree functions

        /// <summary>
        /// Builds a leaf node for a report, with a checkbox set from isChecked, a delete menu item
        /// and no children.
        /// </summary>
        private TreeNodeWeb GetReportNode(ReportConfigElement reportConfig, String reportNodeId, bool isChecked)
        {
            TreeNodeWeb leafNode = new TreeNodeWeb(reportNodeId, reportConfig.DisplayText);
            if (reportConfig.ReportType != ReportType.SSRSDorverenReport)
            {
                leafNode.IconUrl = "none";
            }
            else
            {
                leafNode.IconUrl = "none";
            }

            leafNode.MightHaveChildren = false;
            leafNode.HasCheckBox = true;
            leafNode.CheckedState = isChecked ? TreeCheckedState.Checked : TreeCheckedState.Unchecked;
            string deleteMenu = LoadLocalString("DeleteReportMenuText");
            leafNode.ContextMenu.Add(new MenuCommand(deleteMenu, "OnDeleteReport"));
            return leafNode;
        }

        #endregion

        #region Save rules
        public override Result DefaultSaveRule()
        {
            // CollectData reads whichever editor is shown into the clone; CollectDataToBeSaved
            // then rebuilds the report fields from the report editor when that editor is shown.
            Result result = CollectData();
            result += CollectDataToBeSaved();
            // The configuration is written before the base save rule runs, only when the
            // collected data is valid. Then the files and formulas of the reports deleted since
            // the last save are released.
            if (!result.HasFailed)
            {
                CurrentReportsConfig.Save("Edited by user " + CurrentUser.UserName + " in the Report Manager Applet");
                // Files go first, then formulas. Each call adds its result, so a warning for one
                // file does not stop the rest.
                foreach (ReportConfigElement report in GetDeletedReports(m_sReportFilesToDelete_StateId))
                {
                    result += SetFilesToBeDeleted(report);
                }
                foreach (ReportConfigElement report in GetDeletedReports(m_sReportFormulasToDelete_StateId))
                {
                    // A report added since on the same page with the same id owns the formula now.
                    PageConfigElement page = CurrentReportsConfig.Config.GetPage(report.Page.AppletMoniker, report.Page.PageName);
                    // A null page means the whole page was deleted; a page on which GetReport
                    // finds no report with the id means nothing took the id over.
                    if (page == null || page.GetReport(report.ReportId) == null)
                    {
                        result += DeleteFormula(report);
                    }
                }
                // Both queues are emptied once processed, so a second save repeats no releases.
                ClearStateValue(m_sReportFilesToDelete_StateId);
                ClearStateValue(m_sReportFormulasToDelete_StateId);
            }
            // The base save rule runs whether or not the collected data was valid.
            result += base.DefaultSaveRule();
            if (result.IsSuccess)
            {
                //this reset our state so we don't popup the confirmation message ('are you sure you
                //want to exit with out saving') because we've just saved the file
                this.IsClean = true;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the selected report from the report editor before a save. All type-specific
        /// fields are cleared first and then filled from the controls the current editor has, so
        /// values that belonged to a previous report type are dropped.
        /// </summary>
        private Result CollectDataToBeSaved()
        {
            Result result = Result.Success;
            ReportConfigElement oReport = null;
            object oCtrlVal = null;
            
            if (String.Equals(_reportConfigEditorUrl, CurrentSwapPage, StringComparison.InvariantCultureIgnoreCase))
            {
                oReport = CurrentReportConfig;

                // Fields with no matching control on the editor stay cleared.
                ClearConfigurationElements(ref oReport);
                
                // Display text
                if (!String.Equals(oReport.DisplayText, Convert.ToString(GetControlValue(GENRPTSTG_EB_DISPTEXT,true)),StringComparison.InvariantCultureIgnoreCase) )
                {
                    oReport.DisplayText = Convert.ToString(GetControlValue(GENRPTSTG_EB_DISPTEXT,true));
                    // The node is rebuilt by CreateReportNode so its label, checkbox and menu
                    // follow the report.
                    result += Page.AddCommand(new CmdTreeReplaceNode("tree", CurrentNodeId, CreateReportNode(CurrentNodeId, oReport)));
                }

                // Report Type
                oReport.ReportType = GetReportType();

                // Default Print check box
                if (PageHasControl(GENRPTSTG_CHB_DFLTPRINT,out oCtrlVal))
                {
                    // Here PageHasControl only checks that GetDecoratedName returns a non-blank
                    // name; the value is read without FindControl.
                    oReport.IsDefaultPrint = Convert.ToBoolean(oCtrlVal);
                }
                
                // Is Document check box
                if (PageHasControl(GENRPTSTG_CHB_ISDOCUMENT,out oCtrlVal))
                {
                    oReport.IsDocument = Convert.ToBoolean(oCtrlVal);
                }
                
                // Connectivity drop down box
                if (PageHasControl(GENRPTSTG_CHB_DEFAULTURL,out oCtrlVal) || PageHasControl(SSRS_CHB_DEFAULTURL,out oCtrlVal))
                {
                    // With the default path in use, SSRSReport takes DefaultBaseUrl and every
                    // other type DefaultBaseFilePath, and the drop-down is set to show it.
                    // Otherwise the pre-configured radio chooses between the drop-down and the
                    // free-text box.
                    oReport.UsesDefaultPath = Convert.ToBoolean(oCtrlVal);
                    if (PageHasControl(GENRPTSTG_DDB_URL,out oCtrlVal))
                    {
                        if (oReport.UsesDefaultPath)
                        {
                            switch (oReport.ReportType)
                            {
                                case ReportType.SSRSReport:
                                    oReport.Url = CurrentReportsConfig.Config.DefaultBaseUrl;
                                    break;
                                default:
                                     oReport.Url = CurrentReportsConfig.Config.DefaultBaseFilePath;   
                                    break;
                            }
                            result += SetControlValue(GetDecoratedName(GENRPTSTG_DDB_URL), oReport.Url);
                        }
                        else if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radUrlPreConfigured"))))
                        {
                            oReport.Url = GetDropDownBoxValue(GetDecoratedName(GENRPTSTG_DDB_URL));
                        }
                        else
                        {
                            oReport.Url = GetControlValue<string>(GetDecoratedName("ebUrl"));
                        }
                    }
                }
                else if (PageHasControl(GENRPTSTG_CHB_DFLTPATH,out oCtrlVal))
                {
                    oReport.UsesDefaultPath = Convert.ToBoolean(oCtrlVal);
                }

                //File
                if (PageHasControl(GENRPTSTG_DDB_REPFLEPTH,out oCtrlVal))
                {
                    // A file chosen in the drop-down turns the default path off for the report.
                    oReport.UsesDefaultPath = false;
                    oReport.Filename = GetDropDownBoxValue(GetDecoratedName(GENRPTSTG_DDB_REPFLEPTH));
                }
                else if (PageHasControl(GENRPTSTG_EB_FILENAME,out oCtrlVal))
                {
                    oReport.Filename = Convert.ToString(oCtrlVal);
                }

                // Base file path
                if (PageHasControl(GENRPTSTG_DDB_BASEPTH,out oCtrlVal))
                {
                    // The default path overrides any chosen base path and is written back into the
                    // drop-down.
                    if (oReport.UsesDefaultPath)
                    {
                        oReport.FileBasePath = CurrentReportsConfig.Config.DefaultBaseFilePath;
                        result += SetControlValue(GetDecoratedName(GENRPTSTG_DDB_BASEPTH), oReport.FileBasePath);
                    }
                    else if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radCEPreConfigured"))))
                    {
                        oReport.FileBasePath = GetDropDownBoxValue(GetDecoratedName(GENRPTSTG_DDB_BASEPTH));
                    }
                    else
                    {
                        oReport.FileBasePath = GetControlValue<string>(GetDecoratedName("ebBasePath"));
                    }
                }

                // SQL connectivity
                if (PageHasControl(GENRPTSTG_DDB_CONNECTIVITY,out oCtrlVal))
                {
                    // The drop-down value is a DropDownExtendedValue, and its DisplayValue is
                    // stored.
                    oReport.Connectivity = ((DropDownExtendedValue)GetControlValue(GetDecoratedName(GENRPTSTG_DDB_CONNECTIVITY))).DisplayValue;
                }

                // Access Id
                oReport.AccessId = Convert.ToInt32(GetControlValue(GetDecoratedName(GENRPTSTG_EB_ACCESSID)));

                // Required Complist Id
                if (PageHasControl(GENRPTSTG_EB_COMPONENTID,out oCtrlVal))
                {
                    oReport.RequiredComplistId = Convert.ToString(oCtrlVal);
                }
                
                // Correspondance Setup
                if (PageHasControl(KEYRPTSTG_EB_CORRPROCSETP,out oCtrlVal))
                {
                    oReport.CorrespondanceProcessSetup = Convert.ToString(oCtrlVal);
                }

                // Attachment catalog
                if (PageHasControl(KEYRPTSTG_EB_ATTACHCATALG,out oCtrlVal))
                {
                    oReport.AttachmentCatalog = Convert.ToString(oCtrlVal);
                }

                // Attachment component
                if (PageHasControl(KEYRPTSTG_EB_ATTACHCMPNT,out oCtrlVal))
                {
                    oReport.AttachmentComponent = Convert.ToString(oCtrlVal);
                }
                
                // bus obj component
                if (PageHasControl(KEYRPTSTG_EB_BOCMPNT,out oCtrlVal))
                {
                    oReport.BusinessObjectComponent = Convert.ToString(oCtrlVal);
                }

                // keyword template file path
                if (PageHasControl(KEYRPTSTG_EB_XMLTMPFLEPTH,out oCtrlVal))
                {
                    oReport.KeywordTemplateFilePath = Convert.ToString(oCtrlVal);
                }

                // keyword xslt file path
                if (PageHasControl(KEYRPTSTG_EB_XSLTFLEPTH,out oCtrlVal))
                {
                    oReport.KeywordXSLTFilePath = Convert.ToString(oCtrlVal);
                }

                // keyword report output
                if (PageHasControl(KEYRPTSTG_DDB_REPTOUTPUT,out oCtrlVal))
                {
                    oReport.KeywordReportOutput = Convert.ToString(oCtrlVal);
                }

                // Report is for lookups only
                if (PageHasControl(CERPTSTG_CHB_LOOKUPS,out oCtrlVal) || PageHasControl(CERPTSTG_CHB_LOOKUPSALT,out oCtrlVal))
                {
                    // Either lookups checkbox fills the flag, depending on which one the editor
                    // has.
                    oReport.IsForLookupOnly = Convert.ToBoolean(oCtrlVal);
                }

                // report output
                if (PageHasControl(CERPTSTG_DDB_REPOUT,out oCtrlVal))
                {
                    // The SSRS output drop-down further down also writes ReportOutput, so its
                    // value wins when both names decorate.
                    oReport.ReportOutput = Convert.ToString(oCtrlVal);
                }

                // CE file path
                if (PageHasControl(CENTRPTSTG_DDB_CENTPATH,out oCtrlVal))
                {
                    // The pre-configured radio selects the drop-down value; otherwise the
                    // free-text path is used.
                    if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radCryEntPreConfigured"))))
                    {
                        oReport.CrystalEnterprisePath = GetDropDownBoxValue(GetDecoratedName(CENTRPTSTG_DDB_CENTPATH));
                    }
                    else
                    {
                        oReport.CrystalEnterprisePath = GetControlValue<string>(GetDecoratedName("ebCrystalEnterprisePath"));
                    }
                }

                // CE document name
                if (PageHasControl(CENTRPTSTG_EB_DOCNAME,out oCtrlVal))
                {
                    oReport.CrystalEnterpriseDocName = Convert.ToString(oCtrlVal);
                }

                // Formula type
                if (PageHasControl(FRMRPTSTG_DDB_TYPE,out oCtrlVal))
                {
                    oReport.FormulaType = Convert.ToString(oCtrlVal);
                }

                // Formula source
                if (PageHasControl(FRMRPTSTG_EB_SOURCE,out oCtrlVal))
                {
                    oReport.FormulaSource = Convert.ToString(oCtrlVal);
                }

                // SSRS Url
                if (PageHasControl(SSRS_EDITBOX_REPORT_PATH_ID, out oCtrlVal))
                {
                    oReport.Url = Convert.ToString(oCtrlVal);
                }

                // SSRS Root Path
                if (PageHasControl(SSRS_CHECKBOX_USE_ROOT_REPORT_ID, out oCtrlVal))
                {
                    oReport.UseSSRSRootPath = Convert.ToBoolean(oCtrlVal);
                }

                // SSRS Output Format
                if (PageHasControl("ddSSRSReportOutput", out oCtrlVal))
                {
                    oReport.ReportOutput = Convert.ToString(oCtrlVal);
                }

                // Email deliver method
                if (PageHasControl(SHRDRPTSTG_DDB_DELIVMTHD,out oCtrlVal))
                {
                    oReport.EmailDeliveryMethod = Convert.ToString(oCtrlVal);
                }

                // email component
                if (PageHasControl(SHRDRPTSTG_EB_EMAILCMPT, out oCtrlVal))
                {
                    oReport.EmailComponent = Convert.ToString(oCtrlVal);
                }

                // Parameters of report types that don't use them are removed last.
                result += UpdateGridData();
            }

            return result;
        }

        /// <summary>
        /// Removes parameters the current report type doesn't keep. Attachment, file system,
        /// formula and correspondence reports lose their component, user option and static query
        /// parameters; Crystal embedded reports lose only static query parameters; other types keep
        /// all of them.
        /// </summary>
        private Result UpdateGridData()
        {
            Result result = Result.Success;
            ReportConfigElement oReport = CurrentReportConfig;
            ArrayList list = new ArrayList();

            if (oReport.ReportType.Equals(ReportType.AttachmentReport) ||
                oReport.ReportType.Equals(ReportType.FileSystemReport) ||
                oReport.ReportType.Equals(ReportType.FormulaReport) ||
                oReport.ReportType.Equals(ReportType.CorrespondanceReport))
            {
                // For the four types, add the parameters to the list.
                // Since the deletion occurs based on name, it shouldn't pose an issue to have duplicates in the list.

                foreach (ComponentParameterConfigElement comPar in oReport.ComponentParameters)
                {
                    list.Add(comPar.Name);
                }

                foreach (UserPromptParameterConfigElement userPar in oReport.UserOptionParameters)
                {
                    list.Add(userPar.Name);
                }

                foreach (StaticQueryParameterConfigElement queryPar in oReport.StaticQueryParameters)
                {
                    list.Add(queryPar.Name);
                }
            }

            if (oReport.ReportType.Equals(ReportType.CrystalEmbeddedReport))
            {
                foreach (StaticQueryParameterConfigElement queryPar in oReport.StaticQueryParameters)
                {
                    list.Add(queryPar.Name);
                }
            }

            // Names are gathered first and deleted afterwards, so no parameter collection is
            // changed while it is being enumerated.
            foreach (string parameterName in list)
            {
                oReport.DeleteParameter(parameterName);
            }

            return result;
        }
        #endregion

        #region Welririx Report Configuration XML initialization

        /// <summary>
        /// Adds the options node and the Reports root to the tree. On first load the tree control
        /// is also set to cascade checks, hide its root, and call OnTreeSelect and
        /// OnExpandChildren; a reload skips that set-up.
        /// </summary>
        private void InitializeTree(ReportsConfig config, bool reload)
        {
            if (!reload)
            {
                Tree tree = FindControl<Welririx.UI.Web.Controls.Tree>("Tree");
                tree.CascadeChecks = true;
                tree.ShowRootNode = false;
                tree.OnSelectRuleId = "OnTreeSelect";
                tree.OnNeedsChildrenRuleId = "OnExpandChildren";
            }
            
            AddGlobalOptionsNode();
            AddReportsNode();

        }

        /// <summary>
        /// Called by the tree when a node needs children; it sends only the direct children of that
        /// node, because recursive is false.
        /// </summary>
        public void OnExpandChildren()
        {
            TreeSelectionState state = GetControlValue<TreeSelectionState>(GetDecoratedName("tree"));
            var item = ReportHierarchyService.Find(state.ActionNodeId);

            ExpandChildren(item, false);
        }

        /// <summary>
        /// Passes each child of parent to ExpandItem.
        /// </summary>
        private void ExpandChildren(ReportHierarchyItem parent, bool recursive)
        {
            foreach (var item in parent.Items)
            {
                ExpandItem(parent, item, recursive);
            }
        }

        /// <summary>
        /// Sends the node for an item once, tracked by HasExpanded. MightHaveChildren lets the
        /// client ask later for the children of an item that has any. With recursive set, the walk
        /// continues only into items marked IsInitiallyExpanded, whether or not their own node was
        /// sent now.
        /// </summary>
        private void ExpandItem(ReportHierarchyItem parent, ReportHierarchyItem item, bool recursive)
        {
            if (!item.HasExpanded)
            {
                item.HasExpanded = true;
                var node = new TreeNodeWeb(item.Id, item.DisplayText);
                node.IconUrl = "none";
                AddContextualMenus(node, item);

                node.MightHaveChildren = item.Items.Count > 0;
                node.HasCheckBox = item.HasCheckBox;
                node.IsThreeStateParent = item.HasCheckBox;
                node.IsSortedByText = true;
                node.CheckedState = item.State;
                node.IsInitiallyExpanded = item.IsInitiallyExpanded;

                Page.AddCommand(new CmdAddTreeNode("tree", parent.Id, node));
            }

            if (recursive && item.IsInitiallyExpanded)
            {
                ExpandChildren(item, recursive);
            }
        }

        /// <summary>
        /// Adds the context menu by item type: Add Page on families, Add Report and Delete Page on
        /// pages, and Delete Report on reports; other types get none.
        /// </summary>
        private void AddContextualMenus(TreeNodeWeb node, ReportHierarchyItem item)
        {
            switch (item.ItemType)
            {
                case ItemTypes.Family:
                    node.ContextMenu.Add(new MenuCommand(LoadLocalString("AddPageMenuText"), "OnAddPage"));
                    break;
                case ItemTypes.Page:
                    node.ContextMenu.Add(new MenuCommand(LoadLocalString("AddReportMenuText"), "OnAddReport"));
                    node.ContextMenu.Add(new MenuCommand(LoadLocalString("DeletePageMenuText"), "OnDeletePage"));
                    break;
                case ItemTypes.Report:
                    node.ContextMenu.Add(new MenuCommand(LoadLocalString("DeleteReportMenuText"), "OnDeleteReport"));
                    break;
            }
        }

        #region global options node
        /// <summary>
        /// The options node is a root node with no children and no checkbox; OnTreeSelect
        /// recognizes it by OptionsNodeId.
        /// </summary>
        private void AddGlobalOptionsNode()
        {
            string rootNodeText = LoadLocalString("TreeOptionsNodeDisplayText");
            TreeNodeWeb rootNode = new TreeNodeWeb(OptionsNodeId, rootNodeText);
            rootNode.IconUrl = "none";
            rootNode.MightHaveChildren = false;

            Page.AddCommand(new CmdAddRootTreeNode("tree", rootNode));
        }

        #endregion
        #region Reports node
        /// <summary>
        /// Adds the Reports root and its three groups. Each group's hierarchy item is flagged
        /// expanded because its node is sent here, while the groups' children are sent later, on
        /// demand or when a handler expands them.
        /// </summary>
        private void AddReportsNode()
        {
            string rootNodeText = LoadLocalString("TreeRootDisplayText");
            TreeNodeWeb rootNode = new TreeNodeWeb("Reports", rootNodeText);

            var reportHierarchyReportsNode = ReportHierarchyService.Find("Reports");
            reportHierarchyReportsNode.HasExpanded = true;

            rootNode.MightHaveChildren = true;

            rootNode.IconUrl = "none";
            rootNode.HasCheckBox = false;

            Page.AddCommand(new CmdAddRootTreeNode("tree", rootNode));

            AddWelririxReportsNode(rootNode.ID);
            AddGeneralReportsNode(rootNode.ID);
            AddDashboardReportsNode(rootNode.ID);
        }

        /// <summary>
        /// The Welririx group takes its checkbox and checked state from the hierarchy item and
        /// offers Add Page, since its reports sit in families and pages.
        /// </summary>
        private void AddWelririxReportsNode(string parentNodeId)
        {
            string welririxReportsNodeText = LoadLocalString("WelririxReportsTreeNodeDisplayText");
            TreeNodeWeb reportsNode = new TreeNodeWeb("Reports.WelririxReports", welririxReportsNodeText);

            var reportHierarchyItem = ReportHierarchyService.Find("Reports.WelririxReports");
            reportHierarchyItem.HasExpanded = true;

            reportsNode.MightHaveChildren = reportHierarchyItem.Items.Count > 0;

            reportsNode.IconUrl = "none";
            reportsNode.HasCheckBox = reportHierarchyItem.HasCheckBox;
            reportsNode.IsThreeStateParent = true;
            reportsNode.CheckedState = reportHierarchyItem.State;
            reportsNode.IsSortedByText = true;

            string addParentFolderMenu = LoadLocalString("AddPageMenuText");
            reportsNode.ContextMenu.Add(new MenuCommand(addParentFolderMenu, "OnAddPage"));

            Page.AddCommand(new CmdAddTreeNode("tree", parentNodeId, reportsNode));
        }

        /// <summary>
        /// The General and Dashboard groups have no checkbox and offer Add Report directly.
        /// </summary>
        private void AddGeneralReportsNode(string parentNodeId)
        {
            string generalReportsNodeText = LoadLocalString("GeneralReportsTreeNodeDisplayText");
            TreeNodeWeb reportsNode = new TreeNodeWeb("Reports.GeneralReports", generalReportsNodeText);

            var reportHierarchyItem = ReportHierarchyService.Find("Reports.GeneralReports");
            reportHierarchyItem.HasExpanded = true;

            reportsNode.MightHaveChildren = reportHierarchyItem.Items.Count > 0;

            reportsNode.IconUrl = "none";
            reportsNode.HasCheckBox = false;

            string addFolderMenu = LoadLocalString("AddReportMenuText");
            reportsNode.ContextMenu.Add(new MenuCommand(addFolderMenu, "OnAddReport"));

            Page.AddCommand(new CmdAddTreeNode("tree", parentNodeId, reportsNode));
        }

        /// <summary>
        /// Same form as the General group, for dashboard reports.
        /// </summary>
        private void AddDashboardReportsNode(string parentNodeId)
        {
            string dashboardReportsNodeText = LoadLocalString("DashboardReportsTreeNodeDisplayText");
            TreeNodeWeb reportsNode = new TreeNodeWeb("Reports.DashboardReports", dashboardReportsNodeText);

            var reportHierarchyItem = ReportHierarchyService.Find("Reports.DashboardReports");
            reportHierarchyItem.HasExpanded = true;

            reportsNode.MightHaveChildren = reportHierarchyItem.Items.Count > 0;

            reportsNode.IconUrl = "none";
            reportsNode.HasCheckBox = false;

            string addFolderMenu = LoadLocalString("AddReportMenuText");
            reportsNode.ContextMenu.Add(new MenuCommand(addFolderMenu, "OnAddReport"));

            Page.AddCommand(new CmdAddTreeNode("tree", parentNodeId, reportsNode));
        }

        #endregion
        /// <summary>
        /// Relative paths are mapped through the current request; rooted paths are checked as
        /// given. A null or empty directory throws, so callers test for empty first, as CollectData
        /// does.
        /// </summary>
        private bool DirectoryExists(string directory)
        {
            if (string.IsNullOrEmpty(directory))
                throw new ArgumentNullException("directory");
            if (Path.IsPathRooted(directory) == false)
                return Directory.Exists(HttpContext.Current.Server.MapPath(directory));
            else
                return Directory.Exists(directory);
        }

        #endregion

        /// <summary>
        /// Each Swap helper records the loaded control in CurrentSwapPage before swapping, and a
        /// failed swap is raised as an exception.
        /// </summary>
        private void SwapBlank()
        {
            CurrentSwapPage = m_sBlankUrl;
            Result result = SwapView("userControlContainer", PagePath + m_sBlankUrl);

            if (result.HasFailed)
            {
                throw new ResultException(result);
            }
        }

        private void SwapManagePageReports(string sPageName)
        {
            CurrentSwapPage = m_sManagePageReportsUrl;
            Result result = SwapView("userControlContainer", PagePath + m_sManagePageReportsUrl);

            if (result.HasFailed)
            {
                throw new ResultException(result);
            }
        }
        
        private void SwapEditor()
        {
            CurrentSwapPage = _reportConfigEditorUrl;
            SwapView("userControlContainer", PagePath + _reportConfigEditorUrl).Assert();
        }

        private void SwapOptions()
        {
            CurrentSwapPage = m_sReportOptionsEditorUrl;
            Result result = SwapView("userControlContainer", PagePath + m_sReportOptionsEditorUrl);

            if (result.HasFailed)
            {
                throw new ResultException(result);
            }
        }

        /// <summary>
        /// Fills the options editor from the clone. The radio pairs get client scripts so each
        /// radio enables its own control and disables the other; drop-downs list the URLs and base
        /// paths already in use; and the ad hoc settings container is loaded for the configured
        /// type.
        /// </summary>
        private void InitializeReportOptionsEditor()
        {
            ReportsConfig config = CurrentReportsConfig;

            // setup editbox that shows the report service url
            var ebSSRSReportWebServiceUrl = FindControl(GetDecoratedName("ebSSRSReportWebServiceUrl")) as EditBox;

            // setup editbox that shows the report manager url
            var ebSSRSReportManagerUrl = FindControl(GetDecoratedName("ebSSRSReportManagerUrl")) as EditBox;

            // setup editbox that shows the root report path
            var ebSSRSRootReportPath = FindControl(GetDecoratedName("ebSSRSRootReportPath")) as EditBox;

            var ebCrystalEnterpriseServer = FindControl(GetDecoratedName("ebCrystalEnterpriseServer")) as EditBox;

            // setup the checkbox that shows the use default server option
            var chkUseReportServerForParameterOptions = FindControl(GetDecoratedName("chkUseReportServerForParameterOptions")) as CheckBox;

            // setup the checkbox that shows the use alpha order option
            var chkAlphaOrder = FindControl(GetDecoratedName("chkAlphaOrder")) as CheckBox;

            // setup controls that allow the selection of the 'default url' preconfigured list or entering in a new url
            var radDefaultUrl = FindControl(GetDecoratedName("radUrlPreConfigured")) as RadioButton;
            var radCustomUrl = FindControl(GetDecoratedName("radUrlCustom")) as RadioButton;
            var ddDefaultUrls = FindControl(GetDecoratedName("ddDefaultUrl")) as DropDownBox;
            var ebDefaultUrl = FindControl(GetDecoratedName("ebDefaultUrl")) as EditBox;

            // setup controls that allow the selection of the 'default basefilepath' preconfigured list or entering in a new path
            var radPreCryBasePath = FindControl(GetDecoratedName("radCryPreConfigured")) as RadioButton;
            var radCryBasePath = FindControl(GetDecoratedName("radCryCustom")) as RadioButton;
            var ddDefaultCryBasePaths = FindControl(GetDecoratedName("ddDefaultFileBasePath")) as DropDownBox;
            var ebDefaultCryBasePath = FindControl(GetDecoratedName("ebDefaultFileBasePath")) as EditBox;

            // Each script enables the first control when its radio is selected and disables the
            // second; the scripts of each pair mirror each other.
            radDefaultUrl.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );", ddDefaultUrls.ClientID, ebDefaultUrl.ClientID);
            radCustomUrl.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );", ebDefaultUrl.ClientID, ddDefaultUrls.ClientID);
            radPreCryBasePath.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );", ddDefaultCryBasePaths.ClientID, ebDefaultCryBasePath.ClientID);
            radCryBasePath.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );", ebDefaultCryBasePath.ClientID, ddDefaultCryBasePaths.ClientID);

            ebSSRSReportWebServiceUrl.Text = config.Config.SSRSReportWebServiceUrl;
            ebSSRSReportManagerUrl.Text = config.Config.SSRSReportManagerUrl;
            ebSSRSRootReportPath.Text = config.Config.SSRSRootReportPath;

            // The drop-downs are filled from the values in use before the default is selected by
            // text.
            foreach (string item in config.GetUrlsInUse())
            {
                ddDefaultUrls.Items.Add(new DropDownItem(item, item, null));
            }
            foreach (string item in config.GetFileBasePathsInUse())
            {
                ddDefaultCryBasePaths.Items.Add(new DropDownItem(item, item, null));
            }
            ddDefaultUrls.SelectedText = config.Config.DefaultBaseUrl;
            ddDefaultCryBasePaths.SelectedText = config.Config.DefaultBaseFilePath;
            ebCrystalEnterpriseServer.Text = config.Config.CrystalEnterpriseServerUrl;
            chkUseReportServerForParameterOptions.Checked = config.Config.UseReportServerForParameterOptions;
            chkAlphaOrder.Checked = config.Config.ArrangeInAlphaOrder;

            var ddCrystalReportsVersion = FindControl(GetDecoratedName("ddCrystalReportsVersion")) as DropDownBox;
            ddCrystalReportsVersion.SetItemsFromEnum(typeof(CrystalReportsVersion));
            ddCrystalReportsVersion.SelectedText = config.Config.CrystalReportsVersion;

            var ebDefaultReportFileSystemPath = FindControl(GetDecoratedName("ebDefaultReportFileSystemPath")) as EditBox;
            ebDefaultReportFileSystemPath.Text = config.Config.DefaultReportFileSystemPath;

            var ebReportFileExportPath = FindControl(GetDecoratedName("ebReportFileExportPath")) as EditBox;
            ebReportFileExportPath.Text = config.Config.ReportFileExportPath;

            // setup "add hoc reports" controls
            var adHocReportsReportTypeDropDownBox = FindControl<DropDownBox>("adHocReportsReportTypeDropDownBox");
            // The blank first item stands for None, which is left out of the list; the selection
            // maps None back to blank.
            adHocReportsReportTypeDropDownBox.Items.Add(new DropDownItem("", "", ""));
            foreach (AdHocReportsReportTypes adHocReportsReportType in Enum.GetValues(typeof(AdHocReportsReportTypes)))
            {
                if (adHocReportsReportType != AdHocReportsReportTypes.None)
                {
                    adHocReportsReportTypeDropDownBox.Items.Add(new DropDownItem(adHocReportsReportType.ToString(), adHocReportsReportType.ToString(), ""));
                }
            }
            adHocReportsReportTypeDropDownBox.SelectedValue = config.Config.AdHocReportsReportType == AdHocReportsReportTypes.None ? "" : config.Config.AdHocReportsReportType.ToString();
            var adHocReportsCrystalSettingsGroupBox = FindControl<GroupBox>("adHocReportsCrystalSettingsGroupBox");
            var adHocReportsXsltSettingsGroupBox = FindControl<GroupBox>("adHocReportsXsltSettingsGroupBox");
            // The settings container gets the control for the stored type and its path boxes are
            // filled; an unknown type throws NotSupportedException.
            switch (config.Config.AdHocReportsReportType)
            {
                case AdHocReportsReportTypes.None:
                    SwapView(GetDecoratedName("adHocReportsReportTypeSettingsContainer"), PagePath + m_sBlankUrl);
                    break;
                case AdHocReportsReportTypes.Crystal:
                    // Crystal Reports
                    SwapView(GetDecoratedName("adHocReportsReportTypeSettingsContainer"), PagePath + _AdHocReportsCrystalSettingsUrl);
                    // crystalReportPath
                    var adHocReportscrystalReportPathEditBox = FindControl<EditBox>("adHocReportscrystalReportPathEditBox");
                    adHocReportscrystalReportPathEditBox.Text = config.Config.AdHocReportsCrystalReportPath;
                    break;
                case AdHocReportsReportTypes.Xslt:
                    // Xslt Reports
                    SwapView(GetDecoratedName("adHocReportsReportTypeSettingsContainer"), PagePath + _AdHocReportsXsltSettingsUrl);
                    // adHocReportsXslPathEditBox
                    var adHocReportsXslPathEditBox = FindControl<EditBox>("adHocReportsXslPathEditBox");
                    adHocReportsXslPathEditBox.Text = config.Config.AdHocReportsXslPath;
                    // adHocReportsXslTemporaryPathEditBox
                    var adHocReportsXslTemporaryPathEditBox = FindControl<EditBox>("adHocReportsXslTemporaryPathEditBox");
                    adHocReportsXslTemporaryPathEditBox.Text = config.Config.AdHocReportsXslTemporaryPath;
                    break;
                default:
                    throw new NotSupportedException(string.Format("An unsupported ad hoc report type was found. ReportType='{0}'", config.Config.AdHocReportsReportType));
            }
			
			
        }

        /// <summary>
        /// Runs when the ad hoc type changes. A blank value means None, and other values are parsed
        /// ignoring case. The settings control is swapped and its boxes are filled from the clone,
        /// not from unsaved text.
        /// </summary>
        public Result adHocReportsReportTypeDropDownBox_Select(params object[] values)
        {
            Result retval = Result.Success;
            var adHocReportsReportTypeDropDownBox = GetControlValueContaining<DropDownExtendedValue>("adHocReportsReportTypeDropDownBox");
            if (adHocReportsReportTypeDropDownBox != null)
            {
                AdHocReportsReportTypes adHocReportsReportType = adHocReportsReportTypeDropDownBox.DisplayValue == "" ? 
                    AdHocReportsReportTypes.None : (AdHocReportsReportTypes)Enum.Parse(typeof(AdHocReportsReportTypes), adHocReportsReportTypeDropDownBox.DisplayValue, true);
                ReportsConfig config = CurrentReportsConfig;
                switch (adHocReportsReportType)
                {
                    case AdHocReportsReportTypes.None:
                        SwapView("adHocReportsReportTypeSettingsContainer", PagePath + m_sBlankUrl);
                        break;
                    case AdHocReportsReportTypes.Crystal:
                        SwapView("adHocReportsReportTypeSettingsContainer", PagePath + _AdHocReportsCrystalSettingsUrl);
                        SetControlValueContaining("adHocReportscrystalReportPathEditBox", config.Config.AdHocReportsCrystalReportPath);
                        break;
                    case AdHocReportsReportTypes.Xslt:
                        SwapView("adHocReportsReportTypeSettingsContainer", PagePath + _AdHocReportsXsltSettingsUrl);
                        SetControlValueContaining("adHocReportsXslPathEditBox", config.Config.AdHocReportsXslPath);
                        SetControlValueContaining("adHocReportsXslTemporaryPathEditBox", config.Config.AdHocReportsXslTemporaryPath);
                        break;
                    default:
                        throw new NotSupportedException(string.Format("An unsupported ad hoc report type was found. ReportType='{0}'", adHocReportsReportType));
                }
            }
            return retval;
        }

        /// <summary>
        /// Turns remote errors on for the SSRS web service typed in the options editor.
        /// </summary>
        public Result enableRemoteErrorsLabel_Rule(params object[] values)
        {
            return EnableSSRSRemoteErrors(true);
        }

        public Result disableRemoteErrorsLabel_Rule(params object[] values)
        {
            return EnableSSRSRemoteErrors(false);
        }

        /// <summary>
        /// Uses the URL now in the edit box, saved or not. EnableRemoteErrors is set on a proxy
        /// built for that URL and a confirmation follows; an exception becomes an error result, and
        /// a blank URL shows a message instead.
        /// </summary>
        private Result EnableSSRSRemoteErrors(bool enable)
        {
            Result retval = Result.Success;
            string ssrsReportWebServiceUrl = GetControlValueContaining<string>("ebSSRSReportWebServiceUrl");

            // if url has not been entered, nothing to do...
            if (!string.IsNullOrWhiteSpace(ssrsReportWebServiceUrl))
            {
                try
                {
                    var ssrsServicesProxy = new SSRSServicesProxy(ssrsReportWebServiceUrl);
                    ssrsServicesProxy.EnableRemoteErrors = enable;
                    string retMessage = enable ? "SSRSRemoteErrorsEnabled" : "SSRSRemoteErrorsDisabled";
                    retval = OpenMessageBox(LoadLocalString(retMessage));
                }
                catch (Exception ex)
                {
                    retval = new Result(-1, ResultSeverity.Error, ex);
                }
            }
            else
            {
                retval = OpenMessageBox(LoadLocalString("SSRSWebServiceUrlNotDefined"));
            }

            return retval;
        }

        /// <summary>
        /// Prepares the report editor for the selected node: loads its two tabs, fills the display
        /// text and type, records container ids in state, loads the sub-controls for the type and
        /// fills them from the report.
        /// </summary>
        private void InitializeReportConfigEditor()
        {
            var reportConfigEditorTabs = FindControl<TabPane>("reportConfigEditorTabs");
            if (reportConfigEditorTabs != null)
            {
                reportConfigEditorTabs.Pages[0].LoadContent(PagePath + "/ReportConfigEditor_Settings.ascx");
                reportConfigEditorTabs.Pages[1].LoadContent(PagePath + "/ReportConfigEditor_Parameters.ascx");
            }

            // include custom controls into the cApplet
            TreeSelectionState state = GetControlValue<TreeSelectionState>("tree");
            ReportConfigElement reportConfig = ReportHierarchyService.GetConfig<ReportConfigElement>(state.ActionNodeId);

            string newReportDisplayText = LoadLocalString("NewReportDisplayName");
            // A report with no display text is new and gets the localized default name, which is
            // written into the report.
            if (reportConfig.DisplayText == null)  // new report
            {
                reportConfig.DisplayText = newReportDisplayText;
            }

            var ddReportType = (DropDownBox)FindControl(GetDecoratedName(GENRPTSTG_DDB_REPTYPE));
            var ebDisplayText = (EditBox)FindControl(GetDecoratedName(GENRPTSTG_EB_DISPTEXT));
            ebDisplayText.Text = reportConfig.DisplayText;

            // The type list is filled before the current type is selected, since the selection
            // must match an item.
            PopulateReportType();
            ddReportType.SelectedValue = reportConfig.ReportType.ToString();

            // The container ids are stored in state because SwapReportLocation and
            // ShowReportParameters use them on later requests, such as a type change.
            GenericReportLocationUccId = GetDecoratedName("uccGenericReportLocation");
            GenericReportParametersUccId = GetDecoratedName("uccGenericQueryParameters");

            ReportParametersGroupAreaId = GetDecoratedName("ReportParametersGroupArea");

            // no other parameters need to be set here because swap report location does that for us.
            ReportSettingsUccId = GetDecoratedName("ucReportSettings");
            AccessControlUccId = GetDecoratedName("ucAccessControl");

            // setup controls
            SwapReportLocation(reportConfig.ReportType);

            SetPreviouslySetControlValues(reportConfig);
        }

        /// <summary>
        /// Fills the controls of the current editor from the report. Every lookup uses FindControl,
        /// so only controls on the loaded sub-controls are touched; on a dashboard page some
        /// controls are disabled or hidden.
        /// </summary>
        private void SetPreviouslySetControlValues(ReportConfigElement oReport)
        {

            //When the report type is changed, set the initial controls

            object oCtrlVal = null;
            object oCtrl = null;
            CheckBox chkDefaultUrl = null;
            CheckBox chkDfltPrint = null;
            CheckBox chkIsDocument = null;
            CheckBox chkLookupsOnly = null;
            EditBox ebAccessId = null;
            EditBox ebFormulaSource = null;
            EditBox ebFormula = null;
            EditBox ebEmailComponent = null;
            EditBox ebAttachment = null;
            EditBox ebBOComponent = null;
            EditBox ebKywrdXMLFilePath = null;
            EditBox ebKywrdXSLTFilePath = null;
            EditBox ebComponentId = null;
            EditBox ebSSRSReportPath = null;
            DropDownBox ddConnectivity = null;
            DropDownBox ddType = null;
            DropDownBox ddCrystalOutput = null;
            DropDownBox ddSSRSOutput = null;
            DropDownBox ddKeywordOutput = null;
            DropDownBox ddEmailDelivMthd = null;
            Button btDeleteFormula = null;
            Button btDeleteComponentId = null;
            Grid gdParameters = null;
            Grid gdOptions = null;
            Grid gdQueryParameters = null;
            GridState oOptionsGridState = null;
            GridState oParametersGridState = null;
            GridState oQueryParametersGridState = null;

            if (this.PageHasControl(GENRPTSTG_CHB_DEFAULTURL,true,out oCtrlVal,out oCtrl) || PageHasControl(SSRS_CHB_DEFAULTURL, true, out oCtrlVal, out oCtrl))
            {
                chkDefaultUrl = (CheckBox)oCtrl;
                chkDefaultUrl.Checked = oReport.UsesDefaultPath;
                // The URL drop-down is hidden when the default URL box is checked, but only when
                // the SSRS checkbox name also decorates.
                if (this.PageHasControl(GENRPTSTG_DDB_URL,true,out oCtrlVal,out oCtrl) && PageHasControl(SSRS_CHB_DEFAULTURL))
                {
                    ddConnectivity = (DropDownBox)oCtrl;
                    if (chkDefaultUrl.Checked)
                    {
                        ddConnectivity.Visible = false;
                    }
                }
            }
            if (this.PageHasControl(GENRPTSTG_CHB_DFLTPRINT,true,out oCtrlVal,out oCtrl))
            {
                chkDfltPrint = (CheckBox)oCtrl;
                chkDfltPrint.Checked = oReport.IsDefaultPrint;
                // Dashboard reports can't change the default print, document or lookups flags; the
                // checkboxes show the stored value but are disabled.
                if (oReport.IsOnDashboardPage)
                {
                    chkDfltPrint.Enabled = false;
                }
            }
            if (this.PageHasControl(GENRPTSTG_CHB_ISDOCUMENT,true,out oCtrlVal,out oCtrl))
            {
                chkIsDocument = (CheckBox)oCtrl;
                chkIsDocument.Checked = oReport.IsDocument;
                if (oReport.IsOnDashboardPage)
                {
                    chkIsDocument.Enabled = false;
                }
            }
            // ReportTypeSupportsLookups also unchecks and disables the lookups checkbox for types
            // that don't support lookups.
            if (ReportTypeSupportsLookups(oReport.ReportType))
            {
                if (this.PageHasControl(CERPTSTG_CHB_LOOKUPSALT,true,out oCtrlVal,out oCtrl) || this.PageHasControl(CERPTSTG_CHB_LOOKUPS,true,out oCtrlVal,out oCtrl))
                {
                    chkLookupsOnly = (CheckBox)oCtrl;
                    chkLookupsOnly.Checked = oReport.IsForLookupOnly;
                    chkLookupsOnly.ToolTip = LoadLocalString(LOCALIZED_TOOLTIP_LOOKUPS);
                    if (oReport.IsOnDashboardPage)
                    {
                        chkLookupsOnly.Enabled = false;
                    }
                }
            }
            if (this.PageHasControl(KEYRPTSTG_EB_CORRPROCSETP,true,out oCtrlVal,out oCtrl))
            {
                EditBox ebCorrProcSetup = (EditBox)oCtrl;
                ebCorrProcSetup.Text = oReport.CorrespondanceProcessSetup;
            }
            if (this.PageHasControl(CERPTSTG_DDB_REPOUT,true,out oCtrlVal,out oCtrl))
            {
                ddCrystalOutput = (DropDownBox)oCtrl;
                ddCrystalOutput.SetItemsFromEnum(typeof(ReportOutput));
                // A blank output is defaulted to Pdf and saved back into the report. It is then
                // selected in a list filled from ReportOutput.
                if (IsStringEmpty(oReport.ReportOutput))
                {
                    oReport.ReportOutput = ReportOutput.Pdf.ToString();
                }
                // Crystal embedded reports can't output Dataset, so that item is removed from the
                // list, first match only, ignoring case.
                if (oReport.ReportType == ReportType.CrystalEmbeddedReport)
                {
                    int index = 0;
                    bool itemFound = false;
                    foreach (DropDownItem item in ddCrystalOutput.Items)
                    {
                        if(item.Value.Equals(ReportOutput.Dataset.ToString(), StringComparison.InvariantCultureIgnoreCase)){
                            itemFound = true;
                            break;
                        }
                        index++;
                    }
                    if(itemFound){
                        ddCrystalOutput.Items.RemoveAt(index);
                    }
                }

                // A stored Dataset output, removed above, falls back to Pdf; any other stored
                // value is selected.
                if (oReport.ReportOutput.Equals(ReportOutput.Dataset.ToString(), StringComparison.InvariantCultureIgnoreCase) && oReport.ReportType == ReportType.CrystalEmbeddedReport)
                {
                    ddCrystalOutput.SelectedValue = ReportOutput.Pdf.ToString();
                }
                else
                {
                    ddCrystalOutput.SelectedValue = oReport.ReportOutput;
                }

            }

            if(this.PageHasControl(KEYRPTSTG_DDB_REPTOUTPUT,true,out oCtrlVal,out oCtrl))
            {
                ddKeywordOutput = (DropDownBox)oCtrl;
                ddKeywordOutput.SetItemsFromEnum(typeof(KeywordReportOutput));
                // A blank keyword output defaults to Html, and a blank delivery method below
                // defaults to Attachment; both are written back into the report like the Pdf
                // default above.
                if (IsStringEmpty(oReport.KeywordReportOutput))
                {
                    oReport.KeywordReportOutput = KeywordReportOutput.Html.ToString();
                }
                ddKeywordOutput.SelectedValue = oReport.KeywordReportOutput;
            }

            if (this.PageHasControl(SHRDRPTSTG_DDB_DELIVMTHD, true, out oCtrlVal, out oCtrl))
            {
                ddEmailDelivMthd = (DropDownBox)oCtrl;
                ddEmailDelivMthd.SetItemsFromEnum(typeof(ReportEmailDeliveryMethod));
                if (IsStringEmpty(oReport.EmailDeliveryMethod))
                {
                    oReport.EmailDeliveryMethod = ReportEmailDeliveryMethod.Attachment.ToString();
                }
                ddEmailDelivMthd.SelectedValue = oReport.EmailDeliveryMethod;
            }
            if (this.PageHasControl(SHRDRPTSTG_EB_EMAILCMPT, true, out oCtrlVal, out oCtrl))
            {
                ebEmailComponent = (EditBox)oCtrl;
                ebEmailComponent.Text = oReport.EmailComponent;
            }
          
            if (this.PageHasControl(KEYRPTSTG_EB_ATTACHCATALG,true,out oCtrlVal,out oCtrl))
            {
                ebAttachment = (EditBox)oCtrl;
                ebAttachment.Text = oReport.AttachmentCatalog;
            }
            if (this.PageHasControl(KEYRPTSTG_EB_ATTACHCMPNT,true,out oCtrlVal,out oCtrl))
            {
                ebAttachment = (EditBox)oCtrl;
                ebAttachment.Text = oReport.AttachmentComponent;
            }

            if (this.PageHasControl(SSRS_EDITBOX_REPORT_PATH_ID, true, out oCtrlVal, out oCtrl))
            {
                ebSSRSReportPath = oCtrl as EditBox;
                ebSSRSReportPath.Text = oReport.Url;
            }

            if (this.PageHasControl(FRMRPTSTG_EB_SOURCE,true,out oCtrlVal,out oCtrl))
            {
                ebFormulaSource = (EditBox)oCtrl;
                ebFormulaSource.Text = oReport.FormulaSource;
            }
            if (this.PageHasControl(FRMRPTSTG_DDB_TYPE,true,out oCtrlVal,out oCtrl))
            {
                ddType = (DropDownBox)oCtrl;
                ddType.SelectedValue = oReport.FormulaType;
            }
            if (this.PageHasControl(KEYRPTSTG_EB_BOCMPNT,true,out oCtrlVal,out oCtrl))
            {
                ebBOComponent = (EditBox)oCtrl;
                ebBOComponent.Text = oReport.BusinessObjectComponent;
            }
            if (this.PageHasControl(KEYRPTSTG_EB_XMLTMPFLEPTH,true,out oCtrlVal,out oCtrl))
            {
                ebKywrdXMLFilePath = (EditBox)oCtrl;
                ebKywrdXMLFilePath.Text = oReport.KeywordTemplateFilePath;
            }
            if (this.PageHasControl(KEYRPTSTG_EB_XSLTFLEPTH,true,out oCtrlVal,out oCtrl))
            {
                ebKywrdXSLTFilePath = (EditBox)oCtrl;
                ebKywrdXSLTFilePath.Text = oReport.KeywordXSLTFilePath;
            }
            if (this.PageHasControl(GENRPTSTG_DDB_CONNECTIVITY,true,out oCtrlVal,out oCtrl))
            {
                ddConnectivity = (DropDownBox)oCtrl;
                ddConnectivity.SelectedText = oReport.Connectivity;
            }
            if (this.PageHasControl(GENRPTSTG_EB_ACCESSID,true,out oCtrlVal,out oCtrl))
            {
                ebAccessId = (EditBox)oCtrl;
                ebAccessId.Text = oReport.AccessId.ToString();
            }
            if (this.PageHasControl(GENRPTSTG_EB_FORMULA,true,out oCtrlVal,out oCtrl))
            {
                ebFormula = (EditBox)oCtrl;

            }
            // The formula and delete buttons are only located here so that a dashboard report can
            // hide them below.
            if (this.PageHasControl(GENRPTSTG_BTN_DELFORMULA,true,out oCtrlVal,out oCtrl))
            {
                btDeleteFormula = (Button)oCtrl;
            }
            if (this.PageHasControl(GENRPTSTG_EB_COMPONENTID,true,out oCtrlVal,out oCtrl))
            {
                ebComponentId = (EditBox)oCtrl;
                ebComponentId.Text = oReport.RequiredComplistId;
            }
            if (this.PageHasControl(GENRPTSTG_BTN_DELCOMPID,true,out oCtrlVal,out oCtrl))
            {
                btDeleteComponentId = (Button)oCtrl;
            }
            if (this.PageHasControl(GENRPTSTG_GRD_PARAMETERS,true,out oCtrlVal,out oCtrl))
            {
                gdParameters = (Grid)oCtrl;
                oParametersGridState = gdParameters.State;
            }
            if (this.PageHasControl(GENRPTSTG_GRD_OPTIONS,true,out oCtrlVal,out oCtrl))
            {
                gdOptions = (Grid)oCtrl;
                oOptionsGridState = gdOptions.State;
            }
            if (this.PageHasControl(GENRPTSTG_GRD_QUERYPARAMETERS,true,out oCtrlVal,out oCtrl))
            {
                gdQueryParameters = (Grid)oCtrl;
                oQueryParametersGridState = gdQueryParameters.State;
            }

            // Grids not on the editor have null states and are skipped by RefreshGrids.
            RefreshGrids(oOptionsGridState,oParametersGridState,oQueryParametersGridState);
            RefreshFormula();

            // For dashboard reports the parameter grid is read-only, and the formula and component
            // id controls are hidden.
            if (oReport.IsOnDashboardPage)
            {
                if (gdParameters != null)
                {
                    gdParameters.CanAdd = false;
                    gdParameters.CanEdit = false;
                    gdParameters.CanDelete = false;
                }
                if (ebFormula != null)
                {
                    ebFormula.Visible = false;
                }
                if (btDeleteFormula != null)
                {
                    btDeleteFormula.Visible = false;
                }
                if (ebComponentId != null)
                {
                    ebComponentId.Visible = false;
                }
                if (btDeleteComponentId != null)
                {
                    btDeleteComponentId.Visible = false;
                }
            }

        }

        /// <summary>
        /// True for every type except attachment, file system, formula and correspondence reports;
        /// for those it also clears and disables the lookups checkbox when the editor has it.
        /// </summary>
        private bool ReportTypeSupportsLookups(ReportType report)
        {
            
            bool retValue = true;
            switch (report)
            {
                case ReportType.AttachmentReport:
                case ReportType.FileSystemReport:
                case ReportType.FormulaReport:
                case ReportType.CorrespondanceReport:
                    retValue = false;
                    break;
            }
            if (!retValue)
            {
               CheckBox chkLookups = FindControl(GetDecoratedName(CERPTSTG_CHB_LOOKUPS)) as CheckBox;
               if (chkLookups != null)
               {
                   chkLookups.Checked = false;
                   chkLookups.Enabled = false;
               }
            }
            return retValue;
             
        }

        /// <summary>
        /// Loads the sub-controls for a report type into the editor's containers for settings,
        /// location, component list, user options, query parameters and access control. It may also
        /// fill defaults into CurrentReportConfig and wire client scripts. Types without a case
        /// load no sub-controls, and the result is always Success.
        /// </summary>
        private Result SwapReportLocation(ReportType iReportType)
        {
            ReportConfigElement oReport = CurrentReportConfig;
            string sReportLocUccName = ReportLocationUccId;
            string sReportSettingsUccName = ReportSettingsUccId;
            string sAccessControlUccName = AccessControlUccId;
            string sReportQueryParamUccName = ReportQueryParamUccId;
            string sReportComponentListParamUccName = ReportComponentListParamUccId;
            string sReportUserOptionsParamUccName = ReportUserOptionsParamUccId;
            string sDashboardJavascript = String.Empty;
            // A correspondence report hides the generic location container below; every other
            // type shows it again.
            this.SetControlStyle(this.GenericReportLocationUccId, "display", "block");

            switch (iReportType)
            {
                // SSRS Report
                case ReportType.SSRSReport:

                    if (oReport.Url == null || oReport.Url == string.Empty)
                    {
                        IEnumerable<string> urlsInUse = CurrentReportsConfig.GetUrlsInUse(oReport.ReportType);
                        oReport.Url = "http://";
                        foreach (string item in urlsInUse)
                        {
                            oReport.Url = item;
                            break;
                        }
                    }

                    SwapView(this.GenericReportLocationUccId, this.PagePath + "/GenericReportLocation.ascx");
                    SwapView(this.GenericReportParametersUccId, this.PagePath + "/GenericReportParameters.ascx");
                    // switch control arrangement sub tab 1
                    SwapView(sReportSettingsUccName, PagePath + m_sGeneralReportSettingsUrl);
                    // arrangement sub tab 2
                    SwapView(GetDecoratedName("ucReportLocation"), PagePath + m_sUrlReportLocationUrl);
                    // sub tab 3
                    SwapView(GetDecoratedName("ucComponentListParameters"), PagePath + m_sComponentListParamUrl);
                    // sub tab 4
                    SwapView(GetDecoratedName("ucUserOptionsParameters"), PagePath + m_sUserOptionsParamUrl);
                    // sub tab 5
                    SwapView(GetDecoratedName("ucQueryParameters"), PagePath + m_sQueryParamUrl);

                    ShowReportParameters(true);

                    var ddUrl = (DropDownBox)FindControl(GetDecoratedName(GENRPTSTG_DDB_URL));
                    var chkDefaultUrl = (CheckBox)FindControl(GetDecoratedName(GENRPTSTG_CHB_DEFAULTURL));
                    var radPreConfiguredUrl = (RadioButton)FindControl(GetDecoratedName("radUrlPreConfigured"));
                    var radCustomUrl = (RadioButton)FindControl(GetDecoratedName("radUrlCustom"));
                    var ebUrl = (EditBox)FindControl(GetDecoratedName("ebUrl"));
                    sDashboardJavascript = string.Format(@"getControl(""{0}"")._resizeUCC()", ((Welririx.UI.Web.Controls.UserControlContainer)this.FindControl(GetDecoratedName("ucReportLocation"))).ClientID);
                    // Checking the default URL box hides the drop-down, the edit box and both
                    // radios on the client and resizes the location container.
                    chkDefaultUrl.OnChangeScript = string.Format(@"getControl(""{0}"").setVisible( !(this.getControlValue()) );getControl(""{1}"").setVisible( !(this.getControlValue()) );getControl(""{2}"").setVisible( !(this.getControlValue()) );getControl(""{3}"").setVisible( !(this.getControlValue()) );{4}", ddUrl.ClientID, ebUrl.ClientID, radCustomUrl.ClientID, radPreConfiguredUrl.ClientID, sDashboardJavascript);
                    string dfltText = LoadLocalString("DefaultUrlText");
                    chkDefaultUrl.Text = string.Format(dfltText, CurrentReportsConfig.Config.DefaultBaseUrl);
                    radPreConfiguredUrl.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );{2}", ddUrl.ClientID, ebUrl.ClientID, sDashboardJavascript);
                    radCustomUrl.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );{2}", ebUrl.ClientID, ddUrl.ClientID, sDashboardJavascript);

                    IEnumerable<string> urlsInUseSSRS = CurrentReportsConfig.GetUrlsInUse(oReport.ReportType);
                    foreach (string item in urlsInUseSSRS)
                    {
                        // Blank URLs in use are left out of the drop-down.
                        if (item != null && item != string.Empty)
                        {
                            ddUrl.Items.Add(new DropDownItem(item, item, null));
                        }
                    }

                    ddUrl.SelectedValue = CurrentReportConfig.Url;
                    // These controls show only when the report doesn't use the default path.
                    ddUrl.IsVisible = !CurrentReportConfig.UsesDefaultPath;
                    radCustomUrl.IsVisible = !CurrentReportConfig.UsesDefaultPath;
                    radPreConfiguredUrl.IsVisible = !CurrentReportConfig.UsesDefaultPath;
                    ebUrl.Visible = !CurrentReportConfig.UsesDefaultPath;
                    chkDefaultUrl.Checked = CurrentReportConfig.UsesDefaultPath;

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);
                    break;
                // SSRS Report with report server path
                case ReportType.SSRSDorverenReport:

                    SwapView(this.GenericReportLocationUccId, this.PagePath + "/GenericReportLocation.ascx");
                    SwapView(this.GenericReportParametersUccId, this.PagePath + "/GenericReportParameters.ascx");

                    // swap control arrangement sub tab 1
                    if (CurrentReportPageName.ToUpper() == "GENERAL" && CurrentReportAppletMoniker.ToUpper() == "GENERAL")
                    {
                        // The General settings variant is loaded only on the general page; other
                        // pages get the SSRS settings control.
                        SwapView(sReportSettingsUccName, PagePath + "/GeneralSSRSReportSettings.ascx");
                    }
                    else
                    {
                        SwapView(sReportSettingsUccName, PagePath + "/SSRSReportSettings.ascx");
                    }
                    // swap arrangement sub tab 2
                    SwapView(GetDecoratedName("ucReportLocation"), PagePath + m_ssrsLocationUrl);
                    // swap arrangement sub tab 3
                    SwapView(GetDecoratedName("ucComponentListParameters"), PagePath + m_sComponentListParamUrl);
                    // swap arrangement sub tab 4
                    SwapView(GetDecoratedName("ucUserOptionsParameters"), PagePath + m_sUserOptionsParamUrl);
                    // swap arrangement sub tab 5
                    SwapView(GetDecoratedName("ucQueryParameters"), PagePath + m_sQueryParamUrl);

                    ShowReportParameters(true);

                    var ssrsReportPath = (EditBox)FindControl(GetDecoratedName(SSRS_EDITBOX_REPORT_PATH_ID));
                    var useSSRSRootReportPath = FindControl(GetDecoratedName(SSRS_CHECKBOX_USE_ROOT_REPORT_ID)) as CheckBox;
                    ssrsReportPath.Visible = true;
                    useSSRSRootReportPath.Visible = true;
                    useSSRSRootReportPath.Checked = CurrentReportConfig.UseSSRSRootPath;
                    var ssrsOutputDropDown = (DropDownBox)FindControl(GetDecoratedName("ddSSRSReportOutput"));
                    // The output is matched ignoring case; with no match the drop-down keeps its
                    // default selection.
                    foreach (DropDownItem item in ssrsOutputDropDown.Items)
                    {
                        if (item.Value.ToLower() == CurrentReportConfig.ReportOutput.ToLower())
                        {
                            ssrsOutputDropDown.SelectedValue = item.Value;
                        }
                    }

                    ssrsReportPath.Text = CurrentReportConfig.Url;

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);
                    break;
                // Crystal Embedded Report
                case ReportType.CrystalEmbeddedReport:
                    // swap control arrangement sub tab 1
                    if (CurrentReportPageName.ToUpper().Equals("GENERAL") && CurrentReportAppletMoniker.ToUpper().Equals("GENERAL"))
                    {
                        // general crystal reports
                        SwapView(sReportSettingsUccName, PagePath + m_sGeneralCrystalEmbeddedReportSettingsUrl);
                    }
                    else
                    {
                        // page level crystal reports
                        SwapView(sReportSettingsUccName, PagePath + m_sCrystalEmbeddedReportSettingsUrl);
                    }

                    SwapView(this.GenericReportLocationUccId, this.PagePath + "/GenericReportLocation.ascx");
                    SwapView(this.GenericReportParametersUccId, this.PagePath + "/GenericReportParameters.ascx");

                    // The default path replaces the base path. A base path that is still blank
                    // takes the first path in use, or the application path when none is, and a
                    // null file name becomes empty.
                    if (CurrentReportConfig.UsesDefaultPath)
                    {
                        CurrentReportConfig.FileBasePath = CurrentReportsConfig.Config.DefaultBaseFilePath;
                    }

                    if (CurrentReportConfig.FileBasePath == null || CurrentReportConfig.FileBasePath == string.Empty)
                    {
                        IEnumerable<string> cryBasePaths = CurrentReportsConfig.GetFileBasePathsInUse();
                        CurrentReportConfig.FileBasePath = ServerApplication.SysConfig.ApplicationPath;
                        foreach (string cryBasePath in cryBasePaths)
                        {
                            CurrentReportConfig.FileBasePath = cryBasePath;
                            break;
                        }
                    }
                    if (CurrentReportConfig.Filename == null)
                    {
                        CurrentReportConfig.Filename = "";
                    }

                    // sub tab 2
                    SwapView(GetDecoratedName("ucReportLocation"), PagePath + m_sFileReportLocationUrl);
                    // sub tab 3
                    SwapView(GetDecoratedName("ucComponentListParameters"), PagePath + m_sComponentListParamUrl);
                    // sub tab 4
                    if (!CurrentReportPageName.ToUpper().Equals("GENERAL") || !CurrentReportAppletMoniker.ToUpper().Equals("GENERAL"))
                    {
                        // user options, hide it if it's a "general" dashboard
                        SwapView(GetDecoratedName("ucUserOptionsParameters"), PagePath + m_sUserOptionsParamUrl);
                    }
                    // sub tab 5
                    SwapView(GetDecoratedName("ucQueryParameters"), PagePath + m_sCrystalEmbeddedDBConnectivityUrl);

                    ShowReportParameters(true);                                 

                    // save control pointers now
                    var ddDefaultBasePath = (DropDownBox)FindControl(GetDecoratedName(GENRPTSTG_DDB_BASEPTH));
                    var chkDefaultBasePath = (CheckBox)FindControl(GetDecoratedName(GENRPTSTG_CHB_DFLTPATH));
                    var radPreCryBasePath = (RadioButton)FindControl(GetDecoratedName("radCEPreConfigured"));
                    var radCustCryBasePath = (RadioButton)FindControl(GetDecoratedName("radCECustom"));
                    var ebCryBasePath = (EditBox)FindControl(GetDecoratedName("ebBasePath"));

                    // The checkbox script hides the base path controls and resizes the location
                    // container, as for the SSRS URL.
                    sDashboardJavascript = string.Format(@"getControl(""{0}"")._resizeUCC()", ((UserControlContainer)this.FindControl(GetDecoratedName("ucReportLocation"))).ClientID);
                    chkDefaultBasePath.OnChangeScript = string.Format(@"getControl(""{0}"").setVisible( !(this.getControlValue()) );getControl(""{1}"").setVisible( !(this.getControlValue()) );getControl(""{2}"").setVisible( !(this.getControlValue()) );getControl(""{3}"").setVisible( !(this.getControlValue()) );{4}", ddDefaultBasePath.ClientID, ebCryBasePath.ClientID, radCustCryBasePath.ClientID, radPreCryBasePath.ClientID, sDashboardJavascript);
                    radPreCryBasePath.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );{2}", ddDefaultBasePath.ClientID, ebCryBasePath.ClientID, sDashboardJavascript);
                    radCustCryBasePath.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );{2}", ebCryBasePath.ClientID, ddDefaultBasePath.ClientID, sDashboardJavascript);
                    
                    string sDfltCryText = LoadLocalString("DefaultPathText");
                    string sDfltCryLabel = string.Format(sDfltCryText, CurrentReportsConfig.Config.DefaultBaseFilePath);
                    // The label loses surrounding whitespace and any trailing colons, so a
                    // formatted text ending in ':' shows without it.
                    chkDefaultBasePath.Text = sDfltCryLabel.Trim().TrimEnd(':');
                    
                    IEnumerable<string> cryBasePathsSSRS = CurrentReportsConfig.GetFileBasePathsInUse();
                    foreach (string basePath in cryBasePathsSSRS)
                    {
                        if (basePath != null && basePath != string.Empty)
                        {
                            ddDefaultBasePath.Items.Add(new DropDownItem(basePath, basePath, null));
                        }
                    }

                    ddDefaultBasePath.SelectedValue = CurrentReportConfig.FileBasePath;
                    ddDefaultBasePath.Visible = !CurrentReportConfig.UsesDefaultPath;                    
                    ebCryBasePath.Visible = !CurrentReportConfig.UsesDefaultPath;
                    radCustCryBasePath.IsVisible = !CurrentReportConfig.UsesDefaultPath;
                    radPreCryBasePath.IsVisible = !CurrentReportConfig.UsesDefaultPath;                                          
                    chkDefaultBasePath.Checked = CurrentReportConfig.UsesDefaultPath;

                    // Report File Name (Only For Ce Reports)
                    var ebRepFile = (EditBox)FindControl(GetDecoratedName(GENRPTSTG_EB_FILENAME));
                    ebRepFile.Text = CurrentReportConfig.Filename;

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);

                    break;


                // Url Based Report
                case ReportType.UrlReport:

                    SwapView(this.GenericReportLocationUccId, this.PagePath + "/GenericReportLocation.ascx");
                    SwapView(this.GenericReportParametersUccId, this.PagePath + "/GenericReportParameters.ascx");

                    // switch control arrangement sub tab 1
                    SwapView(sReportSettingsUccName, PagePath + m_sGeneralReportSettingsUrl);

                    // Null or empty Crystal Enterprise fields become empty strings before the
                    // location control is filled.
                    if (CurrentReportConfig.CrystalEnterpriseDocName == null || CurrentReportConfig.CrystalEnterpriseDocName == string.Empty)
                    {
                        CurrentReportConfig.CrystalEnterpriseDocName = "";
                    }
                    if (CurrentReportConfig.CrystalEnterprisePath == null || CurrentReportConfig.CrystalEnterprisePath == string.Empty)
                    {
                        CurrentReportConfig.CrystalEnterprisePath = "";
                    }
                    // arrangement sub tab 2

                    SwapView(GetDecoratedName("ucReportLocation"), PagePath + m_sCrystalEnterpriseLocationUrl);
                    // arrangement sub tab 3
                    SwapView(GetDecoratedName("ucComponentListParameters"), PagePath + m_sComponentListParamUrl);
                    // arrangement sub tab 4
                    SwapView(GetDecoratedName("ucUserOptionsParameters"), PagePath + m_sUserOptionsParamUrl);
                    // arrangement sub tab 5
                    SwapView(GetDecoratedName("ucQueryParameters"), PagePath + m_sQueryParamUrl);

                    ShowReportParameters(true); //show

                    // save control pointers now
                    var ddCESrvPath = (DropDownBox)FindControl(GetDecoratedName(CENTRPTSTG_DDB_CENTPATH));
                    var ebCESrvUrl = (EditBox)FindControl(GetDecoratedName("ebCrystalEnterpriseUrl"));
                    var ebCEDocName = (EditBox)FindControl(GetDecoratedName(CENTRPTSTG_EB_DOCNAME));
                    var radCECann = (RadioButton)FindControl(GetDecoratedName("radCryEntPreConfigured"));
                    var radCECust = (RadioButton)FindControl(GetDecoratedName("radCryEntCustom"));
                    var ebCEPath = (EditBox)FindControl(GetDecoratedName("ebCrystalEnterprisePath"));

                    sDashboardJavascript = string.Format(@"getControl(""{0}"")._resizeUCC()", ((UserControlContainer)this.FindControl(GetDecoratedName("ucReportLocation"))).ClientID);
                    radCECann.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );{2}", ddCESrvPath.ClientID, ebCEPath.ClientID, sDashboardJavascript);
                    radCECust.OnChangeScript = string.Format(@"getControl(""{0}"").setEnabled((this.getControlValue()) );getControl(""{1}"").setEnabled( !(this.getControlValue()) );{2}", ebCEPath.ClientID, ddCESrvPath.ClientID, sDashboardJavascript);
                    var cePaths = CurrentReportsConfig.GetCrystalEnterprisePathsInUse();
                    foreach (string cePath in cePaths)
                    {
                        ddCESrvPath.Items.Add(new DropDownItem(cePath, cePath, null));
                    }
                    ddCESrvPath.SelectedValue = CurrentReportConfig.CrystalEnterprisePath;
                    // The server URL box shows the global setting, not a per-report value.
                    ebCESrvUrl.Text = CurrentReportsConfig.Config.CrystalEnterpriseServerUrl;
                    ebCEDocName.Text = CurrentReportConfig.CrystalEnterpriseDocName;

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);
                    break;

                // File System Report
                case ReportType.FileSystemReport:

                    SwapView(this.GenericReportLocationUccId, this.PagePath + "/GenericReportLocation.ascx");
                    SwapView(this.GenericReportParametersUccId, this.PagePath + m_sBlankUrl);

                    // switch control arrangement sub tab 1
                    SwapView(sReportSettingsUccName, PagePath + m_sGeneralReportSettingsUrl);

                    // arrangement sub tab 2
                    SwapView(GetDecoratedName("ucReportLocation"), PagePath + m_sFileSystemReportLocationUrl);

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);
                    // File system reports have no parameters, so the parameter tab and area are
                    // hidden.
                    ShowReportParameters(false); // hide
                    // save control pointers now
                    var ddFileName = (DropDownBox)FindControl(GetDecoratedName(GENRPTSTG_DDB_REPFLEPTH));
                    // The current file name is added as the only item so it can be selected; other
                    // files come through OnBrowseFileSystem.
                    ddFileName.AddItem(new DropDownItem(oReport.Filename, oReport.Filename, null));
                    ddFileName.SelectedValue = oReport.Filename;
                    break;


                // Attachment Report
                case ReportType.AttachmentReport:

                    SwapView(this.GenericReportLocationUccId, this.PagePath + "/GenericReportLocation.ascx");
                    SwapView(this.GenericReportParametersUccId, this.PagePath + m_sBlankUrl);

                    ShowReportParameters(false); // hide
                    // switch control arrangement sub tab 1
                    SwapView(sReportSettingsUccName, PagePath + m_sGeneralReportSettingsUrl);

                    // arrangement sub tab 2                    
                    SwapView(GetDecoratedName("ucReportLocation"), PagePath + m_sAttachmentReportLocationUrl);
                    // The attachment ids are filled here; the returned result is not used.
                    this.PopulateDDAttachments();

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sAttachmentAccessControlUrl);
                    break;

                case ReportType.CorrespondanceReport:

                    SwapView(this.GenericReportLocationUccId, PagePath + m_sBlankUrl);
                    SwapView(this.GenericReportParametersUccId, PagePath + m_sBlankUrl);
                    // After blanking, the generic location container is hidden; the style call at
                    // the top of this method shows it again for other types.
                    this.SetControlStyle(this.GenericReportLocationUccId,"display","none");

                    // switch control arrangement sub tab 1
                    if (CurrentReportPageName.ToUpper().Equals("GENERAL") && CurrentReportAppletMoniker.ToUpper().Equals("GENERAL"))
                    {
                        SwapView(sReportSettingsUccName, PagePath + m_sGeneralCorrespondanceReportSettingsUrl);
                    }
                    else
                    {
                        SwapView(sReportSettingsUccName, PagePath + m_sCorrespondanceReportSettingsUrl);
                    }

                    SwapView(this.GenericReportLocationUccId, PagePath + m_sBlankUrl);
                    SwapView(this.GenericReportParametersUccId, PagePath + m_sBlankUrl);

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);
                    ShowReportParameters(false);
                    break;

                // Formula Report
                case ReportType.FormulaReport:

                    SwapView(this.GenericReportLocationUccId, PagePath + m_sBlankUrl);
                    SwapView(this.GenericReportParametersUccId, PagePath + m_sBlankUrl);

                    // switch control arrangement sub tab 1
                    SwapView(sReportSettingsUccName, PagePath + m_sFormulaReportSettingsUrl);

                    //Reset the swaps to show the blank controls again.
                    SwapView(this.GenericReportLocationUccId, PagePath + m_sBlankUrl);
                    SwapView(this.GenericReportParametersUccId, PagePath + m_sBlankUrl);

                    // swap access control (persists between report types)
                    SwapView(sAccessControlUccName, PagePath + m_sGeneralAccessControlUrl);
                    ShowReportParameters(false);
                    break;
            }

            return Result.Success;
        }

        /// <summary>
        /// Toggles the display of the report parameters (top-level tab/actordion and containing controls) 
        /// NOTE: to hide the entire thing there is a call that hides the group box controles in the actordion parent, but
        /// not the actual accordion.
        /// </summary>
        /// <param name="show"></param>
        private void ShowReportParameters(bool show)
        {
            this.ShowControl(this.GenericReportParametersUccId, show);
            this.ShowControl(this.ReportParametersGroupAreaId, show);
            this.SetControlStyle(this.ReportParametersGroupAreaId, "display", show ? "block" : "none");
            this.Page.AddCommand(new CmdShowTab(GetDecoratedName("reportConfigEditorTabs"), "parameters", show));
        }

        /// <summary>
        /// Deletes the report's formula handler in a transaction and clears the agency rule handler
        /// cache. UsesAccessFormula is cleared even when no handler exists, and the NoDataFound
        /// result is then returned.
        /// </summary>
        private Result DeleteFormula(ReportConfigElement oReport)
        {
            IEventHandler eHandler;
            Result eResult = oReport.GetFormula(CurrentUser, out eHandler);

            oReport.UsesAccessFormula = false;
            if (eResult.IsSuccess && !eResult.IsNoDataFound && eHandler != null)
            {
                {
                    BeginTransaction(eHandler);
                    try
                    {
                        eResult = eHandler.Delete();
                        eResult += Commit(eHandler);
                    }
                    catch (Exception)
                    {
                        // An exception rolls the transaction back and is rethrown to the caller.
                        eResult += Rollback(eHandler);
                        throw;
                    }

                }

                ServerApplication.MonkConfig.ClearAgencyRuleHandlerCache();
            }

            return eResult;
        }

        /// <summary>
        /// Applies grid edits to the report in three passes: updated rows, then deleted keys, then
        /// added rows. A name already used by another parameter shows an error box and skips that
        /// row while the others still apply, and the grids are rebuilt from the report so rejected
        /// rows revert.
        /// </summary>
        public Result SaveGridData()
        {
            ReportConfigElement oReport = CurrentReportConfig;
            GridState oParametersGridState = null;

            string sParametersDecoratedName = GetDecoratedName(GENRPTSTG_GRD_PARAMETERS);
            if (sParametersDecoratedName != null)
            {
                oParametersGridState = (GridState)GetControlValue(sParametersDecoratedName);
            }

            GridState oOptionsGridState = null;

            string sOptionsDecoratedName = GetDecoratedName(GENRPTSTG_GRD_OPTIONS);
            if (sOptionsDecoratedName != null)
            {
                oOptionsGridState = (GridState)GetControlValue(sOptionsDecoratedName);
            }

            GridState oQueryParametersGridState = null;

            string sQueryParametersDecoratedName = GetDecoratedName(GENRPTSTG_GRD_QUERYPARAMETERS);
            string messageParam = "The parameter name is already in use";
            if (sQueryParametersDecoratedName != null)
            {
                oQueryParametersGridState = (GridState)GetControlValue(sQueryParametersDecoratedName);
            }

            if (oParametersGridState != null)
            {
                // Update Component List Parameters
                foreach (GridState.GridRow oRow in oParametersGridState.UpdatedRows)
                {
                    string sParamName = (string)oRow.Cells["gcParamName"].Value;
                    string sComponentId = (string)oRow.Cells["gcComponentId"].Value;
                    string sFormerParamName = (string)oRow.Cells["gcFormerParamName"].Value;
                    // A rename deletes the former name and adds the new one; changing Emp to EmpId
                    // while no EmpId exists removes Emp and adds EmpId with the row's component
                    // id.
                    if (sFormerParamName != sParamName && oReport.GetParameter(sParamName) != null)
                    {
                        this.OpenMessageBox(messageParam, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        oReport.DeleteParameter(sFormerParamName);
                        oReport.AddComponentParameter(sParamName, sComponentId);
                    }
                }
            }

            if (oOptionsGridState != null)
            {
                // Update User Options parameters
                foreach (GridState.GridRow oRow in oOptionsGridState.UpdatedRows)
                {
                    string sParamName = (string)oRow.Cells["gcOptionName"].Value;
                    string sPromptText = (string)oRow.Cells["gcUserPrompt"].Value;
                    string sFormerParamName = (string)oRow.Cells["gcFormerOptionName"].Value;
                    if (sFormerParamName != sParamName && oReport.GetParameter(sParamName) != null)
                    {
                        this.OpenMessageBox(messageParam, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        oReport.DeleteParameter(sFormerParamName);
                        oReport.AddUserPromptParameter(sParamName, sPromptText);
                    }
                }
            }

            if (oQueryParametersGridState != null)
            {
                // Update Query parameters
                foreach (GridState.GridRow oRow in oQueryParametersGridState.UpdatedRows)
                {
                    string sParamName = (string)oRow.Cells["gcQueryParamName"].Value;
                    string sValue = (string)oRow.Cells["gcValue"].Value;
                    string sFormerParamName = (string)oRow.Cells["gcFormerQueryParamName"].Value;
                    if (sFormerParamName != sParamName && oReport.GetParameter(sParamName) != null)
                    {
                        this.OpenMessageBox(messageParam, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        oReport.DeleteParameter(sFormerParamName);
                        oReport.AddStaticQueryParameter(sParamName, sValue);
                    }
                }
            }

            if (oParametersGridState != null)
            {
                // Remove deleted parameters
                foreach (string sPrimaryKey in oParametersGridState.DeletedKeys)
                {
                    // Deleted keys are parameter names, the grids' hidden primary key.
                    oReport.DeleteParameter(sPrimaryKey);
                }
            }

            if (oOptionsGridState != null)
            {
                // Remove deleted options
                foreach (string sPrimaryKey in oOptionsGridState.DeletedKeys)
                {
                    oReport.DeleteParameter(sPrimaryKey);
                }
            }

            if (oQueryParametersGridState != null)
            {
                // Remove deleted query parameters
                foreach (string sPrimaryKey in oQueryParametersGridState.DeletedKeys)
                {
                    oReport.DeleteParameter(sPrimaryKey);
                }
            }

            if (oParametersGridState != null)
            {
                // Add new parameters
                foreach (GridState.GridRow oRow in oParametersGridState.AddedRows)
                {
                    // Added rows are refused when the name is already in use.
                    string sParamName = (string)oRow.Cells["gcParamName"].Value;
                    string sComponentId = (string)oRow.Cells["gcComponentId"].Value;
                    if (oReport.GetParameter(sParamName) != null)
                    {
                        this.OpenMessageBox(messageParam, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        oReport.AddComponentParameter(sParamName, sComponentId);
                    }
                }
            }

            if (oOptionsGridState != null)
            {
                // Add new parameters
                foreach (GridState.GridRow oRow in oOptionsGridState.AddedRows)
                {
                    string sParamName = (string)oRow.Cells["gcOptionName"].Value;
                    string sPromptText = (string)oRow.Cells["gcUserPrompt"].Value;
                    if (oReport.GetParameter(sParamName) != null)
                    {
                        this.OpenMessageBox(messageParam, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        oReport.AddUserPromptParameter(sParamName, sPromptText);
                    }
                }
            }

            if (oQueryParametersGridState != null)
            {
                // Add new parameters
                foreach (GridState.GridRow oRow in oQueryParametersGridState.AddedRows)
                {
                    string sParamName = (string)oRow.Cells["gcQueryParamName"].Value;
                    string sValue = (string)oRow.Cells["gcValue"].Value;
                    if (oReport.GetParameter(sParamName) != null)
                    {
                        this.OpenMessageBox(messageParam, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        oReport.AddStaticQueryParameter(sParamName, sValue);
                    }
                }
            }

            // The grids are refilled from the report, and the method returns Success even after
            // error boxes.
            RefreshGrids(oOptionsGridState, oParametersGridState, oQueryParametersGridState);
            return Result.Success;
        }

        /// <summary>
        /// Maps the viewer folder constant to a physical path. The relative value becomes
        /// ~/Core/ReportViewerApplet/ and is passed to MapPath, which needs a current request.
        /// </summary>
        public string GetReportViewerPath()
        {
            string customPath = m_VIEWER_APPLET_DIRECTORY;

            // The viewer directory is not rooted, so it is made application-relative with the "~/"
            // prefix and mapped to a physical path.
            bool isRooted = Path.IsPathRooted(customPath);
            if (!isRooted)
            {
                if (!customPath.Contains(m_VALID_APPLICATION_DIRECTORY_ROOT))
                {
                    customPath = m_VALID_APPLICATION_DIRECTORY_ROOT + customPath;
                }
                return HttpContext.Current.Server.MapPath(customPath.Trim());
            }
            else
            {
                return customPath;
            }
        }

        /// <summary>
        /// Rule that toggles the control visibility when the user checks/unchecks the radio button that says
        /// "use one of these servers in the db"
        /// </summary>
        /// <returns></returns>
        public Result OnChangeCrystalOption()
        {
            Result retVal = Result.Success;
            bool usePreConfigured = Convert.ToBoolean(GetControlValue(GetDecoratedName("radCryPreConfigured")));
            retVal += SetControlAttribute("ddDefaultFileBasePath", "Enabled", usePreConfigured);
            if (retVal.IsSuccess)
            {
                retVal += SetControlAttribute("ebDefaultFileBasePath", "Enabled", !usePreConfigured);
            }
            return retVal;
        }

        /// <summary>
        /// Rule that toggles the control visibility when the user checks/unchecks the radio button that says
        /// "use one of these servers in the db"
        /// </summary>
        /// <returns></returns>
        public Result OnChangeUrlOption()
        {
            // Same toggle for the default URL drop-down and edit box of the options editor.
            Result retVal = Result.Success;
            bool usePreConfigured = Convert.ToBoolean(GetControlValue(GetDecoratedName("radUrlPreConfigured")));
            retVal += SetControlAttribute("ddDefaultUrl", "Enabled", usePreConfigured);
            if (retVal.IsSuccess)
            {
                retVal += SetControlAttribute("ebDefaultUrl", "Enabled", !usePreConfigured);
            }
            return retVal;
        }

        /// <summary>
        /// Rule that toggles the control visibility when the user checks/unchecks the radio button that says
        /// "use one of these servers in the db"
        /// </summary>
        /// <returns></returns>
        public Result OnChangeUrlNewReportOption()
        {
            // Same toggle for the URL drop-down and edit box of a report's location controls.
            Result retVal = Result.Success;
            bool usePreConfigured = Convert.ToBoolean(GetControlValue(GetDecoratedName("radUrlPreConfigured")));

            retVal += SetControlAttribute(GENRPTSTG_DDB_URL, "Enabled", usePreConfigured);
            if (retVal.IsSuccess)
            {
                retVal += SetControlAttribute("ebUrl", "Enabled", !usePreConfigured);
            }
            return retVal;
        }

        /// <summary>
        /// Rule that toggles the control visibility when the user checks/unchecks the radio button that says
        /// "use one of these servers in the db"
        /// </summary>
        /// <returns></returns>
        public Result OnChangeCrystalNewReportOption()
        {
            // Same toggle for the Crystal Enterprise path drop-down and edit box of a report.
            Result retVal = Result.Success;
            bool usePreConfigured = Convert.ToBoolean(GetControlValue(GetDecoratedName("radCryEntPreConfigured")));
            retVal += SetControlAttribute( CENTRPTSTG_DDB_CENTPATH, "Enabled", usePreConfigured);
            if (retVal.IsSuccess)
            {
                retVal += SetControlAttribute("ebCrystalEnterprisePath", "Enabled", !usePreConfigured);
            }
            return retVal;
        }

        /// <summary>
        /// Rule that toggles the control visibility when the user checks/unchecks the radio button that says
        /// "use one of these servers in the db"
        /// </summary>
        /// <returns></returns>
        public Result OnChangeCENewReportOption()
        {
            // Same toggle for the base path drop-down and edit box of a Crystal embedded report.
            Result retVal = Result.Success;
            bool usePreConfigured = Convert.ToBoolean(GetControlValue(GetDecoratedName("radCEPreConfigured")));
            retVal += SetControlAttribute(GENRPTSTG_DDB_BASEPTH, "Enabled", usePreConfigured);
            if (retVal.IsSuccess)
            {
                retVal += SetControlAttribute("ebBasePath", "Enabled", !usePreConfigured);
            }
            return retVal;
        }


        /// <summary>
        /// Marks nodes visible or not based on the check status of the tree, and collects the values
        /// of the editor that is currently shown.
        /// </summary>
        /// <returns></returns>
        private Result CollectData()
        {
            Result result = Result.Success;
            TreeSelectionState state = GetControlValue<TreeSelectionState>("tree");

            // Each checked or unchecked node id updates the visibility of the report nodes below
            // it in the cache.
            foreach (string id in state.CheckedNodeIds)
            {
                ReportHierarchyService.UpdateLeadNodesVisibility(id, TreeCheckedState.Checked);
            }

            foreach (string id in state.UncheckedNodeIds)
            {
                ReportHierarchyService.UpdateLeadNodesVisibility(id, TreeCheckedState.Unchecked);
            }

            if (CurrentSwapPage == m_sReportOptionsEditorUrl)
            {
                ReportsConfig config = CurrentReportsConfig;
                string crystalEnterpriseServer = GetControlValue<string>(GetDecoratedName("ebCrystalEnterpriseServer"));

                string defaultFileBasePath = string.Empty;
                if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radCryPreConfigured"))))
                {
                    defaultFileBasePath = GetControlValue<DropDownExtendedValue>(GetDecoratedName("ddDefaultFileBasePath")).DisplayValue;
                }
                else
                {
                    defaultFileBasePath = GetControlValue<string>(GetDecoratedName("ebDefaultFileBasePath"));
                }

                string defaultUrl = string.Empty;
                if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radUrlPreConfigured"))))
                {
                    defaultUrl = GetControlValue<DropDownExtendedValue>(GetDecoratedName("ddDefaultUrl")).DisplayValue;
                }
                else
                {
                    defaultUrl = GetControlValue<string>(GetDecoratedName("ebDefaultUrl"));
                }

                string ssrsReportWebServiceUrl = GetControlValue<string>(GetDecoratedName("ebSSRSReportWebServiceUrl"));
                string ssrsReportManagerUrl = GetControlValue<string>(GetDecoratedName("ebSSRSReportManagerUrl"));
                string ssrsRootReportPath = GetControlValue<string>(GetDecoratedName("ebSSRSRootReportPath"));
                string crystalReportsVersion = GetControlValue<DropDownExtendedValue>(GetDecoratedName("ddCrystalReportsVersion")).DisplayValue;
                string reportFileExportPath = GetControlValue<string>(GetDecoratedName("ebReportFileExportPath"));
                string defaultReportFileSystemPath = GetControlValue<string>(GetDecoratedName("ebDefaultReportFileSystemPath"));
                bool useReportServerForParameterOptions = GetControlValue<bool>(GetDecoratedName("chkUseReportServerForParameterOptions"));
                bool arrangeInAlphaOrder = GetControlValue<bool>(GetDecoratedName("chkAlphaOrder"));

                // network paths are not checked
                if (!string.IsNullOrEmpty(reportFileExportPath) && !reportFileExportPath.StartsWith("\\\\", StringComparison.InvariantCultureIgnoreCase) && !DirectoryExists(reportFileExportPath))
                {
                    // A network path is one starting with two backslashes. A missing local
                    // directory adds a validation result, but the values below are still written
                    // to the clone.
                    result += new Result(34051, ResultSeverity.Validation, LoadLocalString(ERROR_EXPORT_DIRECTORY_NOT_FOUND, reportFileExportPath));
                }

                config.Config.CrystalEnterpriseServerUrl = crystalEnterpriseServer;
                // AppendSlash ends these paths with a separator; C:\Reports becomes C:\Reports\
                // and /reports becomes /reports/.
                config.Config.DefaultReportFileSystemPath = AppendSlash(defaultReportFileSystemPath, false);
                config.Config.DefaultBaseFilePath = AppendSlash(defaultFileBasePath, false);
                config.Config.DefaultBaseUrl = defaultUrl;
                config.Config.SSRSReportWebServiceUrl = ssrsReportWebServiceUrl;
                config.Config.SSRSReportManagerUrl = ssrsReportManagerUrl;
                config.Config.SSRSRootReportPath = ssrsRootReportPath;
                config.Config.CrystalReportsVersion = crystalReportsVersion;
                config.Config.ReportFileExportPath = AppendSlash(reportFileExportPath, false);
                config.Config.UseReportServerForParameterOptions = useReportServerForParameterOptions;
                config.Config.ArrangeInAlphaOrder = arrangeInAlphaOrder;

                var adHocReportsReportTypeDropDownBox = GetControlValueContaining<DropDownExtendedValue>("adHocReportsReportTypeDropDownBox");
                if (adHocReportsReportTypeDropDownBox != null)
                {
                    // A blank selection means None; other names are parsed ignoring case.
                    AdHocReportsReportTypes adHocReportsReportType = adHocReportsReportTypeDropDownBox.DisplayValue == "" ?
                        AdHocReportsReportTypes.None : (AdHocReportsReportTypes)Enum.Parse(typeof(AdHocReportsReportTypes), adHocReportsReportTypeDropDownBox.DisplayValue, true);
                    config.Config.AdHocReportsReportType = adHocReportsReportType;
                    switch (adHocReportsReportType)
                    {
                        case AdHocReportsReportTypes.None:
                            break;
                        case AdHocReportsReportTypes.Crystal:
                            // Only the path boxes for the chosen type are read; values of the
                            // other type stay as they were.
                            config.Config.AdHocReportsCrystalReportPath = GetControlValueContaining<string>("adHocReportscrystalReportPathEditBox");
                            SetControlValueContaining("adHocReportscrystalReportPathEditBox", config.Config.AdHocReportsCrystalReportPath);
                            break;
                        case AdHocReportsReportTypes.Xslt:
                            config.Config.AdHocReportsXslPath = GetControlValueContaining<string>("adHocReportsXslPathEditBox");
                            config.Config.AdHocReportsXslTemporaryPath = GetControlValueContaining<string>("adHocReportsXslTemporaryPathEditBox");
                            break;
                        default:
                            throw new NotSupportedException(string.Format("An unsupported ad hoc report type was found. ReportType='{0}'", adHocReportsReportType));
                    }
                }
            }
            else if (CurrentSwapPage == m_sManagePageReportsUrl)
            {
                var item = ReportHierarchyService.Find(CurrentNodeId);
                if (item != null && item.ItemType == ItemTypes.Page)
                {
                    PageConfigElement pageConfig = ReportHierarchyService.GetConfig<PageConfigElement>(CurrentNodeId);
                    if (pageConfig != null)
                    {
                        // Grid rows are matched back to the page's reports by report id and the
                        // moniker:pagename key, and each match takes the row's order.
                        GridState gridState = GetControlValueContaining<GridState>("gdManageReports");
                        DataView dataView = gridState.DataSource as DataView;
                        if (dataView != null)
                        {
                            string parentMonikerAndPageName = pageConfig.AppletMoniker + ":" + pageConfig.PageName;
                            foreach (DataRow row in dataView.Table.Rows)
                            {
                                string reportId = row["gcReportId"].ToString();
                                int reportListOrder = Converter.CastToInt(row["gcReportListOrder"].ToString());
                                string parent = row["gcParent"].ToString();
                                foreach (ReportConfigElement report in pageConfig.Reports)
                                {
                                    if (parentMonikerAndPageName == parent && report.ReportId == reportId)
                                    {
                                        report.ReportListOrder = reportListOrder;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (CurrentSwapPage == _reportConfigEditorUrl)
            {
                ReportConfigElement oReport = CurrentReportConfig;
                TreeNodeWeb reportNode = null;
                object oCtrlVal = null;

                // The display text is compared ignoring case; a change updates the report and
                // replaces its tree node.
                if (PageHasControl(GENRPTSTG_EB_DISPTEXT, out oCtrlVal) && !String.Equals(Convert.ToString(oCtrlVal), oReport.DisplayText, StringComparison.InvariantCultureIgnoreCase))
                {
                    oReport.DisplayText = Convert.ToString(oCtrlVal);
                    reportNode = CreateReportNode(CurrentNodeId, oReport);
                    Page.AddCommand(new CmdTreeReplaceNode("tree", CurrentNodeId, reportNode));
                }
                if (PageHasControl(GENRPTSTG_DDB_REPTYPE, out oCtrlVal))
                {
                    // Enum.Parse throws if the type value is not a ReportType member name.
                    oReport.ReportType = (ReportType)Enum.Parse(typeof(ReportType), Convert.ToString(oCtrlVal));
                }
                if (PageHasControl(GENRPTSTG_CHB_DFLTPRINT, out oCtrlVal))
                {
                    oReport.IsDefaultPrint = Convert.ToBoolean(oCtrlVal);
                }
                if (PageHasControl(GENRPTSTG_CHB_ISDOCUMENT, out oCtrlVal))
                {
                    oReport.IsDocument = Convert.ToBoolean(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_EB_CORRPROCSETP, out oCtrlVal))
                {
                    oReport.CorrespondanceProcessSetup = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_EB_ATTACHCATALG, out oCtrlVal))
                {
                    oReport.AttachmentCatalog = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_EB_ATTACHCMPNT, out oCtrlVal))
                {
                    oReport.AttachmentComponent = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_EB_BOCMPNT, out oCtrlVal))
                {
                    oReport.BusinessObjectComponent = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_EB_XMLTMPFLEPTH, out oCtrlVal))
                {
                    oReport.KeywordTemplateFilePath = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_EB_XSLTFLEPTH, out oCtrlVal))
                {
                    oReport.KeywordXSLTFilePath = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(KEYRPTSTG_DDB_REPTOUTPUT, out oCtrlVal))
                {
                    oReport.KeywordReportOutput = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(SHRDRPTSTG_DDB_DELIVMTHD, out oCtrlVal))
                {
                    oReport.EmailDeliveryMethod = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(SHRDRPTSTG_EB_EMAILCMPT, out oCtrlVal))
                {
                    oReport.EmailComponent = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(CERPTSTG_CHB_LOOKUPS, out oCtrlVal) || PageHasControl(CERPTSTG_CHB_LOOKUPSALT, out oCtrlVal))
                {
                    oReport.IsForLookupOnly = Convert.ToBoolean(oCtrlVal);
                }
                if (PageHasControl(CERPTSTG_DDB_REPOUT, out oCtrlVal))
                {
                    oReport.ReportOutput = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(CENTRPTSTG_DDB_CENTPATH, out oCtrlVal))
                {
                    if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radCryEntPreConfigured"))))
                    {
                        oReport.CrystalEnterprisePath = ((DropDownExtendedValue)oCtrlVal).DisplayValue;
                    }
                    else
                    {
                        oReport.CrystalEnterprisePath = GetControlValue<string>(GetDecoratedName("ebCrystalEnterprisePath"));
                    }
                }
                if (PageHasControl(CENTRPTSTG_EB_DOCNAME, out oCtrlVal))
                {
                    oReport.CrystalEnterpriseDocName = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(FRMRPTSTG_DDB_TYPE, out oCtrlVal))
                {
                    oReport.FormulaType = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(FRMRPTSTG_EB_SOURCE, out oCtrlVal))
                {
                    oReport.FormulaSource = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(SSRS_EDITBOX_REPORT_PATH_ID, out oCtrlVal))
                {
                    oReport.Url = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(SSRS_CHECKBOX_USE_ROOT_REPORT_ID, out oCtrlVal))
                {
                    oReport.UseSSRSRootPath = Convert.ToBoolean(oCtrlVal);
                }
                // UsesDefaultPath comes from whichever default checkbox the editor has; the
                // default path checkbox below wins if both decorate.
                if (PageHasControl(GENRPTSTG_CHB_DEFAULTURL, out oCtrlVal) || PageHasControl(SSRS_CHB_DEFAULTURL, out oCtrlVal))
                {
                    oReport.UsesDefaultPath = Convert.ToBoolean(oCtrlVal);
                }
                if (PageHasControl(GENRPTSTG_CHB_DFLTPATH, out oCtrlVal))
                {
                    oReport.UsesDefaultPath = Convert.ToBoolean(oCtrlVal);
                }
                // For an SSRSDorverenReport the Url is the report server path taken from its own
                // edit box above. The default base Url must not overwrite it, so that type is
                // skipped when the default is in use.
                if (PageHasControl(GENRPTSTG_DDB_URL, out oCtrlVal))
                {
                    if (oReport.UsesDefaultPath)
                    {
                        if (oReport.ReportType != ReportType.SSRSDorverenReport)
                        {
                            oReport.Url = CurrentReportsConfig.Config.DefaultBaseUrl;
                        }
                    }
                    else if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radUrlPreConfigured"))))
                    {
                        oReport.Url = ((DropDownExtendedValue)oCtrlVal).DisplayValue;
                    }
                    else
                    {
                        oReport.Url = GetControlValue<string>(GetDecoratedName("ebUrl"));
                    }
                }
                // The file drop-down sets the file name first; the file name edit box below
                // overrides it when present.
                if (PageHasControl(GENRPTSTG_DDB_REPFLEPTH, out oCtrlVal))
                {
                    oReport.Filename = ((DropDownExtendedValue)oCtrlVal).DisplayValue;
                }
                if (PageHasControl(GENRPTSTG_DDB_BASEPTH, out oCtrlVal))
                {
                    // As in CollectDataToBeSaved, the default path overrides any chosen base path
                    // and is written back into the drop-down.
                    if (oReport.UsesDefaultPath)
                    {
                        oReport.FileBasePath = CurrentReportsConfig.Config.DefaultBaseFilePath;
                        SetControlValue(GetDecoratedName(GENRPTSTG_DDB_BASEPTH), oReport.FileBasePath);
                    }
                    else if (Convert.ToBoolean(GetControlValue(GetDecoratedName("radCEPreConfigured"))))
                    {
                        oReport.FileBasePath = ((DropDownExtendedValue)oCtrlVal).DisplayValue;
                    }
                    else
                    {
                        oReport.FileBasePath = GetControlValue<string>(GetDecoratedName("ebBasePath"));
                    }
                }
                if (PageHasControl(GENRPTSTG_EB_FILENAME, out oCtrlVal))
                {
                    oReport.Filename = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl(GENRPTSTG_DDB_CONNECTIVITY, out oCtrlVal))
                {
                    oReport.Connectivity = ((DropDownExtendedValue)oCtrlVal).DisplayValue;
                }
                if (PageHasControl(GENRPTSTG_EB_ACCESSID, out oCtrlVal))
                {
                    oReport.AccessId = Convert.ToInt32(oCtrlVal);
                }
                if (PageHasControl(GENRPTSTG_EB_COMPONENTID, out oCtrlVal))
                {
                    oReport.RequiredComplistId = Convert.ToString(oCtrlVal);
                }
                if (PageHasControl("ddSSRSReportOutput", out oCtrlVal))
                {
                    oReport.ReportOutput = Convert.ToString(oCtrlVal);
                }
            }

            if (result.IsSuccess)
            {
                // On success the tree's state change list is reset after the changes were applied
                // above; a failed result leaves it as it is.
                result += Page.AddCommand(new CmdTreeResetStateChangeList("tree"));
            }

            return result;
        }

        /// <summary>
        /// Builds a report leaf with a checkbox and a delete menu item; the checked state comes
        /// from Show.
        /// </summary>
        private TreeNodeWeb CreateReportNode(string sNodeId, ReportConfigElement oReport)
        {
            TreeNodeWeb oNode = new TreeNodeWeb(sNodeId, oReport.DisplayText);
            oNode.MightHaveChildren = false;

            string deleteMenu = LoadLocalString("DeleteReportMenuText");
            oNode.ContextMenu.Add(new MenuCommand(deleteMenu, "OnDeleteReport"));
            oNode.HasCheckBox = true;
            bool disableDorverenReport = false;

            // While the disable flag is set, SSRSDorverenReport nodes are shown unchecked whatever
            // their Show value.
            if (DisableDorverenReports && oReport.ReportType == ReportType.SSRSDorverenReport)
            {
                disableDorverenReport = true;
            }

            if (!disableDorverenReport)
            {
                oNode.CheckedState = (oReport.Show) ? TreeCheckedState.Checked : TreeCheckedState.Unchecked;
            }
            else
            {
                oNode.CheckedState = TreeCheckedState.Unchecked;
            }
            
            if (oReport.ReportType != ReportType.SSRSDorverenReport)
            {
                oNode.IconUrl = "none";
            }
            else
            {
                oNode.IconUrl = "none";
            }

            return oNode;
        }

        /// <summary>
        /// Rebuilds the three parameter grids from the report. Each row repeats the name in a
        /// hidden former-name column, which SaveGridData compares with the edited name to spot
        /// renames.
        /// </summary>
        private void RefreshGrids(GridState oOptionsGrid, GridState oParametersGrid, GridState oQueryParametersGrid)
        {
            ReportConfigElement oReport = CurrentReportConfig;

            if (oOptionsGrid != null)
            {
                // Initialize User Options Grid
                DataTable dt = new DataTable();
                dt.Columns.Add(new System.Data.DataColumn("gcFormerOptionName", typeof(string)));	// hidden primary key
                dt.Columns.Add(new System.Data.DataColumn("gcOptionName", typeof(string)));	// visible primary key
                dt.Columns.Add(new System.Data.DataColumn("gcUserPrompt", typeof(string)));

                foreach (UserPromptParameterConfigElement oPrompt in oReport.UserOptionParameters)
                {
                    dt.Rows.Add(new object[] { oPrompt.Name, oPrompt.Name, oPrompt.UserPrompt });
                }
                oOptionsGrid.AddData(dt);
            }

            if (oParametersGrid != null)
            {
                // Initialize the Component List Parameters Grid
                DataTable dt = new DataTable();
                dt.Columns.Add(new System.Data.DataColumn("gcFormerParamName", typeof(string)));  // Hidden primary key
                dt.Columns.Add(new System.Data.DataColumn("gcParamName", typeof(string)));  // Visible primary key
                dt.Columns.Add(new System.Data.DataColumn("gcComponentId", typeof(string)));

                // Dashboard reports show six fixed rows describing values the dashboard supplies,
                // one of them with a blank name, instead of the report's component parameters.
                if (oReport.IsOnDashboardPage)
                {
                    dt.Rows.Add(new string[] { "ItemKey", "ItemKey", LoadLocalString("DashboardParameterItemKeyDescription")});
                    dt.Rows.Add(new string[] { "EmpId", "EmpId", LoadLocalString("DashboardParameterEmpIdDescription") });
                    dt.Rows.Add(new string[] { "UserId", "UserId", LoadLocalString("DashboardParameterUserIdDescription") });
                    dt.Rows.Add(new string[] { "PanelName", "PanelName", LoadLocalString("DashboardParameterPanelNameDescription") });
                    dt.Rows.Add(new string[] { "GaugeName", "GaugeName", LoadLocalString("DashboardParameterGaugeNameDescription") });
                    dt.Rows.Add(new string[] { "", "", LoadLocalString("DashboardParameterOthersDescription") });
                }
                else
                {
                    foreach (ComponentParameterConfigElement oParam in oReport.ComponentParameters)
                    {
                        dt.Rows.Add(new object[] { oParam.Name, oParam.Name, oParam.ComponentListId });
                    }
                }
                oParametersGrid.AddData(dt);
            }

            if (oQueryParametersGrid != null)
            {
                // Initialize the Query Parameters Grid
                DataTable dt = new DataTable();
                dt.Columns.Add(new System.Data.DataColumn("gcFormerQueryParamName", typeof(string)));	// Hidden primary key
                dt.Columns.Add(new System.Data.DataColumn("gcQueryParamName", typeof(string)));	// Visible primary key
                dt.Columns.Add(new System.Data.DataColumn("gcValue", typeof(string)));

                foreach (StaticQueryParameterConfigElement oParam in oReport.StaticQueryParameters)
                {
                    dt.Rows.Add(new object[] { oParam.Name, oParam.Name, oParam.Value });
                }
                oQueryParametersGrid.AddData(dt);
            }
        }

        /// <summary>
        /// Shows the report's formula source, or the localized no-formula text on NoDataFound; a
        /// failed lookup leaves the box unchanged and is returned.
        /// </summary>
        private Result RefreshFormula()
        {
            ReportConfigElement oReport = CurrentReportConfig;

            IEventHandler eHandler;
            Result retval = oReport.GetFormula(CurrentUser, out eHandler);

            if (retval.IsSuccess)
            {
                if (retval.IsNoDataFound == false)
                {
                    SetControlValue(GetDecoratedName(GENRPTSTG_EB_FORMULA), eHandler.SourceCode);
                }
                else
                {
                    string noFormulaText = LoadLocalString("NoFormulaText");
                    SetControlValue(GetDecoratedName(GENRPTSTG_EB_FORMULA), noFormulaText);
                }
            }
            return retval;
        }

		/// <summary>
		/// The moniker, type and key arguments are not used; the bind is passed on to UpdateBind.
		/// </summary>
		public Result UpdateBindAndType(string ctrlId, string propId, string bind,
			string moniker, string type, string pkOfParent, string pkOfSelected, string columnType)
		{
			return UpdateBind(ctrlId, propId, bind);
		}

        /// <summary>
        /// Opens the correspondence setup applet for setup type 8. If a setup of that type loads,
        /// its key is passed; otherwise the failed result is replaced by Success and the applet is
        /// opened with the literal 1 as key.
        /// </summary>
        public Result OnClickCorrespondanceProcessSetup()
        {
            Result retval = Result.Success;
            int typeId = 8;
            
            ICorrespondenceProcessSetup oCorrespondenceProcessSetup = ServerApplication.NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup", CurrentUser) as ICorrespondenceProcessSetup;
            
            if (oCorrespondenceProcessSetup != null)
            {
                //Check if there's an item of that type in the database already.
                retval += oCorrespondenceProcessSetup.GetCorrespondenceSetupByTypeId(typeId);

                //If there is, pass its PK to the applet
                if (retval.IsSuccess)
                {
                    retval += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupApplet",
                                              new EventDelegate(OnClickCorrespondanceProcessSetupClosed), 
                                              typeId,         //TypeId
                                              1,              //Operation 
                                              oCorrespondenceProcessSetup.CorrespondenceProcessSetupKey);   //CPSPK
                }
                else //Otherwise the user will be asked to enter the appropriate information.
                {
                    retval = Result.Success;
                    retval += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupApplet",
                                              new EventDelegate(OnClickCorrespondanceProcessSetupClosed), 
                                              typeId,   //TypeId
                                              1,        //Operation
                                              1);       //CPSPK
                }
            }

            return retval;
        }

        /// <summary>
        /// After the setup applet closes, the setup of type 8 is loaded again and its Name is shown
        /// in the correspondence box.
        /// </summary>
        public Result OnClickCorrespondanceProcessSetupClosed(params object[] p_Return)
        {
            Result retval = Result.Success;
            int typeId = 8;

            ICorrespondenceProcessSetup oCorrespondenceProcessSetup = ServerApplication.NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup", CurrentUser) as ICorrespondenceProcessSetup;
            if (oCorrespondenceProcessSetup != null)
            {
                retval += oCorrespondenceProcessSetup.GetCorrespondenceSetupByTypeId(typeId);
                if (retval.IsSuccess)
                {
                    //Update the preview also.
                    retval += SetControlAttribute(GetDecoratedName(KEYRPTSTG_EB_CORRPROCSETP), "TextValue", oCorrespondenceProcessSetup.Name);
                }
                else
                {
                    //If the data doesn't load, don't throw an error, just eat it and do nothing because this means the user hit the cancel button.
                    retval = Result.Success;
                }
            }

            return retval;
        }

        /// <summary>
        /// Opens the business object picker; its callback puts the chosen component into the
        /// business object box.
        /// </summary>
        public Result OnSelectBusinessObjectComponent()
        {
            return CallChildApplet("Welririx.Core.Reporting.ReportBoApplet", new EventDelegate(OnBusinessObjectComponentPopupClose));
        }

        /// <summary>
        /// The first argument is cast to string and copied into the box; with no arguments nothing
        /// changes.
        /// </summary>
        public Result OnBusinessObjectComponentPopupClose (params object[] args)
        {
            Result retval = Result.Success;
            if (args.Length > 0)
            {
                string sDecoratedName = GetDecoratedName(KEYRPTSTG_EB_BOCMPNT);
                if (sDecoratedName != null)
                {
                    retval += SetControlValueContaining(sDecoratedName, Converter.CastToString((string)args[0]));
                }
            }
            return retval;
        }

        #region Helpers for Save calls.
        /// <summary>
        /// True for null, empty or whitespace-only text, such as three spaces.
        /// </summary>
        private bool IsStringEmpty(string toCheck)
        {
            if (string.IsNullOrEmpty(toCheck))
            {
                return true;
            }

            return (string.IsNullOrEmpty(toCheck.Trim()));
        }

        /// <summary>
        /// Decorates the name only when asked, then reads the control value.
        /// </summary>
        private object GetControlValue(string controlName, bool useDecoratedName)
        {
            if (useDecoratedName)
            {
                controlName = this.GetDecoratedName(controlName);
            }
            
            return GetControlValue(controlName);
        }

        /// <summary>
        /// Parses the decorated report type drop-down; a blank or unknown value throws.
        /// </summary>
        private ReportType GetReportType()
        {
            return (ReportType)Enum.Parse(typeof(ReportType), Convert.ToString(this.GetControlValue(GENRPTSTG_DDB_REPTYPE, true)));
        }
        /// <summary>
        /// Shortest form: true when the name decorates to a non-blank id; the value is discarded.
        /// </summary>
        private bool PageHasControl(string name)
        {
            bool retValue = false;
            object tempValue = null;

            retValue = this.PageHasControl(name, out tempValue);

            return retValue;
        }

        private bool PageHasControl(string name, out object value)
        {
            return this.PageHasControl(name, false, out value);
        }

        private bool PageHasControl(string name, bool useFindControl, out object value)
        {
            object control = null;
            bool retValue = this.PageHasControl(name, useFindControl, out value, out control);
            return retValue;

        }


        /// <summary>
        /// Checks if the page has a control (by its name) containing no whitespace. Capture the parameter value into the value
        /// returned by reference
        /// </summary>
        private bool PageHasControl(string name, bool useFindControl, out object value, out object control)
        {
            // A blank decorated name means the control is absent. Otherwise the value is read, and
            // with useFindControl the control is also located and must exist; without it the
            // method returns true even when value is null.
            bool retVal = false;
            
            name = this.GetDecoratedName(name);
            value = null;
            control = null;
            
            retVal = (!IsStringEmpty(name));
            if (retVal)
            {
                value = this.GetControlValue(name);
                if (useFindControl)
                {
                    control = FindControl(name);
                    retVal = (control != null);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the DisplayValue of a drop-down, or empty for a blank name; the name is used as
        /// given, without decoration.
        /// </summary>
        private string GetDropDownBoxValue(string controlName)
        {
            string sValue = string.Empty;
            if (!IsStringEmpty(controlName))
            {
                sValue = ((DropDownExtendedValue)GetControlValueContaining(controlName)).DisplayValue;
            }
            return sValue;
        }

        /// <summary>
        /// True only for non-blank paths starting with '/'; C:\Reports and \\server\share are not
        /// canonical.
        /// </summary>
        private bool IsPathCanonical(string path)
        {
            bool isCanonical = false;
            if (!IsStringEmpty(path))
            {
                if (path.StartsWith("/"))
                {
                    isCanonical = true;
                }
            }
            return isCanonical;
        }

        /// <summary>
        /// Ends a path with the separator its form uses: '/' for canonical paths, '\' otherwise. A
        /// path already ending with it is kept unless appendIfPresent is true, and blank paths come
        /// back unchanged; /a gives /a/, and /a/ with appendIfPresent gives /a//.
        /// </summary>
        private string AppendSlash(string path, bool appendIfPresent)
        {
            if (!IsStringEmpty(path))
            {
                char slash;
                if (IsPathCanonical(path))
                {
                    slash = '/';
                }
                else
                {
                    slash = '\\';
                }

                if (!path.EndsWith(slash.ToString(), StringComparison.InvariantCultureIgnoreCase) || appendIfPresent)
                {
                    path = path + slash;
                }
            }
            return path;
        }



        /// <summary>
        /// Resets the type-specific strings to NullDefault.StringDefault and sets IsForLookupOnly
        /// and UsesDefaultPath to false. Display text, type, access id, print and document flags,
        /// attachment key and parameters are left alone.
        /// </summary>
        private void ClearConfigurationElements(ref ReportConfigElement report)
        {
            if (report != null)
            {
                report.CorrespondanceProcessSetup = NullDefault.StringDefault;
                report.AttachmentCatalog = NullDefault.StringDefault;
                report.AttachmentComponent = NullDefault.StringDefault;
                report.BusinessObjectComponent = NullDefault.StringDefault;
                report.KeywordTemplateFilePath = NullDefault.StringDefault;
                report.KeywordXSLTFilePath = NullDefault.StringDefault;
                report.KeywordReportOutput = NullDefault.StringDefault;
                report.ReportOutput = NullDefault.StringDefault;
                report.FormulaType = NullDefault.StringDefault;
                report.FormulaSource = NullDefault.StringDefault;
                report.EmailDeliveryMethod = NullDefault.StringDefault;
                report.EmailComponent = NullDefault.StringDefault;
                report.Url = NullDefault.StringDefault;
                report.Filename = NullDefault.StringDefault;
                report.FileBasePath = NullDefault.StringDefault;
                report.CrystalEnterprisePath = NullDefault.StringDefault;
                report.CrystalEnterpriseDocName = NullDefault.StringDefault;
                report.Connectivity = NullDefault.StringDefault;
                report.RequiredComplistId = NullDefault.StringDefault;
                report.IsForLookupOnly = false;
                report.UsesDefaultPath = false;
            }

        }
        #endregion

    }   // end of Applet class definition

}   // end of namespace
