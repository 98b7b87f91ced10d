<%@ Control Language="C#" Inherits="ReportsManagerApplet.ReportOptionsEditorAdHocReportsCrystalSettings" %>
<w:GroupBox ID="adHocReportsCrystalSettingsGroupBox" runat="server">
<div>Crystal report path: <w:EditBox ID="adHocReportscrystalReportPathEditBox" runat="server" Text="" /></div>
</w:GroupBox>
