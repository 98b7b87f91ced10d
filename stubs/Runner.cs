// STAND-IN for the host program's part (the platform that runs applets in the browser): runs
// inside the ASP.NET application domain over src/ and plays the user's typed commands against the
// open applets, returning what they sent back.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    public class Runner : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        /// <summary>Overrides settings with "key=value" arguments.</summary>
        public void Configure(string[] arguments)
        {
            foreach (string sArgument in arguments.Where(a => a.Contains("=")))
                ServerApplication.Settings[sArgument.Substring(0, sArgument.IndexOf('='))] = sArgument.Substring(sArgument.IndexOf('=') + 1);
            ServerApplication.Reset();
        }

        /// <summary>Runs one typed command and returns the lines it printed.</summary>
        public string Execute(string line)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
            try
            {
                // words are separated by blanks; a word in double quotes may hold blanks
                var aWords = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>().ToList();
                string[] aArgs = aWords.Skip(1).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
                string sRest = aWords.Count > 1 ? line.Substring(aWords[1].Index + aWords[1].Length).Trim() : "";
                if (aWords.Count > 0) Report(Dispatch(aWords[0].Value, aArgs, sRest));
            }
            catch (Exception ex)
            {
                AppletHost.Log("exception " + (ex is TargetInvocationException ? ex.InnerException : ex));
            }
            return string.Join(Environment.NewLine, AppletHost.Drain());
        }

        private static void Report(Result result)
        {
            if (result != null && !result.IsSuccess) AppletHost.Log("result " + result);
        }

        private static VisualApplet Active
        {
            get
            {
                if (AppletHost.Active == null) throw new InvalidOperationException("No applet is open.");
                return AppletHost.Active;
            }
        }

        private static Result Dispatch(string command, string[] args, string rest)
        {
            switch (command)
            {
                case "open":
                    return AppletHost.Open((VisualApplet)Activator.CreateInstance(typeof(Runner).Assembly.GetType(args[0], true)));
                case "set":
                    // the rest of the line after the id is the value
                    Control(args[0]).Value = rest;
                    return Result.Success;
                case "tree":
                    Active.SetControlValue("tree", new TreeSelectionState
                    {
                        ActionNodeId = args[0],
                        CheckedNodeIds = args.Skip(1).Where(a => a.StartsWith("+")).Select(a => a.Substring(1)).ToList(),
                        UncheckedNodeIds = args.Skip(1).Where(a => a.StartsWith("-")).Select(a => a.Substring(1)).ToList()
                    });
                    return Result.Success;
                case "grid":
                    return EditGrid(((Grid)Control(args[0])).State, args[1], args.Skip(2).ToArray());
                case "rule":
                    return Rule(Active, args[0], args.Skip(1).ToArray());
                case "answer":
                    var oHandler = AppletHost.PendingAnswer;
                    AppletHost.PendingAnswer = null;
                    return oHandler == null ? Result.Success : oHandler(args.Length > 0 ? args[0] : "");
                case "return":
                    var oChild = Active as PlatformChildApplet;
                    if (oChild == null) throw new InvalidOperationException("The active applet is no stand-in child.");
                    return oChild.Return(args);
                case "show":
                    foreach (Control oControl in ControlTree.All(Active.Page).Where(c => c.ID != null && c.GetType().Namespace == typeof(Tree).Namespace))
                        if (args.Length == 0 || string.Equals(oControl.ID, args[0], StringComparison.OrdinalIgnoreCase))
                            AppletHost.Log("control " + oControl.UniqueID + " " + oControl.GetType().Name + " " + Describe(oControl));
                    return Result.Success;
                default:
                    throw new InvalidOperationException("Unknown command " + command);
            }
        }

        private static IValueControl Control(string id)
        {
            var oControl = Active.FindControl(id) as IValueControl;
            if (oControl == null) throw new InvalidOperationException("No control " + id);
            return oControl;
        }

        private static string Describe(Control control)
        {
            string sText = control.Visible ? "" : "hidden ";
            var oWebControl = control as System.Web.UI.WebControls.WebControl;
            if (oWebControl != null && !oWebControl.Enabled) sText += "Enabled=false ";
            if (oWebControl != null && oWebControl.Style["display"] == "none") sText += "display:none ";
            var oValue = control as IValueControl;
            if (oValue != null && !(oValue.Value is GridState)) sText += "= " + oValue.Value;
            var oDropDown = control as DropDownBox;
            if (oDropDown != null) sText += " items=" + string.Join(",", oDropDown.Items.Select(i => i.Value));
            var oButton = control as Button;
            if (oButton != null) sText += "menu=" + string.Join(",", oButton.ContextMenu);
            var oGrid = control as Grid;
            if (oGrid != null)
            {
                sText += "\"" + oGrid.Title + "\"";
                foreach (DataRowView oRow in (DataView)oGrid.State.DataSource)
                    sText += " [" + string.Join("|", oRow.Row.ItemArray) + "]";
            }
            return sText;
        }

        private static Result EditGrid(GridState state, string action, string[] args)
        {
            GridState.GridRow oRow = new GridState.GridRow();
            foreach (string sCell in args.Where(a => a.Contains("=")))
                oRow.Cells[sCell.Substring(0, sCell.IndexOf('='))] = new GridState.GridCell { Value = sCell.Substring(sCell.IndexOf('=') + 1) };
            switch (action)
            {
                case "select": state.SelectedKey = args[0]; break;
                case "add": state.AddedRows.Add(oRow); break;
                case "update": state.UpdatedRows.Add(oRow); break;
                case "delete": state.DeletedKeys.Add(args[0]); break;
                case "cell":
                    DataRow oDataRow = ((DataView)state.DataSource)[Convert.ToInt32(args[0])].Row;
                    foreach (var oCell in oRow.Cells) oDataRow[oCell.Key] = oCell.Value.Value;
                    break;
                default: throw new InvalidOperationException("Unknown grid action " + action);
            }
            return Result.Success;
        }

        /// <summary>Calls a public rule of the applet; the grids' change lists are then spent.</summary>
        private static Result Rule(VisualApplet applet, string name, string[] args)
        {
            MethodInfo oMethod = applet.GetType().GetMethods().FirstOrDefault(m => m.Name == name
                && (m.GetParameters().Length == args.Length || m.GetParameters().Any(p => p.ParameterType == typeof(object[]))));
            if (oMethod == null) throw new InvalidOperationException("No rule " + name);
            object[] aArguments = oMethod.GetParameters().Length == 1 && oMethod.GetParameters()[0].ParameterType == typeof(object[])
                ? new object[] { args.Cast<object>().ToArray() } : args;
            object oResult = oMethod.Invoke(applet, aArguments);
            if (applet.Page != null)
                foreach (Grid oGrid in ControlTree.All(applet.Page).OfType<Grid>()) oGrid.State.ClearChanges();
            return oResult as Result;
        }
    }
}
