<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Access id: <w:EditBox ID="ebAccessId" runat="server" Text="0" /></div>
<div>Access formula: <w:EditBox ID="ebFormula" runat="server" Text="" />
  <w:Button ID="btPopupFormula" runat="server" Text="Edit" Rule="OnPopupFormula" />
  <w:Button ID="_btDeleteFormula" runat="server" Text="Delete" Rule="OnDeleteFormula" /></div>
