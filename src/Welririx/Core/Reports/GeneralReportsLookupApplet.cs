/*
 * Runs a modal lookup that lists the reports of configuration pages named GENERAL in a grid and
 * returns the chosen report's key to the caller. InitView opens the popup, and InitialLoad fills
 * the report-type drop-down from GeneralReportType before filling the grid. Each search rebuilds
 * the grid through PopulateGeneralReportsLookupGrid, which calls LoadGeneralReportsDataTable to
 * clone the server reports configuration, save that clone in state and turn the name and type
 * criteria into a DataTable row filter. CleanUpStateSettings removes the saved clone.
 */
using System;
using Welririx.UI.Web;
using ServerApplication = Welririx.UI.Web.ServerApplication;
using System.Xml;
using Welririx.UI.Web.Controls;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.ConfigurationNew.Derived;
using System.Data;

namespace Welririx.Core.Reports
{
    /// <summary>
    /// Summary description for GeneralReportsLookupApplet.
    /// </summary>
    public class GeneralReportsLookupApplet : ChildVisualApplet
    {
        #region Global Variables

        /// <summary>
        /// State key under which CurrentReportsConfig keeps the configuration clone;
        /// CleanUpStateSettings clears the same key.
        /// </summary>
        private static string m_sConfig_StateId = "Configuration";

        #endregion Global Variables

        #region constants

        /// <summary>
        /// Appended to PagePath to form PageUrl, the page that the modal window loads.
        /// </summary>
        private const string m_PAGEURL = "/GeneralReportsLookup.aspx";

        /// <summary>
        /// Codes passed to new Result for this applet's errors: NULLComponent when no grid is
        /// found, and FAILEDOperation when loading or populating fails.
        /// </summary>
        public struct AppletResultCodes
        {
            public const long NULLComponent = 0;
            public const long FAILEDOperation = 1;
        }

        /// <summary>
        /// Base control names: some calls wrap them in GetDecoratedName, while
        /// GetControlValueContaining and the grid's FindControl take them as they stand.
        /// </summary>
        private const string m_REPORTNAMEEditBox                    = "ebReportName";
        private const string m_REPORTTYPEDropDownBox                = "ddReportType";

        private const string m_GENERALREPORTSGrid                   = "gdGeneralReports";

        /// <summary>
        /// Items of the report-type drop-down. None adds no type filter; any other name keeps rows
        /// whose type text begins with it, so Keyword matches any type starting with Keyword.
        /// </summary>
        public enum GeneralReportType
        {
            None = 0,
            Keyword = 1,
            CrystalEmbedded = 2
        }

        // applet constants
        private const int m_GENERALREPORTSPOPUPWINDOWWIDTH       = 660;
        private const int m_GENERALREPORTSPOPUPWINDOWHEIGHT      = 425;
        private const string m_GENERALREPORTSPOPUPWINDOWTITLE    = "General Reports Lookup";

        #endregion

        #region Props

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + m_PAGEURL;
            }
        }

        /// <summary>
        /// Each LoadGeneralReportsDataTable call replaces this value with a fresh writable clone of
        /// ServerApplication.ReportsConfig.
        /// </summary>
        private ReportsConfig CurrentReportsConfig
        {
            get
            {
                return (ReportsConfig)GetStateValue(m_sConfig_StateId);
            }
            set
            {
                SaveStateValue(m_sConfig_StateId, value);
            }
        }

        #endregion Props

        #region Purge State

        /// <summary>
        /// Clears the base settings first, then the stored configuration clone, so the clone is
        /// removed along with the rest of the applet's state.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(m_sConfig_StateId);
        }

        #endregion Purge State

        #region Open Modal Window

        public override Result InitView()
        {
            Result oResult = Result.Success;

            oResult += this.OpenModalWindow(this.PageUrl, m_GENERALREPORTSPOPUPWINDOWWIDTH, m_GENERALREPORTSPOPUPWINDOWHEIGHT, m_GENERALREPORTSPOPUPWINDOWTITLE);

            return oResult;
        }

        #endregion Open Modal Window

        #region OnLoad

        protected override Result InitialLoad()
        {
            Result oResult = Result.Success;

            oResult += base.InitialLoad();
            // The drop-down and grid are filled only when the base load succeeds; otherwise the
            // base failure is returned unchanged.
            if (oResult.IsSuccess)
            {
                //Generate the drop-down list for the titles
                DropDownBox oDropDownBox = (DropDownBox)FindControl(GetDecoratedName(m_REPORTTYPEDropDownBox));
                // LoadGeneralReportsDataTable, which runs next through
                // PopulateGeneralReportsLookupGrid, reads this drop-down's SelectedText as the
                // type criterion.
                oDropDownBox.SetItemsFromEnum(typeof(GeneralReportsLookupApplet.GeneralReportType));

                oResult += PopulateGeneralReportsLookupGrid();
                if (!oResult.IsSuccess)
                {
                    oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Error populating General Reports Lookup grid in InitialLoad().");
                }
            }

            return oResult;
        }

        #endregion OnLoad

        #region On Set Default Values

        protected override Result SetDefaultValues()
        {
            Result oResult = Result.Success;

            //set the base class defaults
            oResult += base.SetDefaultValues();

            return oResult;
        }

        #endregion On Set Default Values

        #region On Search General Report

        /// <summary>
        /// Rebuilds the grid from whatever the name box and type drop-down currently hold; nothing
        /// is kept from the previous search.
        /// </summary>
        public Result onSearchGeneralReport()
        {
            Result oResult = Result.Success;

            oResult += PopulateGeneralReportsLookupGrid();
            if (!oResult.IsSuccess)
            {
                oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Error populating General Reports Lookup grid in onSearchGeneralReport().");
            }

            return oResult;
        }

        #endregion On Search General Report
 
        #region On Select Report ID

        public Result onSelectReportID()
		{
			Result oResult = Result.Success;

            // Reads the grid's value under its undecorated name; when it is not a GridState,
            // nothing is closed and success is returned.
            object oControlValue = VContext.ControlValues[m_GENERALREPORTSGrid];

            if (oControlValue is GridState)
            {
                GridState gridState = (GridState)oControlValue;

                object oSelectedKey = gridState.SelectedKey;

                string sUniqueID = Converter.CastToString(oSelectedKey);

                oResult += CloseModalView(sUniqueID);
            }

            return oResult;
		}

		#endregion On Select Report ID

        #region On Click Clear Search Criterion

        /// <summary>
        /// Resets the criteria to an empty name and the None type, which together add no row
        /// filter; the grid keeps its rows until the next search.
        /// </summary>
        public Result OnClickClearSearchCriterion()
        {
            Result oResult = Result.Success;

            oResult += SetControlValue(GetDecoratedName(m_REPORTNAMEEditBox), "");
            oResult += SetControlAttribute(GetDecoratedName(m_REPORTTYPEDropDownBox), "Text", GeneralReportsLookupApplet.GeneralReportType.None);

            return oResult;
        }

        #endregion On Click Clear Search Criterion

        #region Methods

        #region Load General Reports Datatable

        /// <summary>
        /// Builds dtGeneralReports from every report on configuration pages named GENERAL, filtered
        /// by the name and type criteria; the returned result is always success.
        /// </summary>
        private Result LoadGeneralReportsDataTable(out DataTable dtGeneralReports)
        {
            Result oResult = Result.Success;

            // Load the criteria
            string sReportName      = NullDefault.StringDefault;
            string sReportType      = NullDefault.StringDefault;

            sReportName             = Converter.CastToString(GetControlValueContaining(m_REPORTNAMEEditBox));

            // When the drop-down control is found, its SelectedText is used; otherwise the posted
            // control value is cast to a string.
            DropDownBox ddReportType = (DropDownBox)FindControl(GetDecoratedName(m_REPORTTYPEDropDownBox));
            if( ddReportType != null )
            {
                sReportType = ddReportType.SelectedText;
            }
            else
            {
                sReportType = Converter.CastToString((string)GetControlValue(GetDecoratedName(m_REPORTTYPEDropDownBox)));
            }

            // Setup our datatable
            dtGeneralReports = new DataTable();

            DataTable dtBaseTable = new DataTable();
            
            dtBaseTable.Columns.Add("gcReportID",       typeof(int));
            dtBaseTable.Columns.Add("gcReportName",     typeof(string));
            dtBaseTable.Columns.Add("gcReportType",     typeof(string));
            
            // Copied before any rows are added, so dtGeneralReports starts with the three columns
            // and no rows, ready for ImportRow below.
            dtGeneralReports = dtBaseTable.Copy();

            #region Load the data table (dtGeneralReports) with data

            // Clones the server reports configuration, saves the clone in state as
            // CurrentReportsConfig and also uses it here.
            ReportsConfig oConfig = CurrentReportsConfig = (ReportsConfig)ServerApplication.ReportsConfig.CreateWritableClone();

            foreach( PageConfigElement oPage in oConfig.Config.Pages)
            {
                // Page names are compared upper-cased, so general or General also match.
                if (oPage.PageName.ToUpper().Equals("GENERAL"))
                {
                    foreach (ReportConfigElement oReport in oPage.Reports)
                    {
                        int iReportID       = Converter.CastToInt(oReport.UniqueId);
                        string sDisplayText = oReport.DisplayText;
                        string sRptType     = oReport.ReportType.ToString();

                        dtBaseTable.Rows.Add(new object[] {iReportID, sDisplayText, sRptType});
                    }
                }
            }

            #endregion Load the data table (dtGeneralReports) with data

            #region Apply a search filter if applicable (if names != *)

            // Apply a (potential) sName filter
            string sRowFilter = NullDefault.StringDefault;

            if (!sReportName.Trim().Equals(NullDefault.StringDefault))
            {
                // No wildcards are added to the name, so it matches whole names unless the user
                // types * or %. Quotes are doubled for the filter syntax, so Bob's becomes
                // gcReportName like 'Bob''s'.
                sRowFilter = "gcReportName like '" + sReportName.Replace("'", "''") + "'";
            }

            if (!sReportType.Trim().Equals(NullDefault.StringDefault) && !sReportType.ToUpper().Trim().Equals("NONE"))
            {
                // If a type is chosen, this filter is combined with the name filter, if any.
                sRowFilter += (sRowFilter.Equals(NullDefault.StringDefault) ? "" : " and ")
                    + "gcReportType like '" + sReportType.Replace("'", "''") + "%'";
            }

            if (!sRowFilter.Trim().Equals(NullDefault.StringDefault))
            {
                // Only rows that match the filter are imported into the empty copy; with no
                // filter, the whole base table is copied instead.
                DataRow[] drBase = dtBaseTable.Select(sRowFilter);
                foreach (DataRow dr in drBase)
                {
                    dtGeneralReports.ImportRow(dr);
                }
            }
            else
            {
                dtGeneralReports = dtBaseTable.Copy();
            }

            #endregion Apply a search filter if applicable (if names != *)

            return oResult;
        }

        #endregion Load General Reports Datatable

        #region Populate General Reports Lookup Grid

        /// <summary>
        /// Loads the filtered table and hands it to the grid, first through the GridState in the
        /// control values and then through the Grid control found by name, returning an error if
        /// neither exists.
        /// </summary>
        private Result PopulateGeneralReportsLookupGrid()
        {
            Result oResult = Result.Success;

            DataTable dtGeneralReports = null;

            oResult += LoadGeneralReportsDataTable(out dtGeneralReports);

            if (oResult.IsSuccess)
            {
                GridState gridState = GetControlValueContaining(m_GENERALREPORTSGrid) as GridState;
                if (gridState != null)
                {
                    oResult += gridState.AddData(dtGeneralReports);
                }
                else
                {
                    Grid gridControl = FindControl(m_GENERALREPORTSGrid) as Grid;
                    if (gridControl != null)
                    {
                        oResult += gridControl.AddData(dtGeneralReports);
                    }
                    else
                    {
                        oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Grid control CorrespondanceProcessSetup is Null in PopulateGeneralReportsLookupGrid().");
                    }
                }
            }
            else
            {
                oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load CorrespondanceProcessSetup datatable in PopulateGeneralReportsLookupGrid().");
            }

            return oResult;
        }
        #endregion Populate General Reports Lookup Grid

        #endregion Methods
    }
}
