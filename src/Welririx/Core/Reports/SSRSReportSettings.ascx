<%@ Control Language="C#" Inherits="ReportsManagerApplet.SSRSReportSettings" %>
<div><w:CheckBox ID="cbDefaultPrint" runat="server" Text="Default print" /></div>
<div><w:CheckBox ID="cbIsDocument" runat="server" Text="Is a document" /></div>
<div><w:CheckBox ID="cbIsUseForLookupsOnly" runat="server" Text="For lookups only" /></div>
<div>Output: <w:DropDownBox ID="ddSSRSReportOutput" runat="server" ItemList="Pdf,Excel,Word,Dataset" /></div>
<div>Delivery method: <w:DropDownBox ID="ddDeliveryMethod" runat="server" /></div>
<div>E-mail component: <w:EditBox ID="ebEmailComponent" runat="server" Text="" /></div>
