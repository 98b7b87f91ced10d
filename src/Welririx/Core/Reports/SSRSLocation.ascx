<%@ Control Language="C#" Inherits="ReportsManagerApplet.SSRSLocation" %>
<div>Report path: <w:EditBox ID="ebSSRSReportPath" runat="server" Text="" /></div>
<div><w:CheckBox ID="useSSRSRootReportPath" runat="server" Text="Under the SSRS root report path" /></div>
