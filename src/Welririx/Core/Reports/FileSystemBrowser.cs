using Welririx.UI.Web.Controls;
using ServerApplication = Welririx.UI.Web.ServerApplication;
using System.Web.UI.WebControls;


namespace Welririx.Core.Reports
{
	/// <summary>
	/// Summary description for FileSystemBrowser.
	/// </summary>
	public class FileSystemBrowser : Page
	{
		/// <summary>
		/// Code-behind for FileSystemBrowser.aspx, which the browser applet opens. It has no
		/// behaviour of its own.
		/// </summary>
		public FileSystemBrowser()
		{
		}
	}
}
