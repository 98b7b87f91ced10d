<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<form runat="server">
<w:Tree ID="tree" runat="server" OnSelectRuleId="OnSelect" OnNeedsChildrenRuleId="GetChildNodes" />
</form>
