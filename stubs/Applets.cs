// STAND-IN for the platform's applet framework (Welririx.UI.Web): the applet base classes, the
// server application with its settings and configurations (reports, content menu, enumerations),
// and the platform's own child applets that the Report Manager calls by moniker. It plays the
// part of the host program: views are real ASP.NET pages and user controls (Mono's System.Web),
// held in memory per applet; what the applets send back is written to the host's output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Web;
using System.Web.Compilation;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Attachments;
using Welririx.Core.Configuration;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.Correspondence;
using Welririx.Resources;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    public enum PageValidationMode { Enable, Disable }

    /// <summary>What the host prints, the open applets (the last one is active) and the open
    /// message box.</summary>
    public static class AppletHost
    {
        private static readonly List<object> s_Output = new List<object>();
        public static readonly List<VisualApplet> Applets = new List<VisualApplet>();
        internal static EventDelegate PendingAnswer;

        public static VisualApplet Active { get { return Applets.LastOrDefault(); } }
        public static void Log(string line) { s_Output.Add(line); }
        internal static void Add(PageCommand command) { s_Output.Add(command); }

        /// <summary>Runs the platform's part of opening an applet.</summary>
        public static Result Open(VisualApplet applet)
        {
            Applets.Add(applet);
            Result oResult = applet.InitView();
            if (!oResult.HasFailed) oResult += applet.RunInitialLoad();
            if (applet.Page != null)
                foreach (Tree oTree in ControlTree.All(applet.Page).OfType<Tree>().Where(t => t.RootNode.ID != ""))
                    Log("tree " + oTree.ID + " " + oTree.RootNode);
            return oResult;
        }

        /// <summary>The lines of this step; commands take effect in the browser as they go.</summary>
        public static List<string> Drain()
        {
            var aLines = new List<string>();
            foreach (object oEntry in s_Output)
            {
                var oCommand = oEntry as PageCommand;
                aLines.Add(oEntry.ToString());
                try
                {
                    if (oCommand != null) oCommand.Apply();
                }
                catch (Exception ex)
                {
                    aLines.Add("exception " + ex);
                }
            }
            s_Output.Clear();
            return aLines;
        }

        internal static string Format(object[] values)
        {
            return string.Join(" ", (values ?? new object[0]).Select(v => v is object[] ? "(" + Format((object[])v) + ")" : Convert.ToString(v)));
        }
    }

    public class AppletContext
    {
        public class ControlValueList
        {
            private readonly VisualApplet m_Applet;
            internal ControlValueList(VisualApplet applet) { m_Applet = applet; }
            /// <summary>The values posted with the click: a grid posts its state only with a selected row.</summary>
            public object this[string id]
            {
                get { object o = m_Applet.GetControlValue(id); return o is GridState && ((GridState)o).SelectedKey == null ? null : o; }
            }
        }

        internal AppletContext(VisualApplet applet)
        {
            ControlValues = new ControlValueList(applet);
            InstanceId = Guid.NewGuid().ToString();
            Moniker = new Moniker(applet.GetType().FullName);
            SourceID = "";
        }
        public ControlValueList ControlValues { get; private set; }
        public string SourceID { get; internal set; }
        public string InstanceId { get; private set; }
        public Moniker Moniker { get; private set; }
    }

    public class CompList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();
        public object GetByID(string id) { object o; return m_Components.TryGetValue(id, out o) ? o : null; }
        public void Add(object component, string id) { m_Components[id] = component; }
    }

    /// <summary>An applet: its view page, its state, and the platform services it calls.</summary>
    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        internal EventDelegate CloseHandler;
        internal VisualApplet ParentApplet;

        protected VisualApplet()
        {
            CurrentUser = new StandInUser();
            CompList = new CompList();
            VContext = new AppletContext(this);
        }

        #region Platform services
        public Page Page { get; private set; }
        public PageValidationMode PageValidationMode { get; set; }
        public bool IsClean { get; set; }
        public IAccessUser CurrentUser { get; private set; }
        public CompList CompList { get; private set; }
        public AppletContext VContext { get; private set; }
        public string PagePath { get { return "~/" + GetType().Namespace.Replace('.', '/'); } }
        protected virtual string PageUrl { get { return null; } }

        public virtual Result InitView() { return Result.Success; }
        protected virtual Result InitialLoad() { return Result.Success; }
        protected virtual Result InitialLoad(string s) { return Result.Success; }
        internal Result RunInitialLoad() { return InitialLoad(); }
        protected virtual void CleanUpStateSettings() { }
        protected virtual Result SetDefaultValues() { return Result.Success; }
        public virtual Result GridRearrangeClosed(params object[] args) { return Result.Success; }
        public virtual Result DefaultSaveRule() { return Result.Success; }
        public virtual Result InitViewDelegate(string appletid, string moniker, string method, params object[] args) { return Result.Success; }

        public object NewComponent(string typeName) { return ServerApplication.NewComponent(typeName, CurrentUser); }
        public void BeginTransaction(object component) { }
        public Result Commit(object component) { return Result.Success; }
        public Result Rollback(object component) { return Result.Success; }
        #endregion

        #region State
        public object GetStateValue(string key) { object o; return m_State.TryGetValue(key, out o) ? o : null; }
        public T GetStateValue<T>(string key) { object o = GetStateValue(key); return o is T ? (T)o : default(T); }
        public void SaveStateValue(string key, object value) { m_State[key] = value; }
        public void ClearStateValue(string key) { m_State.Remove(key); }
        #endregion

        #region Views
        public Result SetViewPage(string url)
        {
            try
            {
                Page = (Page)BuildManager.CreateInstanceFromVirtualPath(url, typeof(Page));
                Page.Applet = this;
                ((IHttpHandler)Page).ProcessRequest(HttpContext.Current);
            }
            catch (Exception ex)
            {
                return new Result(-1, ResultSeverity.Error, ex);
            }
            AppletHost.Log("view " + url);
            return Result.Success;
        }

        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            Result oResult = SetViewPage(url);
            AppletHost.Log("modal \"" + title + "\" " + width + "x" + height);
            return oResult;
        }

        public void SetViewTabTitle(string title) { AppletHost.Log("title \"" + title + "\""); }

        /// <summary>Loads a user control into a container, in place of what it held.</summary>
        public Result SwapView(string containerId, string url)
        {
            var oContainer = FindControl(containerId) as UserControlContainer;
            if (oContainer == null) return new Result(-1, ResultSeverity.Error, "No container " + containerId + " for " + url);
            try
            {
                Control oView = Page.LoadControl(url);
                oContainer.Controls.Clear();
                oContainer.Controls.Add(oView);
            }
            catch (Exception ex)
            {
                return new Result(-1, ResultSeverity.Error, ex);
            }
            AppletHost.Log("swap " + oContainer.ID + " " + url);
            return Result.Success;
        }
        #endregion

        #region Controls
        /// <summary>Finds a control of the page by id (ignoring case) or by decorated name.</summary>
        public Control FindControl(string id)
        {
            if (Page == null || string.IsNullOrEmpty(id)) return null;
            var aAll = ControlTree.All(Page).ToList();
            return aAll.FirstOrDefault(c => string.Equals(c.ID, id, StringComparison.OrdinalIgnoreCase))
                ?? aAll.FirstOrDefault(c => string.Equals(c.UniqueID, id, StringComparison.OrdinalIgnoreCase));
        }

        public T FindControl<T>(string id) where T : Control { return FindControl(id) as T; }

        /// <summary>The unique name of the control on the current page; null when it is absent.</summary>
        public string GetDecoratedName(string id)
        {
            Control oControl = FindControl(id);
            return oControl == null ? null : oControl.UniqueID;
        }

        private IValueControl FindContaining(string partialId)
        {
            if (Page == null || string.IsNullOrEmpty(partialId)) return null;
            return ControlTree.All(Page).OfType<IValueControl>()
                .FirstOrDefault(c => ((Control)c).UniqueID.IndexOf(partialId, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static T Cast<T>(object value)
        {
            if (value is T) return (T)value;
            if (value == null) return default(T);
            if (typeof(T) == typeof(string)) return (T)(object)Convert.ToString(value);
            if (typeof(T) == typeof(bool)) return (T)(object)Convert.ToBoolean(value);
            return default(T);
        }

        public object GetControlValue(string id) { var o = FindControl(id) as IValueControl; return o == null ? null : o.Value; }
        public T GetControlValue<T>(string id) { return Cast<T>(GetControlValue(id)); }
        public object GetControlValueContaining(string partialId) { var o = FindContaining(partialId); return o == null ? null : o.Value; }
        public T GetControlValueContaining<T>(string partialId) { return Cast<T>(GetControlValueContaining(partialId)); }

        private static Result SetValue(IValueControl control, string name, object value)
        {
            if (control == null) return new Result(-1, ResultSeverity.Error, "No control " + name);
            control.Value = value;
            return Result.Success;
        }

        public Result SetControlValue(string id, object value) { return SetValue(FindControl(id) as IValueControl, id, value); }
        public Result SetControlValueContaining(string partialId, object value) { return SetValue(FindContaining(partialId), partialId, value); }

        /// <summary>Sets a property of a control; "Text" and "TextValue" set its value.</summary>
        public Result SetControlAttribute(string id, string attribute, object value)
        {
            Control oControl = FindControl(id);
            if (oControl == null) return new Result(-1, ResultSeverity.Error, "No control " + id);
            if ((attribute == "Text" || attribute == "TextValue") && oControl is IValueControl)
                return SetValue((IValueControl)oControl, id, Convert.ToString(value));
            var oProperty = oControl.GetType().GetProperty(attribute);
            oProperty.SetValue(oControl, Convert.ChangeType(value, oProperty.PropertyType), null);
            return Result.Success;
        }

        public void SetControlStyle(string id, string style, string value) { ((WebControl)FindControl(id)).Style[style] = value; }
        public void ShowControl(string id, bool show) { FindControl(id).Visible = show; }
        #endregion

        #region Dialogs and child applets
        public string LoadLocalString(string key, params object[] args)
        {
            string sText = null;
            try { sText = new ResourceManager(GetType().Name, GetType().Assembly).GetString(key); }
            catch (MissingManifestResourceException) { }
            sText = sText ?? key;
            return args.Length > 0 ? string.Format(sText, args) : sText;
        }

        /// <summary>Shows a message box; the host's answer goes to onClose as args[0].</summary>
        public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.Info,
            string caption = "", string p4 = "", int width = 0, int height = 0, bool p7 = false, EventDelegate onClose = null,
            CmdShowMessageBox.MessageBoxButton defaultButton = CmdShowMessageBox.MessageBoxButton.OK)
        {
            AppletHost.Log("messagebox " + type + " \"" + caption + "\" \"" + text + "\"");
            AppletHost.PendingAnswer = onClose;
            return Result.Success;
        }

        /// <summary>Opens a child applet: one of this assembly, or a stand-in of a platform applet.</summary>
        public Result CallChildApplet(string moniker, EventDelegate onClose, params object[] args)
        {
            Type oType = GetType().Assembly.GetType(moniker);
            VisualApplet oChild = oType != null && typeof(VisualApplet).IsAssignableFrom(oType)
                ? (VisualApplet)Activator.CreateInstance(oType)
                : new PlatformChildApplet(moniker, args);
            oChild.ParentApplet = this;
            oChild.CloseHandler = onClose;
            AppletHost.Log("child " + moniker + " " + AppletHost.Format(args));
            return AppletHost.Open(oChild);
        }

        /// <summary>Closes this applet and hands the values to the parent's close handler.</summary>
        internal Result Close(object[] values)
        {
            CleanUpStateSettings();
            AppletHost.Applets.Remove(this);
            AppletHost.Log("close " + GetType().FullName + " " + AppletHost.Format(values));
            return CloseHandler != null ? CloseHandler(values) : Result.Success;
        }

        public Result CloseView(bool p) { return Close(new object[0]); }
        #endregion
    }

    public abstract class ChildVisualApplet : VisualApplet
    {
        public Result CloseModalView(bool ok, params object[] values) { return Close(values); }
        public Result CloseModalView(params object[] values) { return Close(values); }
    }

    /// <summary>STAND-IN for a platform applet that the Report Manager opens as a modal child: it
    /// waits for the host's "return" and gives the caller what its close handler reads.</summary>
    public class PlatformChildApplet : ChildVisualApplet
    {
        private readonly string m_sMoniker;
        private readonly object[] m_Args;

        public PlatformChildApplet(string moniker, object[] args) { m_sMoniker = moniker; m_Args = args; }

        public Result Return(string[] values)
        {
            switch (m_sMoniker)
            {
                case "Welririx.Core.DataInput.DirectoryFileSearchApplet":
                    // returns the folder and the chosen file's full path
                    return values.Length < 2 ? CloseModalView() : CloseModalView(values[0], values[0].TrimEnd('\\', '/') + "\\" + values[1]);
                case "Welririx.Core.Attachments.ExistingCatalogsPopupApplet":
                    // links the chosen attachment to the bound employee's attachment collection
                    var oAttachment = new Attachment { AttachmentKey = values.Length > 0 ? Convert.ToInt32(values[0]) : -1 };
                    if (oAttachment.Load().Severity == ResultSeverity.Success)
                        ((AttachmentLinkCollection)((object[])m_Args[0])[1]).Add(new EmployeeAttachment { Attachment = oAttachment });
                    return CloseModalView();
                case "Welririx.Content.Editor.BindEditorApplet":
                    // calls back the requesting applet's UpdateBind(control, property, bind)
                    Result oResult = CloseModalView();
                    if (values.Length == 3) oResult += (Result)ParentApplet.GetType().GetMethod("UpdateBind").Invoke(ParentApplet, values);
                    return oResult;
                case "Welririx.EventMaintenance.CodeEventApplet":
                    // stores the handler's source for the method name (or handler key) it was given
                    if (values.Length > 0) Core.EventHandler.Save(Convert.ToString(m_Args.Length > 5 ? m_Args[4] : m_Args[3]), string.Join(" ", values));
                    return CloseModalView();
                case "Welririx.Core.Correspondence.CorrespondenceSetupApplet":
                    // saves the setup of the correspondence type it was given
                    if (values.Length > 0) CorrespondenceProcessSetup.Save(Convert.ToInt32(m_Args[0]), string.Join(" ", values));
                    return CloseModalView();
                default:
                    return CloseModalView(values);
            }
        }
    }

    #region Server application

    public class ContentConfiguration
    {
        private static XmlTextReader Find(string element, string attribute, string value)
        {
            var oReader = new XmlTextReader(ServerApplication.MapSetting("ContentConfigFile"));
            while (oReader.Read())
                if (oReader.NodeType == XmlNodeType.Element && oReader.Name == element && oReader.GetAttribute(attribute) == value)
                    return oReader;
            return oReader;
        }

        /// <summary>A reader positioned on the GROUPING element of that name.</summary>
        public void FindGroupingNode(string groupingName, out XmlTextReader reader) { reader = Find("GROUPING", "name", groupingName); }

        /// <summary>A reader positioned on the APPLET element of that moniker.</summary>
        public void FindAppletNode(string appletMoniker, out XmlTextReader reader) { reader = Find("APPLET", "mon", appletMoniker); }

        /// <summary>The type and prefix of a page's primary component (PAGE attributes component, prefix).</summary>
        public void GetPrimaryComponent(string appletMoniker, string pageName, out Type entityType, out string entityPrefix)
        {
            XElement oPage = XDocument.Load(ServerApplication.MapSetting("ContentConfigFile")).Descendants("APPLET")
                .Where(a => (string)a.Attribute("mon") == appletMoniker).Elements("PAGE")
                .FirstOrDefault(p => (string)p.Attribute("name") == pageName);
            string sComponent = oPage == null ? null : (string)oPage.Attribute("component");
            entityType = sComponent == null ? null : typeof(ServerApplication).Assembly.GetType(sComponent);
            entityPrefix = oPage == null ? null : (string)oPage.Attribute("prefix");
        }
    }

    public class EnumerationsConfiguration
    {
        public EnumerationUtil GetEnumerationUtil(Type enumType) { return new EnumerationUtil(enumType); }
    }

    public class SystemConfiguration
    {
        public string ApplicationPath { get { return ServerApplication.Path; } }
    }

    public class MonkConfiguration
    {
        public void ClearAgencyRuleHandlerCache() { }
    }

    public static class ServerApplication
    {
        /// <summary>Settings that override web.config's appSettings (the host's key=value arguments).</summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        private static ReportsConfig s_ReportsConfig;
        private static string s_sReportsConfigPath;
        private static DateTime s_ReportsConfigStamp;

        public static string Setting(string key)
        {
            string sValue;
            return Settings.TryGetValue(key, out sValue) ? sValue : WebConfigurationManager.AppSettings[key];
        }

        /// <summary>A path setting: "~/" and relative paths are taken from the site folder.</summary>
        public static string MapSetting(string key)
        {
            string sValue = Setting(key);
            if (string.IsNullOrEmpty(sValue)) return null;
            if (sValue.StartsWith("~/")) sValue = sValue.Substring(2);
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(Path, sValue));
        }

        /// <summary>Forgets the loaded configuration (after the settings changed).</summary>
        public static void Reset() { s_ReportsConfig = null; }

        /// <summary>The application's folder.</summary>
        public static string Path { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>The shared reports configuration: the saved file when there is one, else the
        /// seed file; reloaded when the file changes. Saves go to the saved file.</summary>
        public static ReportsConfig ReportsConfig
        {
            get
            {
                string sSaveFile = MapSetting("ReportsConfigSaveFile") ?? MapSetting("ReportsConfigFile");
                string sFile = File.Exists(sSaveFile) ? sSaveFile : MapSetting("ReportsConfigFile");
                DateTime oStamp = File.GetLastWriteTimeUtc(sFile);
                if (s_ReportsConfig == null || sFile != s_sReportsConfigPath || oStamp != s_ReportsConfigStamp)
                {
                    s_ReportsConfig = ReportsConfig.Load(sFile);
                    s_sReportsConfigPath = sFile;
                    s_ReportsConfigStamp = oStamp;
                }
                s_ReportsConfig.FilePath = sSaveFile;
                return s_ReportsConfig;
            }
        }

        public static ContentConfiguration ContentConfig { get { return new ContentConfiguration(); } }
        public static EnumerationsConfiguration EnumerationsConfig { get { return new EnumerationsConfiguration(); } }
        public static SystemConfiguration SysConfig { get { return new SystemConfiguration(); } }
        public static MonkConfiguration MonkConfig { get { return new MonkConfiguration(); } }

        internal static XElement StubData { get { return XDocument.Load(MapSetting("StubDataFile")).Root; } }

        public static object NewComponent(string typeName) { return NewComponent(typeName, null); }
        public static object NewComponent(string typeName, IAccessUser user)
        {
            return Activator.CreateInstance(typeof(ServerApplication).Assembly.GetType(typeName, true));
        }
    }

    #endregion Server application
}
