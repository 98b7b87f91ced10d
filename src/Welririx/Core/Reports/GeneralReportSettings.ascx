<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div><w:CheckBox ID="cbDefaultPrint" runat="server" Text="Default print" /></div>
<div><w:CheckBox ID="cbIsDocument" runat="server" Text="Is a document" /></div>
<div><w:CheckBox ID="cbLookupOnly" runat="server" Text="For lookups only" /></div>
