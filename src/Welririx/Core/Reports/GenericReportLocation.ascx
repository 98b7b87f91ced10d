<%@ Control Language="C#" Inherits="ReportsManagerApplet.GenericReportLocation" %>
<w:UserControlContainer ID="ucReportLocation" runat="server" />
