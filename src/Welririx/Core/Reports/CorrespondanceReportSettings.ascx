<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div><w:CheckBox ID="cbDefaultPrint" runat="server" Text="Default print" /></div>
<div><w:CheckBox ID="cbIsDocument" runat="server" Text="Is a document" /></div>
<div>Correspondence process setup: <w:EditBox ID="ebCorrespondanceProcessSetup" runat="server" Text="" />
  <w:Button ID="btCorrespondanceProcessSetup" runat="server" Text="Setup" Rule="OnClickCorrespondanceProcessSetup" /></div>
<div>XML template file: <w:EditBox ID="ebKeywordXMLTemplateFilePath" runat="server" Text="" />
  <w:Button ID="btKeywordXMLFile" runat="server" Text="Browse" Rule="OnClickKeywordXMLFileAndPath" /></div>
<div>XSLT file: <w:EditBox ID="ebKeywordXSLTFilePath" runat="server" Text="" />
  <w:Button ID="btKeywordXSLTFile" runat="server" Text="Browse" Rule="OnClickKeywordXSLTFileAndPath" /></div>
<div>Output: <w:DropDownBox ID="ddKeywordReportOutput" runat="server" /></div>
<div>Attachment component: <w:EditBox ID="ebAttachmentComponent" runat="server" Text="" /></div>
<div>Attachment catalog: <w:EditBox ID="ebAttachmentCatalog" runat="server" Text="" />
  <w:Button ID="btAttachmentCatalog" runat="server" Text="Select" Rule="CatalogPopupRule" /></div>
<div>Delivery method: <w:DropDownBox ID="ddDeliveryMethod" runat="server" /></div>
<div>E-mail component: <w:EditBox ID="ebEmailComponent" runat="server" Text="" /></div>
