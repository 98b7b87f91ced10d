<%@ Page Language="C#" Inherits="Welririx.Core.Reports.ReportsConfigEditor" %>
<form runat="server">
<w:NavigationBar ID="NavigationBar1" runat="server">
  <w:Button ID="btSave" runat="server" Text="Save" Rule="DefaultSaveRule" />
  <w:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnCancel" />
  <w:Button ID="btDisableAllSSRSReports" runat="server" Text="Disable all SSRS reports" Rule="OnDisableAllSSRSReports" />
  <w:Button ID="actionButton" runat="server" Text="Actions" MenuItems="ssrsReportManagerMenuItem|SSRS Report Manager|OnOpenSSRSReportManager;ssrsReportBuilderMenuItem|SSRS Report Builder|OnOpenSSRSReportBuilder" />
</w:NavigationBar>
<w:Splitter ID="Splitter" runat="server">
  <w:GroupBox ID="leftGroupBox" runat="server">
    <w:Tree ID="tree" runat="server" />
  </w:GroupBox>
  <w:GroupBox ID="rightGroupBox" runat="server">
    <w:UserControlContainer ID="userControlContainer" runat="server" />
  </w:GroupBox>
</w:Splitter>
</form>
