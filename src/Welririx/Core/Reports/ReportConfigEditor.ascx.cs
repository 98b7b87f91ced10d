namespace Welririx.Core.Reports
{
  using System;

  /// <summary>
  /// Code-behind for the report settings editor. Its fields are bound by name to controls in the
  /// markup, so renaming one without the markup breaks the binding.
  /// </summary>
  public class ReportConfigEditor : System.Web.UI.UserControl
  {

    /*
     * Define UI Controls
     */
    // Header / Toolbar
    protected Welririx.UI.Web.Controls.GroupArea GroupArea1;

    // General Group Area
    protected Welririx.UI.Web.Controls.GroupArea GroupArea2;
    protected Welririx.UI.Web.Controls.GroupArea GroupArea3;
    protected Welririx.UI.Web.Controls.EditBox ebDisplayText;
    protected Welririx.UI.Web.Controls.DropDownBox ddReportType;
    protected Welririx.UI.Web.Controls.EditBox ebAccessId;

    // Parameter Group Area
    protected Welririx.UI.Web.Controls.Grid gdParameters;

    // Options Group Area
    protected Welririx.UI.Web.Controls.Grid gdOptions;
    protected Welririx.UI.Web.Controls.GridColumn gcFormerParamName;
    protected Welririx.UI.Web.Controls.GridColumn gcFormerOptionName;

    // Source Group Area
    protected Welririx.UI.Web.Controls.UserControlContainer ucReportLocation;
    protected Welririx.UI.Web.Controls.EditBox ebComponentId;
    protected Welririx.UI.Web.Controls.EditBox ebFormula;
    protected Welririx.UI.Web.Controls.Button _btDeleteFormula;
    protected Welririx.UI.Web.Controls.Button _btDeleteComponentId;

    // Printing Group Area
    protected Welririx.UI.Web.Controls.GroupArea GroupArea5;
    protected Welririx.UI.Web.Controls.GroupArea GroupArea6;
    protected Welririx.UI.Web.Controls.CheckBox cbDefaultPrint;
    protected Welririx.UI.Web.Controls.CheckBox cbIsDocument;

    // Query Parameters Group Area
    protected Welririx.UI.Web.Controls.GroupArea GroupArea7;
    protected Welririx.UI.Web.Controls.UserControlContainer ucQueryParameters;

    // Mappings Group Area
    protected Welririx.UI.Web.Controls.GroupArea GroupArea4;

    private void Page_Load(object sender, System.EventArgs e)
    {
      
    }

    #region Initialize Page
    /// <summary>
    /// Raises the Init event.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //

        InitializeComponent();
        // InitializeComponent runs before base.OnInit so that the Load handler is attached before
        // any later page event is raised.
        base.OnInit(e);

    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
  }
}
