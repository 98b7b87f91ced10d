namespace Welririx.Core.Reports {
		
		using System;
		using Welririx.UI.Web.Controls;
		using Welririx.Core.Configuration;
		using Welririx.Core.Reports.ReportHierarchy;
		using Welririx.Core.ConfigurationNew.Derived.Reports;

        /// <summary>
        /// The page hosting the report tree and the editor container beside it. Fields bind by name
        /// to the markup controls.
        /// </summary>
        public class ReportsConfigEditor : Welririx.UI.Web.Controls.Page {
				
				protected Welririx.UI.Web.Controls.GroupBox leftGroupBox;

				protected Welririx.UI.Web.Controls.GroupBox rightGroupBox;

				protected Welririx.UI.Web.Controls.Tree tree;

				protected Welririx.UI.Web.Controls.UserControlContainer userControlContainer;

				protected Welririx.UI.Web.Controls.Splitter Splitter;

				protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;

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
						// InitializeComponent runs first so the Load handler is registered before
						// the base Init processing.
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
