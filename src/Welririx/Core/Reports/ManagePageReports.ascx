<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:Grid ID="gdManageReports" runat="server" Columns="gcReportId,gcReportListOrder,gcReportDisplayText,gcReportType,gcParent" KeyColumn="gcReportId" Title="Manage Page Reports" />
