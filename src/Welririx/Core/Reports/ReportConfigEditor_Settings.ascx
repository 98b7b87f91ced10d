<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Display text: <w:EditBox ID="ebDisplayText" runat="server" Text="" /></div>
<div>Report type: <w:DropDownBox ID="ddReportType" runat="server" Rule="OnReportTypeChanged" /></div>
<w:UserControlContainer ID="ucReportSettings" runat="server" />
<w:UserControlContainer ID="uccGenericReportLocation" runat="server" />
<w:UserControlContainer ID="ucAccessControl" runat="server" />
