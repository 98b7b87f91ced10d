<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Business object component: <w:EditBox ID="ebBOComponent" runat="server" Text="" />
  <w:Button ID="btSelectBOComponent" runat="server" Text="Select" Rule="OnSelectBusinessObjectComponent" /></div>
<div>Output: <w:DropDownBox ID="ddReportOutput" runat="server" /></div>
