<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>Attachment: <w:EditBox ID="ebAttachments" runat="server" Text="" />
  <w:Button ID="btSelectAttachment" runat="server" Text="Select" Rule="AttachmentPopupRule" /></div>
<div>Catalog: <w:EditBox ID="ebCatalogID" runat="server" Text="" /></div>
