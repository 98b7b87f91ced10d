<%@ Control Language="C#" Inherits="Welririx.Core.Reports.ReportConfigEditor" %>
<w:TabPane ID="reportConfigEditorTabs" runat="server" Tabs="settings,parameters" />
