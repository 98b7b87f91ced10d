<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<div>File: <w:DropDownBox ID="ddFilePath" runat="server" Extended="true" />
  <w:Button ID="btBrowseFileSystem" runat="server" Text="Browse" Rule="OnBrowseFileSystem" /></div>
