<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div><w:CheckBox ID="cbDefaultPath" runat="server" Text="Use the default path" /></div>
<div><w:RadioButton ID="radCEPreConfigured" runat="server" Text="Path in use" GroupName="basePath" Checked="true" Rule="OnChangeCENewReportOption" />
  <w:DropDownBox ID="ddBasePath" runat="server" Extended="true" /></div>
<div><w:RadioButton ID="radCECustom" runat="server" Text="Other path" GroupName="basePath" Rule="OnChangeCENewReportOption" />
  <w:EditBox ID="ebBasePath" runat="server" Text="" /></div>
<div>File name: <w:EditBox ID="ebFilename" runat="server" Text="" /></div>
