/*
 * Code-behind for a user control that exposes a group area, the ddSSRSReportOutput drop-down box
 * and the ebBOComponent edit box as protected fields. Its Page_Load body is empty, so the control
 * adds no behavior of its own.
 */
namespace ReportsManagerApplet
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Xml.Serialization;



    using Welririx.Core.ConfigurationNew.Derived.Reports;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using ServerApplication = Welririx.UI.Web.ServerApplication;

    public class GeneralSSRSReportSettings : System.Web.UI.UserControl
    {
        protected GroupArea GroupArea1;
        protected DropDownBox ddSSRSReportOutput;
        protected EditBox ebBOComponent;

        /// <summary>
        /// Page_Load() 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
