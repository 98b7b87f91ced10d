/*
 * Code-behind for a user control that exposes a group area and the ucReportLocation container as
 * protected fields, and does nothing on load.
 */
namespace ReportsManagerApplet
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Xml.Serialization;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using ServerApplication = Welririx.UI.Web.ServerApplication;
    using Welririx.Core.ConfigurationNew.Derived.Reports;
    using Welririx.Core.ConfigurationNew.Derived;

    public class GenericReportLocation : System.Web.UI.UserControl
    {
        protected GroupArea GroupArea7;
        /// <summary>
        /// Being protected, this field can be assigned by ASP.NET from a control declared with the
        /// same ID in the page markup, so renaming it needs the same change there.
        /// </summary>
        protected UserControlContainer ucReportLocation;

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
