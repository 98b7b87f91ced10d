<%@ Control Language="C#" Inherits="ReportsManagerApplet.ReportOptionsEditorAdHocReportsXsltSettings" %>
<w:GroupBox ID="adHocReportsXsltSettingsGroupBox" runat="server">
<div>XSL path: <w:EditBox ID="adHocReportsXslPathEditBox" runat="server" Text="" /></div>
<div>XSL temporary path: <w:EditBox ID="adHocReportsXslTemporaryPathEditBox" runat="server" Text="" /></div>
</w:GroupBox>
