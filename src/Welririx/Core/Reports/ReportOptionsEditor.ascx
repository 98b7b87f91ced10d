<%@ Control Language="C#" Inherits="Welririx.Core.Reports.ReportOptionsEditor" %>
<div>SSRS report web service url: <w:EditBox ID="ebSSRSReportWebServiceUrl" runat="server" Text="" />
  <w:Button ID="btEnableRemoteErrors" runat="server" Text="Enable remote errors" Rule="enableRemoteErrorsLabel_Rule" />
  <w:Button ID="btDisableRemoteErrors" runat="server" Text="Disable remote errors" Rule="disableRemoteErrorsLabel_Rule" /></div>
<div>SSRS report manager url: <w:EditBox ID="ebSSRSReportManagerUrl" runat="server" Text="" /></div>
<div>SSRS root report path: <w:EditBox ID="ebSSRSRootReportPath" runat="server" Text="" /></div>
<div><w:CheckBox ID="chkUseReportServerForParameterOptions" runat="server" Text="Use the report server for parameter options" /></div>
<div><w:CheckBox ID="chkAlphaOrder" runat="server" Text="Arrange reports in alphabetical order" /></div>
<div>Default url:
  <w:RadioButton ID="radUrlPreConfigured" runat="server" Text="Url in use" GroupName="defaultUrl" Checked="true" Rule="OnChangeUrlOption" />
  <w:DropDownBox ID="ddDefaultUrl" runat="server" Extended="true" />
  <w:RadioButton ID="radUrlCustom" runat="server" Text="Other url" GroupName="defaultUrl" Rule="OnChangeUrlOption" />
  <w:EditBox ID="ebDefaultUrl" runat="server" Text="" /></div>
<div>Default file base path:
  <w:RadioButton ID="radCryPreConfigured" runat="server" Text="Path in use" GroupName="defaultPath" Checked="true" Rule="OnChangeCrystalOption" />
  <w:DropDownBox ID="ddDefaultFileBasePath" runat="server" Extended="true" />
  <w:RadioButton ID="radCryCustom" runat="server" Text="Other path" GroupName="defaultPath" Rule="OnChangeCrystalOption" />
  <w:EditBox ID="ebDefaultFileBasePath" runat="server" Text="" /></div>
<div>Crystal Enterprise server: <w:EditBox ID="ebCrystalEnterpriseServer" runat="server" Text="" /></div>
<div>Crystal Reports version: <w:DropDownBox ID="ddCrystalReportsVersion" runat="server" Extended="true" /></div>
<div>Default report file system path: <w:EditBox ID="ebDefaultReportFileSystemPath" runat="server" Text="" /></div>
<div>Report file export path: <w:EditBox ID="ebReportFileExportPath" runat="server" Text="" /></div>
<div>Ad hoc reports type: <w:DropDownBox ID="adHocReportsReportTypeDropDownBox" runat="server" Extended="true" Rule="adHocReportsReportTypeDropDownBox_Select" /></div>
<w:UserControlContainer ID="adHocReportsReportTypeSettingsContainer" runat="server" />
