<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:Grid ID="gdOptions" runat="server" Columns="gcFormerOptionName,gcOptionName,gcUserPrompt" KeyColumn="gcFormerOptionName" Title="User options" Rule="SaveGridData" />
