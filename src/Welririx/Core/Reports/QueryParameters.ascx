<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:Grid ID="gdQueryParameters" runat="server" Columns="gcFormerQueryParamName,gcQueryParamName,gcValue" KeyColumn="gcFormerQueryParamName" Title="Query parameters" Rule="SaveGridData" />
