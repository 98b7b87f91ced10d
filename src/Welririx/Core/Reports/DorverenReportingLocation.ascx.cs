/*
 * Code-behind for a user control that exposes a group area, the ddUrl drop-down box and the
 * cbDefaultSSRSUrl check box as protected fields; its Page_Load is empty.
 */
namespace Welririx.Core.Reports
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

    public class DorverenReportingLocation : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
        protected Welririx.UI.Web.Controls.DropDownBox ddUrl;
        /// <summary>
        /// Qualified in full because System.Web.UI.WebControls, also imported here, has its own
        /// CheckBox type.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox cbDefaultSSRSUrl;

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
