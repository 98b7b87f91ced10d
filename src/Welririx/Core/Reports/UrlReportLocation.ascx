<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div><w:CheckBox ID="cbDefaultUrl" runat="server" Text="Use the default url" /></div>
<div><w:RadioButton ID="radUrlPreConfigured" runat="server" Text="Url in use" GroupName="url" Checked="true" Rule="OnChangeUrlNewReportOption" />
  <w:DropDownBox ID="ddUrl" runat="server" Extended="true" /></div>
<div><w:RadioButton ID="radUrlCustom" runat="server" Text="Other url" GroupName="url" Rule="OnChangeUrlNewReportOption" />
  <w:EditBox ID="ebUrl" runat="server" Text="" /></div>
