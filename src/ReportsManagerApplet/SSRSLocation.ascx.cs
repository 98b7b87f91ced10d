/*
 * Code-behind declaring a checkbox and an edit box for an SSRS report path; loading does nothing.
 */
using System;

namespace ReportsManagerApplet
{
  public class SSRSLocation : System.Web.UI.UserControl
  {
    protected Welririx.UI.Web.Controls.CheckBox useSSRSRootReportPath;
    protected Welririx.UI.Web.Controls.EditBox ebSSRSReportPath;

    protected void Page_Load(object sender, EventArgs e)
    {

    }
  }
}
