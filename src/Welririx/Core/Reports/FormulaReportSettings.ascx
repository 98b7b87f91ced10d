<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Formula source: <w:EditBox ID="ebSource" runat="server" Text="" /></div>
<div>Formula type: <w:DropDownBox ID="ddType" runat="server" ItemList="Url,File" /></div>
