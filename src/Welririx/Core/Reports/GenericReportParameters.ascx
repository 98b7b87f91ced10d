<%@ Control Language="C#" Inherits="ReportsManagerApplet.GenericReportParameters" %>
<w:UserControlContainer ID="ucComponentListParameters" runat="server" />
<w:UserControlContainer ID="ucUserOptionsParameters" runat="server" />
<w:UserControlContainer ID="ucQueryParameters" runat="server" />
