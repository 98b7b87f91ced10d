<%@ Page Language="C#" Inherits="Welririx.Core.Reports.FileSystemBrowser" %>
<form runat="server">
<w:Tree ID="tree" runat="server" OnSelectRuleId="OnSelect" OnNeedsChildrenRuleId="GetChildNodes" />
</form>
