// STAND-IN for the platform's web controls and page commands (Welririx.UI.Web.Controls). The
// controls are real ASP.NET server controls, declared in the views' markup; each keeps its own
// value, which the host sets for the user and the applet reads. Page commands are queued on the
// page and printed by the host after the rule returns (the platform sends them to the browser).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A control whose value the user sets and the applet reads.</summary>
    public interface IValueControl
    {
        object Value { get; set; }
    }

    /// <summary>A view page: holds the commands its applet queued during one request.</summary>
    public class Page : System.Web.UI.Page
    {
        internal VisualApplet Applet;

        public Result AddCommand(PageCommand command)
        {
            command.Sender = Applet;
            AppletHost.Add(command);
            return Result.Success;
        }
    }

    public class GroupArea : Panel { }
    public class GroupBox : Panel { }
    public class NavigationBar : Panel { }
    public class Splitter : Panel { }
    public class UserControlContainer : Panel { }
    public class GridColumn : WebControl { }

    public class EditBox : WebControl, IValueControl
    {
        public string Text { get; set; }
        public object Value { get { return Text ?? ""; } set { Text = Convert.ToString(value); } }
    }

    public class CheckBox : WebControl, IValueControl
    {
        public bool Checked { get; set; }
        public string Text { get; set; }
        public string Rule { get; set; }
        public string OnChangeScript { get; set; }
        public virtual object Value { get { return Checked; } set { Checked = Convert.ToBoolean(value); } }
    }

    public class RadioButton : CheckBox
    {
        public string GroupName { get; set; }
        public bool IsVisible { get { return Visible; } set { Visible = value; } }

        /// <summary>Checking a radio button unchecks the others of its group.</summary>
        public override object Value
        {
            get { return Checked; }
            set
            {
                Checked = Convert.ToBoolean(value);
                if (Checked && NamingContainer != null)
                    foreach (RadioButton oOther in ControlTree.All(NamingContainer).OfType<RadioButton>())
                        if (oOther != this && oOther.GroupName == GroupName) oOther.Checked = false;
            }
        }
    }

    public class DropDownItem
    {
        public string Text { get; private set; }
        public string Value { get; private set; }
        public DropDownItem(string text, string value, string image) { Text = text; Value = value; }
    }

    public class DropDownExtendedValue
    {
        public string DisplayValue { get; private set; }
        public DropDownExtendedValue(string displayValue) { DisplayValue = displayValue; }
        public override string ToString() { return DisplayValue; }
    }

    /// <summary>A drop-down box. Its value is the selected value, or, when Extended (an editable
    /// drop-down), a DropDownExtendedValue holding the selected or typed text.</summary>
    public class DropDownBox : WebControl, IValueControl
    {
        private readonly List<DropDownItem> m_Items = new List<DropDownItem>();
        private string m_sValue = "";

        public List<DropDownItem> Items { get { return m_Items; } }
        public bool Extended { get; set; }
        public string Rule { get; set; }
        public bool IsVisible { get { return Visible; } set { Visible = value; } }

        /// <summary>Items from the markup: comma-separated, each "value" or "value=text".</summary>
        public string ItemList
        {
            set
            {
                foreach (string sItem in value.Split(','))
                {
                    string[] aParts = sItem.Split('=');
                    m_Items.Add(new DropDownItem(aParts.Last(), aParts[0], null));
                }
            }
        }

        public void AddItem(DropDownItem item) { m_Items.Add(item); }

        public void SetItemsFromEnum(Type enumType)
        {
            m_Items.Clear();
            foreach (string sName in Enum.GetNames(enumType)) m_Items.Add(new DropDownItem(sName, sName, null));
        }

        public string SelectedValue { get { return m_sValue; } set { m_sValue = value ?? ""; } }

        public string SelectedText
        {
            get { var oItem = m_Items.FirstOrDefault(i => i.Value == m_sValue); return oItem != null ? oItem.Text : m_sValue; }
            set { var oItem = m_Items.FirstOrDefault(i => i.Text == value); m_sValue = oItem != null ? oItem.Value : value ?? ""; }
        }

        public object Value
        {
            get { return Extended ? (object)new DropDownExtendedValue(m_sValue) : m_sValue; }
            set { m_sValue = Convert.ToString(value); }
        }
    }

    public class MenuCommand
    {
        public string ID { get; set; }
        public string Text { get; private set; }
        public string RuleId { get; private set; }
        public MenuCommand(string text, string ruleId) { Text = text; RuleId = ruleId; }
        public override string ToString() { return (ID != null ? ID + ":" : "") + Text + "->" + RuleId; }
    }

    public class MenuCommandCollection : List<MenuCommand> { }

    public class Button : WebControl
    {
        private readonly MenuCommandCollection m_Menu = new MenuCommandCollection();
        public string Text { get; set; }
        public string Rule { get; set; }
        public MenuCommandCollection ContextMenu { get { return m_Menu; } }

        /// <summary>Menu items from the markup: "id|text|rule" separated by ';'.</summary>
        public string MenuItems
        {
            set
            {
                foreach (string sItem in value.Split(';'))
                {
                    string[] aParts = sItem.Split('|');
                    m_Menu.Add(new MenuCommand(aParts[1], aParts[2]) { ID = aParts[0] });
                }
            }
        }
    }

    public enum TreeCheckedState { Unchecked, Checked, Unknown }

    public class TreeNodeWeb
    {
        public TreeNodeWeb(string nodeId, string displayText)
        {
            ID = nodeId;
            DisplayText = displayText;
            Children = new List<TreeNodeWeb>();
            ContextMenu = new MenuCommandCollection();
            MightHaveChildren = true;
        }

        public string ID { get; set; }
        public string DisplayText { get; set; }
        public string IconUrl { get; set; }
        public bool HasCheckBox { get; set; }
        public TreeCheckedState CheckedState { get; set; }
        public bool IsThreeStateParent { get; set; }
        public bool IsSortedByText { get; set; }
        public bool IsInitiallyExpanded { get; set; }
        public bool MightHaveChildren { get; set; }
        public List<TreeNodeWeb> Children { get; private set; }
        public MenuCommandCollection ContextMenu { get; private set; }

        public override string ToString()
        {
            string sText = "[" + ID + " \"" + DisplayText + "\"";
            if (HasCheckBox) sText += " " + CheckedState + (IsThreeStateParent ? " three-state" : "");
            if (!MightHaveChildren) sText += " leaf";
            if (IsInitiallyExpanded) sText += " expanded";
            if (ContextMenu.Count > 0) sText += " menu=" + string.Join(",", ContextMenu.Select(m => m.RuleId));
            foreach (TreeNodeWeb oChild in Children) sText += " " + oChild;
            return sText + "]";
        }
    }

    public class TreeSelectionState
    {
        public string ActionNodeId { get; set; }
        public List<string> CheckedNodeIds { get; set; }
        public List<string> UncheckedNodeIds { get; set; }
        public override string ToString()
        {
            return ActionNodeId + string.Concat(CheckedNodeIds.Select(i => " +" + i)) + string.Concat(UncheckedNodeIds.Select(i => " -" + i));
        }
    }

    public class Tree : WebControl, IValueControl
    {
        private TreeSelectionState m_State = new TreeSelectionState { ActionNodeId = "", CheckedNodeIds = new List<string>(), UncheckedNodeIds = new List<string>() };
        private readonly TreeNodeWeb m_Root = new TreeNodeWeb("", "");

        public TreeNodeWeb RootNode { get { return m_Root; } }
        public bool CascadeChecks { get; set; }
        public bool ShowRootNode { get; set; }
        public string OnSelectRuleId { get; set; }
        public string OnNeedsChildrenRuleId { get; set; }
        public object Value { get { return m_State; } set { m_State = (TreeSelectionState)value; } }
    }

    /// <summary>The state of a grid: its rows and the user's changes since the last rule.</summary>
    public class GridState
    {
        public class GridCell { public object Value { get; set; } }
        public class GridRow
        {
            public Dictionary<string, GridCell> Cells { get; private set; }
            public GridRow() { Cells = new Dictionary<string, GridCell>(); }
        }

        private DataTable m_Table = new DataTable();
        public object DataSource { get { return m_Table.DefaultView; } }
        public object SelectedKey { get; set; }
        public List<GridRow> AddedRows { get; private set; }
        public List<GridRow> UpdatedRows { get; private set; }
        public List<string> DeletedKeys { get; private set; }

        public GridState() { ClearChanges(); }

        public Result AddData(DataTable data)
        {
            m_Table = data;
            return Result.Success;
        }

        public void ClearChanges()
        {
            AddedRows = new List<GridRow>();
            UpdatedRows = new List<GridRow>();
            DeletedKeys = new List<string>();
        }
    }

    public class Grid : WebControl, IValueControl
    {
        private GridState m_State = new GridState();
        public string Columns { get; set; }
        public string KeyColumn { get; set; }
        public string Title { get; set; }
        public string Rule { get; set; }
        public bool CanAdd { get; set; }
        public bool CanEdit { get; set; }
        public bool CanDelete { get; set; }
        public GridState State { get { return m_State; } }
        public object Value { get { return m_State; } set { m_State = (GridState)value; } }
        public Result AddData(DataTable data) { return m_State.AddData(data); }
    }

    /// <summary>One tab of a tab pane; its content is a view loaded at run time.</summary>
    public class TabPage : Control, INamingContainer
    {
        public void LoadContent(string url)
        {
            Controls.Clear();
            Controls.Add(Page.LoadControl(url));
        }
    }

    public class TabPane : WebControl
    {
        public string Tabs { get; set; }
        public List<TabPage> Pages { get { return Controls.OfType<TabPage>().ToList(); } }

        protected override void CreateChildControls()
        {
            foreach (string sTab in (Tabs ?? "").Split(',')) Controls.Add(new TabPage { ID = sTab });
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }
    }

    /// <summary>Walks a control tree.</summary>
    public static class ControlTree
    {
        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control oChild in root.Controls)
            {
                yield return oChild;
                foreach (Control oDescendant in All(oChild)) yield return oDescendant;
            }
        }
    }

    #region Page commands

    /// <summary>A command the applet sends to the browser; the host prints it.</summary>
    public abstract class PageCommand
    {
        protected readonly List<object> m_Data;
        internal VisualApplet Sender;
        protected PageCommand(params object[] data) { m_Data = data.ToList(); }
        internal virtual void Apply() { }
        public override string ToString() { return "command " + GetType().Name + " " + string.Join(" ", m_Data); }
    }

    public class CmdShowMessageBox
    {
        public enum MessageBoxType { Info, Error, YesNo }
        public enum MessageBoxButton { OK, Yes, No }
    }

    public class CmdNoMoreTreeNodes : PageCommand { public CmdNoMoreTreeNodes(string treeId, string nodeId) : base(treeId, nodeId) { } }
    public class CmdAddTreeNode : PageCommand
    {
        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node) : base(treeId, parentNodeId, node) { }
        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node, bool append) : base(treeId, parentNodeId, node) { }
    }
    public class CmdAddRootTreeNode : PageCommand { public CmdAddRootTreeNode(string treeId, TreeNodeWeb node) : base(treeId, node) { } }
    public class CmdTreeSelectNode : PageCommand { public CmdTreeSelectNode(string treeId, string nodeId) : base(treeId, nodeId) { } }
    public class CmdTreeDeleteNode : PageCommand { public CmdTreeDeleteNode(string treeId, string nodeId) : base(treeId, nodeId) { } }
    public class CmdTreeReplaceNode : PageCommand { public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node) : base(treeId, nodeId, node) { } }
    public class CmdSetTreeNodeIcon : PageCommand { public CmdSetTreeNodeIcon(string treeId, string nodeId, string iconUrl) : base(treeId, nodeId, iconUrl) { } }
    public class CmdShowTab : PageCommand { public CmdShowTab(string tabPaneId, string tabId, bool show) : base(tabPaneId, tabId, show) { } }
    public class CmdOpenNonWelririxWindow : PageCommand { public CmdOpenNonWelririxWindow(string url, int width, int height, bool modal) : base(url, width, height) { } }

    /// <summary>The browser resets the tree's lists of checked and unchecked nodes.</summary>
    public class CmdTreeResetStateChangeList : PageCommand
    {
        public CmdTreeResetStateChangeList(string treeId) : base(treeId) { }
        internal override void Apply()
        {
            var oState = (TreeSelectionState)Sender.GetControlValue((string)m_Data[0]);
            oState.CheckedNodeIds.Clear();
            oState.UncheckedNodeIds.Clear();
        }
    }

    /// <summary>The browser adds the selections to the drop-down box.</summary>
    public class CmdSetDropDownBoxSelections : PageCommand
    {
        public CmdSetDropDownBoxSelections(string controlId) : base(controlId) { }
        public void AddSelection(string text, string value) { m_Data.Add(text + "=" + value); }
        internal override void Apply()
        {
            var oDropDown = (DropDownBox)Sender.FindControl((string)m_Data[0]);
            foreach (string sItem in m_Data.Skip(1).Cast<string>())
                oDropDown.AddItem(new DropDownItem(sItem.Split('=')[0], sItem.Split('=')[1], null));
        }
    }

    #endregion Page commands
}
