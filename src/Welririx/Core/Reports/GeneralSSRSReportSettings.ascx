<%@ Control Language="C#" Inherits="ReportsManagerApplet.GeneralSSRSReportSettings" %>
<div>Business object component: <w:EditBox ID="ebBOComponent" runat="server" Text="" />
  <w:Button ID="btSelectBOComponent" runat="server" Text="Select" Rule="OnSelectBusinessObjectComponent" /></div>
<div>Output: <w:DropDownBox ID="ddSSRSReportOutput" runat="server" ItemList="Pdf,Excel,Word,Dataset" /></div>
