<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Crystal Enterprise server: <w:EditBox ID="ebCrystalEnterpriseUrl" runat="server" Text="" /></div>
<div><w:RadioButton ID="radCryEntPreConfigured" runat="server" Text="Path in use" GroupName="cePath" Checked="true" Rule="OnChangeCrystalNewReportOption" />
  <w:DropDownBox ID="ddCrystalEnterprisePath" runat="server" Extended="true" /></div>
<div><w:RadioButton ID="radCryEntCustom" runat="server" Text="Other path" GroupName="cePath" Rule="OnChangeCrystalNewReportOption" />
  <w:EditBox ID="ebCrystalEnterprisePath" runat="server" Text="" /></div>
<div>Document name: <w:EditBox ID="ebDocumentName" runat="server" Text="" /></div>
