<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Database connectivity: <w:DropDownBox ID="ddDBConnectivity" runat="server" Extended="true" ItemList="ODBC,OLEDB" /></div>
