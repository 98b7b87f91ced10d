namespace Welririx.Core.Reports {
		using System;
		using Welririx.UI.Web.Controls;
		using Welririx.Core.Configuration;
		using Welririx.Core.Reports.ReportHierarchy;
		using Welririx.Core.ConfigurationNew.Derived.Reports;

		/// <summary>
		/// Code-behind for the report options editor. The protected fields bind to markup controls
		/// by name.
		/// </summary>
		public class ReportOptionsEditor : System.Web.UI.UserControl {
				
				// Options Group Area
				protected Welririx.UI.Web.Controls.GroupArea GroupArea1;

				protected Welririx.UI.Web.Controls.GridColumn gcFormerParamName;

				protected Welririx.UI.Web.Controls.GridColumn gcFormerOptionName;

				// Crystal Enterprise Server Group Area
				protected Welririx.UI.Web.Controls.EditBox ebCrystalEnterpriseServer;

				// Adhoc Reports Url Settings
				protected Welririx.UI.Web.Controls.DropDownBox ddDefaultUrl;

				protected Welririx.UI.Web.Controls.DropDownBox ddDefaultFileBasePath;

				protected Welririx.UI.Web.Controls.GroupArea GroupArea6;

				private void Page_Load(object sender, System.EventArgs e) {
				}

				/// <summary>
				///  Raises the Init event.
				/// </summary>
				/// <param name="e"/>
				protected override void OnInit(System.EventArgs e) {
						//
						// CODEGEN: This call is required by the ASP.NET Web Form Designer.
						//
						this.InitializeComponent();
						// The Load handler is attached before base.OnInit so it is in place for
						// the page lifecycle.
						base.OnInit(e);
				}

				/// <summary>
				///  Required method for Designer support - do not modify
				///  the contents of this method with the code editor.
				/// </summary>
				private void InitializeComponent() {
						this.Load += new System.EventHandler(this.Page_Load);
				}
		}
}
namespace ReportsManagerApplet {
		
		using System;
		using Welririx.UI.Web.Controls;

		/// <summary>
		/// Holds the edit box for the ad-hoc Crystal report path. The field name must match the
		/// control id in the markup.
		/// </summary>
		public class ReportOptionsEditorAdHocReportsCrystalSettings : System.Web.UI.UserControl {
				
				protected Welririx.UI.Web.Controls.EditBox adHocReportscrystalReportPathEditBox;

				protected void Page_Load(object sender, EventArgs e) {
				}
		}
}
namespace ReportsManagerApplet {
		
		using System;
		using Welririx.UI.Web.Controls;
		
		
		/// <summary>
		/// Holds the edit boxes for the ad-hoc XSL path and its temporary path. The field names
		/// must match the control ids in the markup.
		/// </summary>
		public class ReportOptionsEditorAdHocReportsXsltSettings : System.Web.UI.UserControl {
				
				protected Welririx.UI.Web.Controls.EditBox adHocReportsXslPathEditBox;

				protected Welririx.UI.Web.Controls.EditBox adHocReportsXslTemporaryPathEditBox;

				protected void Page_Load(object sender, EventArgs e) {
				}
		}
}
