/*
 * Code-behind for a user control that holds three UserControlContainer fields, ucQueryParameters,
 * ucComponentListParameters and ucUserOptionsParameters, and whose Page_Load is empty, so it adds
 * no behavior of its own.
 */
namespace ReportsManagerApplet
{
    using System;

    using Welririx.UI.Web;
    using ServerApplication = Welririx.UI.Web.ServerApplication;


    using Welririx.Core.ConfigurationNew;
    using Welririx.Core.ConfigurationNew.Derived;
    using Welririx.Core.ConfigurationNew.Derived.Reports;



    using Welririx.Core;

    using Welririx.UI.Web.Controls;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.Serialization;
    
    public class GenericReportParameters : System.Web.UI.UserControl
    {
        #region Data Fields

        /// <summary>
        /// ASP.NET assigns protected fields like these from controls declared with matching IDs, so
        /// renaming one requires the same change in the markup.
        /// </summary>
        protected UserControlContainer ucQueryParameters;
        protected UserControlContainer ucComponentListParameters;
        protected UserControlContainer ucUserOptionsParameters;

        #endregion Data Fields


        #region Page Load

        /// <summary>
        /// Page_Load() 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        #endregion Page Load
    }
}
