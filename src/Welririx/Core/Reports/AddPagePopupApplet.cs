using System;
using System.Collections;
using Welririx.UI.Web;
using ServerApplication = Welririx.UI.Web.ServerApplication;
using System.Xml;
using Welririx.UI.Web.Controls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Welririx.Core.Reports
{
	/// <summary>
	/// Summary description for AddPagePopup.
	/// </summary>
	public class AddPagePopupApplet : ChildVisualApplet
	{
		// first char is used to flag whether Tree Node is being selected as a page or a family
		private static char m_TreeNodePagePrefix = '#';
		/// <summary>
		/// Node IDs carry their kind in the first character: '$' marks a family path that can be
		/// expanded and '#' marks a page that can be selected. GetChildNodes and OnSelect both
		/// branch on that character.
		/// </summary>
		private static char m_TreeNodeFamilyPrefix = '$';

		// separator character to use when streaming out/parsing token strings
		private static char m_TreeNodeSeparator = '|';

		/// <summary>
		/// This is joined onto PagePath to build the URL of the modal page.
		/// </summary>
		private static string m_sPageUrl = "/AddPagePopup.aspx";

		#region OpenModalWindow

		/// <summary>
		/// Opens the page picker as a 500 by 636 modal, with its title loaded from local strings.
		/// </summary>
		public override Result InitView()
		{
			Result oResult = Result.Success;

			string sTitle = this.LoadLocalString("PopupTitle");

			//call my button clicked handler to open the modal webpart
			oResult = OpenModalWindow(this.PageUrl, 500, 636, sTitle);

			return oResult;
		}

		#endregion OpenModalWindow

		#region Props

		protected override string PageUrl
		{
			get
			{
				return this.PagePath + m_sPageUrl;
			}
		}

		#endregion Props

		#region OnLoad

		/// <summary>
		/// Fills the root with the top-level families. An empty path makes GetChildNodes(string[])
		/// list the children of the "Menu Groupings" node itself.
		/// </summary>
		protected override Result InitialLoad()
		{				


			//Get hold of the tree
			Tree oTreeWeb = (Tree)FindControl("tree");

			//Set the Root Node properties
			oTreeWeb.RootNode.ID = "Root";

			// only sub nodes are selectable
			oTreeWeb.RootNode.IconUrl = "none";

			//Set the display text for the root node
			string sRootDisplayText = this.LoadLocalString("FamiliesNodeText");
			oTreeWeb.RootNode.DisplayText = sRootDisplayText;

			//Get the child nodes for the roo node
			IList oChildNodes = GetChildNodes( new string[]{});

			//Loop through the child nodes, adding them to the root node
			foreach (TreeNodeWeb oChildNode in oChildNodes)
				oTreeWeb.RootNode.Children.Add(oChildNode);

			//return success
			return Result.Success;

		}	

		
		/// <summary>
		/// Handles a tree expand request. Only family nodes ('$') load children; page and applet
		/// nodes fall through and return success without adding anything.
		/// </summary>
		public Result GetChildNodes()
		{
			//the currently selected tree node
			TreeSelectionState oTreeSelectionState = (TreeSelectionState) GetControlValue("tree");
			// ActionNodeId is indexed at [0] below, so an empty ID would throw.
			string sActionNodeID = oTreeSelectionState.ActionNodeId;

			// only need to process request when node clicked in is of type family
			if( sActionNodeID[0] == m_TreeNodeFamilyPrefix )
			{
				//break apart passed in node ID to determine the treenode hierarchy
				string[] oTreeNodeHierarchy = sActionNodeID.Substring(1).Split( m_TreeNodeSeparator );
				
				//get the child nodes
				IList oChildNodes = GetChildNodes(oTreeNodeHierarchy);

				//if no child nodes
				if (oChildNodes.Count == 0)
				{
					//Tell User that there are no more items in the tree control
					Page.AddCommand(new CmdNoMoreTreeNodes("tree", sActionNodeID));
				}
				else
				{
					//loop through all of the child nodes
					foreach (TreeNodeWeb oChildNode in oChildNodes)
					{
						//Add them
						Page.AddCommand(new CmdAddTreeNode("tree", sActionNodeID, oChildNode, true));
					}
				}
			}

			return Result.Success;
		}

		/// <summary>
		/// Walks the reader down the family path one level per name, then lists that family's
		/// children. Children are licensed families, as '$'-prefixed nodes, and applets, each with
		/// its pages. Returns an empty list when some name in the path is not found or the family
		/// is an empty element.
		/// </summary>
		private IList GetChildNodes(string[] oFamilyNames)
		{
			#region find node corresponding to last passed in family

			//param used to verify that navigation of families nodes within the content XML went properly
			bool bSelectedFamilyNodeFound = true;
			//get an XML text reader to the application's content config's family nodes
			XmlTextReader oTextReader;
            ServerApplication.ContentConfig.FindGroupingNode("Menu Groupings", out oTextReader);

			// loop thru each of the subfamilies until reaching the desired family
			foreach( string sFamilyName in oFamilyNames )
			{
				// Steps into the current element so that iLevelDepth is the depth of its children.
				// Leaving the loop at a shallower depth means every sibling was checked.
				oTextReader.Read();
				int iLevelDepth = oTextReader.Depth;
				while(oTextReader.Depth >= iLevelDepth )
				{
					if( oTextReader.NodeType == XmlNodeType.Element  )
					{
						//continue looping until subfamily xml element is found
						if( oTextReader.Name == "SUBFAMILY" || oTextReader.Name == "FAMILY" )					
						{
							// Names are compared without regard to case. An element with no "name"
							// attribute would throw here.
							if (sFamilyName.ToLower() == oTextReader.GetAttribute("name").ToLower())
								// family for current level in path found, so move on to find child nodes
								break;
							else
								// this isn't familiy that we want, so skip it.
								oTextReader.Skip();
						}
						else
							// may contain sub-tree of nodes, continue searching
							oTextReader.Read();
					}
					else
						oTextReader.Read();
				}

				// check to see if node didn't find sub-family
				if (oTextReader.Depth < iLevelDepth)
				{
					// The path broke off partway, so no children are listed for it.
					bSelectedFamilyNodeFound = false;
					break;
				}
			}
			#endregion find node corresponding to last passed in family

			//read the next node
			if( bSelectedFamilyNodeFound && !oTextReader.IsEmptyElement ) 
			{
				//create an empty list to hold the tree nodes
				IList oChildNodes = new ArrayList();

				//increment to the next section
				oTextReader.Read();
				// The children sit at this depth. The loop ends once the reader climbs back above
				// it, which means the family's end tag was reached.
				int iLevelDepth = oTextReader.Depth;

				// clone selected array, make it big enough to all children that will be added
				string[] aFromFamilyNames = new string[oFamilyNames.Length+1];
				// The extra last slot is overwritten for each child family. For example, path
				// {"A","B"} and child "C" give the ID "$A|B|C".
				oFamilyNames.CopyTo(aFromFamilyNames, 0);

				//While you are not backtracking to a higher level
				while(oTextReader.Depth >= iLevelDepth )
				{
					//if I find a node
					if( oTextReader.NodeType == XmlNodeType.Element  )
					{
						switch( oTextReader.Name )
						{
							// Report-definition elements never appear as tree nodes. Skip() jumps
							// over their whole subtree so nested families inside them are not
							// listed.
							case "DATESUMMATION":
                            case "COMPONENT":
							case "CRITERIA":
							case "REPORT":
							case "SOURCE":
							case "TABLEXTAB":
							case "VALUEGROUP":
							case "FUNCTIONS":
							case "FOLDER":
								// none of these are valid child nodes for families node
								// so skip any elements in this current XML fragment
								oTextReader.Skip();
								break;

							case "SUBFAMILY":
							case "FAMILY":
								bool bLicensedForComponent = true;
								string sLicense = oTextReader.GetAttribute("license");
								// A family with no license attribute, or an empty one, is always
								// shown. It is hidden only when the user lacks the named server
								// license.
								if (sLicense != null && sLicense != string.Empty)
								{
									// if license attribute is on the xml element, check to see if user has access to this node
									bLicensedForComponent = this.CurrentUser.HasPurchasedServerLicense(sLicense);
								}
								if (bLicensedForComponent)
								{
									// name holds the family name for the current XML element being analyzed
									string sName = oTextReader.GetAttribute("name");

									//add the current sub-family name to the fully qualified list
									aFromFamilyNames[aFromFamilyNames.Length-1] = sName;

									// create tree node complete with properly prefixed family type pre-pended to the family name
									string sNodeID = m_TreeNodeFamilyPrefix 
										+ string.Join(m_TreeNodeSeparator.ToString(), aFromFamilyNames);
									TreeNodeWeb oChildNode = new TreeNodeWeb(sNodeID, sName);
									oChildNode.IconUrl = "none"; // families should never show any icon

									// add sub-tree to produce tree node fragment to return
									oChildNodes.Add(oChildNode);
								}
								
								// Deeper families are not read now. They load on demand when this
								// node is expanded.
								oTextReader.Skip();// skip rest of subfamily, cause we already found children
								break;

							case "APPLET":
								string sAppletMoniker = oTextReader.GetAttribute("mon");
								// Applets are added with all their pages at once, so they need no
								// later expand request.
								oChildNodes.Add(GetAppletNode( sAppletMoniker )); // create applet tree node
								oTextReader.Skip(); // skip the applet node, since there is no need to go further
								break;

							default:
								// skip any node type that is not handled above
		                        oTextReader.Skip();
                                break;
						}
					}
					else
					{
						oTextReader.Skip();
					}
				}

				return oChildNodes;
			}

			return new ArrayList();
		}

		/// <summary>
		/// Builds an applet node with a random GUID ID. The ID has no '$' or '#' prefix, so the
		/// node can be neither expanded on request nor selected.
		/// </summary>
		private TreeNodeWeb GetAppletNode( string sAppletMoniker )
		{
			XmlTextReader oTextReader;
			ServerApplication.ContentConfig.FindAppletNode( sAppletMoniker, out oTextReader );

			// title attribute will be the value used as the node display text
			string sTitle = oTextReader.GetAttribute("title");

			// name of tree node simply a unique applet ID token
			string sNodeID = Guid.NewGuid().ToString();

			// create applet tree node 
			TreeNodeWeb oAppletNode = new TreeNodeWeb( sNodeID, sTitle);
			oAppletNode.IconUrl = "none";
			oAppletNode.IsInitiallyExpanded = false;

			// Same depth-bounded scan as the family walk, limited to this applet's element.
			oTextReader.Read();
			int iLevelDepth = oTextReader.Depth;
			while( oTextReader.Depth >= iLevelDepth )
			{
				if( oTextReader.NodeType == XmlNodeType.Element  )
				{
					//check to see if this node is a valid page on this particular applet
					if ( oTextReader.Name == "PAGE" )
					{
						// name attribute will be the unique invariant name for the page
						string sPageName = oTextReader.GetAttribute("name");

						//use the title attribute as the node display text
						sTitle = oTextReader.GetAttribute("title");
						
						// create page tree node with proper prefix pre-pended to the page name
						// and add to list of tree node to return
						TreeNodeWeb oPageNode = new TreeNodeWeb(m_TreeNodePagePrefix 
							+ sAppletMoniker + m_TreeNodeSeparator + sPageName, sTitle);
						// Page IDs have the form "#<moniker>|<page name>". OnSelect splits on '|'
						// and expects exactly this pair.
						oPageNode.IconUrl = "none"; // pages should never show any icon
						oAppletNode.Children.Add(oPageNode);

						// mark leaf node to prevent expansion arrows from being rendered by UI.Web.Control
						oPageNode.MightHaveChildren = false;

						//skip the rest of the applet page
						oTextReader.Skip();
					}
					else
						oTextReader.Read();
				}
				else
					oTextReader.Read();
			}

			return oAppletNode;
		}

		#endregion OnLoad

		#region OnSelect


		/// <summary>
		/// Only page nodes close the dialog, returning the applet moniker and the page name. Any
		/// other node shows a message box instead.
		/// </summary>
		public Result OnSelect()
		{
			//the currently selected tree node
			TreeSelectionState oTreeSelectionState = (TreeSelectionState) GetControlValue("tree");
			string sActionNodeID = oTreeSelectionState.ActionNodeId;

			// only allow selection of page token tree nodes
			if( sActionNodeID[0] == m_TreeNodePagePrefix )
			{
				//break apart passed in node ID into applet ID and a page name
				string[] aIDs = sActionNodeID.Substring(1).Split( m_TreeNodeSeparator );
				
				//close the modal window, returning the specified page name and applet ID
				return( CloseModalView(true, aIDs[0], aIDs[1]) );
			}
			else
			{
				//error message
				string sErrorMessage = LoadLocalString("NotAPageError");

				//show a message box and return
				return OpenMessageBox(sErrorMessage);
			}
		}
		#endregion OnSelect
	}
}
