<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<form runat="server">
<div>Report name: <w:EditBox ID="ebReportName" runat="server" Text="" /></div>
<div>Report type: <w:DropDownBox ID="ddReportType" runat="server" /></div>
<div>
  <w:Button ID="btSearch" runat="server" Text="Search" Rule="onSearchGeneralReport" />
  <w:Button ID="btClear" runat="server" Text="Clear" Rule="OnClickClearSearchCriterion" />
</div>
<w:Grid ID="gdGeneralReports" runat="server" Columns="gcReportID,gcReportName,gcReportType" KeyColumn="gcReportID" Title="General Reports" Rule="onSelectReportID" />
<w:Button ID="btSelect" runat="server" Text="Select" Rule="onSelectReportID" />
</form>
