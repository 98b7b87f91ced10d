<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Access id: <w:EditBox ID="ebAccessId" runat="server" Text="0" /></div>
<div>Required component: <w:EditBox ID="ebComponentId" runat="server" Text="" />
  <w:Button ID="btPopupComponentId" runat="server" Text="Select" Rule="OnPopupComponentId" />
  <w:Button ID="_btDeleteComponentId" runat="server" Text="Remove" Rule="OnDeleteComponentId" /></div>
<div>Access formula: <w:EditBox ID="ebFormula" runat="server" Text="" />
  <w:Button ID="btPopupFormula" runat="server" Text="Edit" Rule="OnPopupFormula" />
  <w:Button ID="_btDeleteFormula" runat="server" Text="Delete" Rule="OnDeleteFormula" /></div>
