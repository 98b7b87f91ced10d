/*
 * Code-behind declaring an SSRS report's settings controls: a group area, three checkboxes, two
 * dropdowns and an edit box.
 */
using System;

namespace ReportsManagerApplet
{
  public class SSRSReportSettings : System.Web.UI.UserControl
  {
    protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
    protected Welririx.UI.Web.Controls.CheckBox cbDefaultPrint;
    protected Welririx.UI.Web.Controls.CheckBox cbIsDocument;
    protected Welririx.UI.Web.Controls.CheckBox cbIsUseForLookupsOnly;
    protected Welririx.UI.Web.Controls.DropDownBox ddSSRSReportOutput;
    protected Welririx.UI.Web.Controls.DropDownBox ddDeliveryMethod;
    protected Welririx.UI.Web.Controls.EditBox ebEmailComponent;

    /// <summary>
    /// Empty, so loading neither fills nor reads these controls here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

    }
  }
}
