<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div><w:CheckBox ID="cbDefaultPrint" runat="server" Text="Default print" /></div>
<div><w:CheckBox ID="cbIsDocument" runat="server" Text="Is a document" /></div>
<div><w:CheckBox ID="cbLookupOnly" runat="server" Text="For lookups only" /></div>
<div>Output: <w:DropDownBox ID="ddReportOutput" runat="server" /></div>
<div>Delivery method: <w:DropDownBox ID="ddDeliveryMethod" runat="server" /></div>
<div>E-mail component: <w:EditBox ID="ebEmailComponent" runat="server" Text="" /></div>
