using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System.IO;
using System.Web;

namespace Welririx.Core.Reports
{
	/// <summary>
	/// Summary description for FileSystemBrowserApplet.
	/// </summary>
	public class FileSystemBrowserApplet : ChildVisualApplet
	{
		// first char is used to flag whether Tree Node is being selected as a page or a family
		private static char m_TreeNodePagePrefix = '#';
		private static char m_TreeNodeFamilyPrefix = '$';

		// separator character to use when streaming out/parsing token strings
		private static char m_TreeNodeSeparator = '|';

		/// <summary>
		/// PageUrl returns FileSystemBrowser.aspx, so this field is never read.
		/// </summary>
		private static string m_sPageUrl = "/AddPagePopup.aspx";


		#region OpenModalWindow

		public override Result InitView()
		{
			Result oResult = Result.Success;

			string sTitle = "Browse";

			//call my button clicked handler to open the modal webpart
			oResult = OpenModalWindow(this.PageUrl, 500, 636, sTitle);

			return oResult;
		}

		#endregion OpenModalWindow


        public override Result InitViewDelegate(string appletid, string moniker, string method, params object[] args)
        {
            
           return base.InitViewDelegate(appletid, moniker, method, args);

        }

		#region Props

		protected override string PageUrl
		{
			get
			{
				// The modal window shows FileSystemBrowser.aspx under PagePath.
				return PagePath + @"/FileSystemBrowser.aspx";
			}
		}

		#endregion Props

		#region OnLoad

		protected override Result InitialLoad()
		{		

			//Get hold of the tree
			Tree oTreeWeb = (Tree)FindControl("tree");

			//Set the Root Node properties
			oTreeWeb.RootNode.ID = "Root";

			// directories of the web site are selectable
			oTreeWeb.RootNode.IconUrl = "none";

			// Lists the top-level folders of the web root, leaving out the excluded ones.
			string[] directories = Directory.GetDirectories(GetWWWRootPath());
			for (int i = 0; i < directories.Length; i++)
			{
                string directory = directories[i];        
                
                if (!IsExcludedDirectory(directory))
				{
                    // A folder's node ID is its full path plus a trailing backslash. The backslash
                    // tells GetChildNodes and OnSelect that the node is a folder.
                    TreeNodeWeb oChildNode = new TreeNodeWeb(directories[i]+"\\", directories[i]);
					// add sub-directory for any directories within root directory
					oTreeWeb.RootNode.Children.Add(oChildNode);
				}
			}
			return Result.Success;
		}	

		
		public Result GetChildNodes()
		{
			//the currently selected tree node
			TreeSelectionState oTreeSelectionState = (TreeSelectionState) GetControlValue("tree");
			string sActionNodeID = oTreeSelectionState.ActionNodeId;

			// only need to process request when node clicked is a directory
            if (sActionNodeID.EndsWith(@"\") && IsWithinWWWRoot(sActionNodeID) && !IsInExcludedDirectory(sActionNodeID))
			{
                String[] subdirectories = Directory.GetDirectories(sActionNodeID);
                for (int i = 0; i < subdirectories.Length; i++)
                {
					//Add them
                    String directory = subdirectories[i];
                    // Subfolders are not filtered here; only the top level applies the exclusion
                    // list.
                    TreeNodeWeb oChildNode = new TreeNodeWeb(directory + @"\", directory);
                    Page.AddCommand(new CmdAddTreeNode("tree", sActionNodeID, oChildNode, true));
                }
                
                //add the files as well to the tree browser
                String[] files = Directory.GetFiles(sActionNodeID);
                for (int i = 0; i < files.Length; i++)
                {
                    String file = files[i];
                    // Files use the bare path as their ID. The missing trailing backslash is what
                    // makes them selectable.
                    TreeNodeWeb oChildNode = new TreeNodeWeb(file, file);
                    oChildNode.IconUrl = "none"; // file leaves do not show expanded icons
                    oChildNode.MightHaveChildren = false;
                    Page.AddCommand(new CmdAddTreeNode("tree", sActionNodeID, oChildNode, true));
                }

                //if no child nodes
                if (subdirectories.Length == 0 && files.Length == 0)
                {
                    //Tell User that there are no more items in the tree control
                    Page.AddCommand(new CmdNoMoreTreeNodes("tree", sActionNodeID));
                }
			}

			return Result.Success;
		}

		#endregion OnLoad

		#region OnSelect


		/// <summary>
		/// Returns the chosen file's path with the web-root prefix removed. Selecting a folder does
		/// nothing and leaves the dialog open.
		/// </summary>
		public Result OnSelect()
		{
			//the currently selected tree node
			TreeSelectionState oTreeSelectionState = (TreeSelectionState) GetControlValue("tree");
			string sActionNodeID = oTreeSelectionState.ActionNodeId;

            // only allow selection of files, not of directory tree nodes
            if (!sActionNodeID.EndsWith(@"\"))
			{
                // Replace strips every occurrence of the root path, not only the leading one.
                return CloseModalView(true, sActionNodeID.Replace(GetWWWRootPath(),""));
			}

            return Result.Success;
        }
		#endregion OnSelect

        private string GetWWWRootPath()
        {
            return HttpContext.Current.Server.MapPath("~");
        }

        private bool IsWithinWWWRoot(string path)
        {
            // A separator is appended to the root so that a sibling folder such as "wwwroot2" does
            // not pass as inside "wwwroot". The comparison ignores case, matching Windows paths.
            string root = Path.GetFullPath(GetWWWRootPath()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether a folder is left out of the browser: its name ends with a listed suffix, in any
        /// case.
        /// </summary>
        private static bool IsExcludedDirectory(string directory)
        {
            StringComparison ic = StringComparison.OrdinalIgnoreCase;
            return (directory.EndsWith("_private", ic)
                    || directory.EndsWith("_vti_cnf", ic)
                    || directory.EndsWith("_vti_log", ic)
                    || directory.EndsWith("_vti_pvt", ic)
                    || directory.EndsWith("_vti_script", ic)
                    || directory.EndsWith("_vti_txt", ic)
                    || directory.EndsWith("aspnet_client", ic)
                    || directory.EndsWith("config", ic)
                    || directory.EndsWith("Dashboard", ic)
                    || directory.EndsWith("DataMinerService", ic)
                    || directory.EndsWith("DynamicPortal8", ic)
                    || directory.EndsWith("Welririx8Services", ic)
                    || directory.EndsWith("WelririxReports", ic)
                    || directory.EndsWith("MappingServices", ic)
					|| directory.EndsWith("NextGen", ic) );
        }

        /// <summary>
        /// Whether a path inside the web root lies in a top-level folder that the browser leaves
        /// out.
        /// </summary>
        private bool IsInExcludedDirectory(string path)
        {
            string root = Path.GetFullPath(GetWWWRootPath()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string topDirectory = Path.GetFullPath(path).Substring(root.Length).Split('\\', '/')[0];
            return IsExcludedDirectory(topDirectory);
        }
	}
}
