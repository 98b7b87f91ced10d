<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:Grid ID="gdParameters" runat="server" Columns="gcFormerParamName,gcParamName,gcComponentId" KeyColumn="gcFormerParamName" Title="Component list parameters" Rule="SaveGridData" />
