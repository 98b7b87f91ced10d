<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:GroupArea ID="ReportParametersGroupArea" runat="server">
<w:UserControlContainer ID="uccGenericQueryParameters" runat="server" />
</w:GroupArea>
