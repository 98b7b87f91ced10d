// STAND-IN for the application platform (the host program the Reports applets run in): results,
// helpers, the signed-in user, and the business components the Reports code creates by moniker
// (event, event handler, attachment, employee, correspondence setup), plus the SSRS report server
// proxy. Only the members the Reports code calls; records are kept in memory or read from the
// stand-in data file (setting StubDataFile). Writes are reported on the host's output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, NoDataFound, Warning, Validation, Error }

    /// <summary>The outcome of an operation; results are added with + and the worst severity wins.</summary>
    public class Result
    {
        public static Result Success { get { return new Result(0, ResultSeverity.Success, ""); } }
        public static Result NoDataFound { get { return new Result(0, ResultSeverity.NoDataFound, "No data found."); } }

        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Message { get; private set; }

        public Result(long code, ResultSeverity severity, string message) { Code = code; Severity = severity; Message = message ?? ""; }
        public Result(long code, ResultSeverity severity, Exception ex) : this(code, severity, ex.ToString()) { }
        public Result(long code, string message) : this(code, ResultSeverity.Error, message) { }
        public Result(object source, long code, ResultSeverity severity, string message) : this(code, severity, message) { }

        /// <summary>Success, or success with no data found.</summary>
        public bool IsSuccess { get { return Severity <= ResultSeverity.NoDataFound; } }
        public bool IsNoDataFound { get { return Severity == ResultSeverity.NoDataFound; } }
        public bool HasFailed { get { return Severity >= ResultSeverity.Validation; } }

        public void Assert()
        {
            if (HasFailed) throw new ResultException(this);
        }

        public static Result operator +(Result a, Result b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return b.Severity > a.Severity ? b : a;
        }

        public override string ToString() { return Severity + " " + Code + " " + Message; }
    }

    public class ResultException : Exception
    {
        public Result Result { get; private set; }
        public ResultException(Result result) : base(result.Message) { Result = result; }
    }

    public static class NullDefault
    {
        public const string StringDefault = "";
    }

    public static class Converter
    {
        public static string CastToString(object o) { return o == null || o is DBNull ? NullDefault.StringDefault : Convert.ToString(o); }
        public static int CastToInt(object o) { return o == null || o is DBNull || Convert.ToString(o) == "" ? 0 : Convert.ToInt32(o); }
    }

    public class Moniker
    {
        public string MonikerName { get; private set; }
        public Moniker(string name) { MonikerName = name; }
        /// <summary>The component part of an applet moniker: its last segment.</summary>
        public static string GetCompName(string moniker) { return moniker.Split('.').Last(); }
        /// <summary>The product family of an applet moniker: the segment before the component.</summary>
        public static string GetFamilyName(string moniker) { var parts = moniker.Split('.'); return parts.Length > 1 ? parts[parts.Length - 2] : moniker; }
    }

    public interface IWelririxEvent
    {
        string BusinessObjectName { set; }
        string Name { set; }
        string ProductFamilyName { set; }
        string PageName { set; }
        string MethodSignature { get; set; }
        string DefaultMethodPrefix { set; }
        Result LoadByID();
        Result Add();
        Result Update();
    }

    public interface IEventHandler
    {
        object HandlerKey { get; }
        string SourceCode { get; }
        Result Delete();
    }

    /// <summary>An event definition, kept by business object, family, page and name.</summary>
    public class WelririxEvent : IWelririxEvent
    {
        private static readonly Dictionary<string, string> s_Signatures = new Dictionary<string, string>();
        private string m_sBo, m_sName, m_sFamily, m_sPage;
        public string BusinessObjectName { set { m_sBo = value; } }
        public string Name { set { m_sName = value; } }
        public string ProductFamilyName { set { m_sFamily = value; } }
        public string PageName { set { m_sPage = value; } }
        public string MethodSignature { get; set; }
        public string DefaultMethodPrefix { get; set; }
        private string Key { get { return m_sFamily + "." + m_sBo + "." + m_sPage + "." + m_sName; } }

        public Result LoadByID()
        {
            string signature;
            if (!s_Signatures.TryGetValue(Key, out signature)) return Result.NoDataFound;
            MethodSignature = signature;
            return Result.Success;
        }
        public Result Add() { return Store("added"); }
        public Result Update() { return Store("updated"); }
        private Result Store(string what)
        {
            s_Signatures[Key] = MethodSignature;
            AppletHost.Log("store event " + Key + " " + what + ": " + MethodSignature);
            return Result.Success;
        }
    }

    /// <summary>An event handler (formula), kept by its method name, which is also its key.</summary>
    public class EventHandler : IEventHandler
    {
        private static readonly Dictionary<string, string> s_Sources = new Dictionary<string, string>();
        public object HandlerKey { get; private set; }
        public string SourceCode { get; private set; }

        public static void Save(string methodName, string sourceCode)
        {
            s_Sources[methodName] = sourceCode;
            AppletHost.Log("store handler " + methodName + ": " + sourceCode);
        }

        public Result LoadByMethodName(string methodName)
        {
            string source;
            if (methodName == null || !s_Sources.TryGetValue(methodName, out source)) return Result.NoDataFound;
            HandlerKey = methodName;
            SourceCode = source;
            return Result.Success;
        }

        public Result Delete()
        {
            s_Sources.Remove((string)HandlerKey);
            AppletHost.Log("store handler " + HandlerKey + " deleted");
            return Result.Success;
        }
    }
}

namespace Welririx.Core.AppRuntime
{
    public static class ServerApplication
    {
        public static void LogEntry(string category, Result result) { AppletHost.Log("log " + category + ": " + result.Message); }
    }
}

namespace Welririx.Core.AccessControl
{
    public interface IAccessUser
    {
        bool HasPurchasedServerLicense(string license);
        bool IsReportAuthor { get; }
        string UserName { get; }
    }

    /// <summary>The signed-in user: name and report-author flag from the settings. It stands in
    /// for the licence server too, which here refuses every server licence.</summary>
    public class StandInUser : IAccessUser
    {
        public bool HasPurchasedServerLicense(string license) { return false; }
        public bool IsReportAuthor { get { return string.Equals(ServerApplication.Setting("IsReportAuthor"), "true", StringComparison.OrdinalIgnoreCase); } }
        public string UserName { get { return ServerApplication.Setting("UserName"); } }
    }
}

namespace Welririx.Core.Configuration
{
    /// <summary>The values of an enumeration with their display texts.</summary>
    public class EnumerationUtil : IEnumerable
    {
        private readonly Type m_EnumType;
        public EnumerationUtil(Type enumType) { m_EnumType = enumType; }
        public string GetDisplayText(Enum value) { return value.ToString(); }
        public IEnumerator GetEnumerator() { return Enum.GetValues(m_EnumType).GetEnumerator(); }
    }
}

namespace Welririx.Core.Attachments
{
    public class Catalog { public string CatalogID { get; set; } }

    public interface IAttachment
    {
        int AttachmentKey { get; set; }
        string AttachmentID { get; }
        Catalog Catalog { get; }
        Result Load();
    }

    public interface IAttachmentLinkCollection
    {
        int Count { get; }
        object this[int index] { get; }
    }

    public class AttachmentInfo
    {
        public string Bind { get; set; }
        public string Moniker { get; set; }
        public string MainKey { get; set; }
        public string KeyType { get; set; }
    }

    /// <summary>An attachment, loaded by key from the stand-in data (ATTACHMENT elements).</summary>
    public class Attachment : IAttachment
    {
        public int AttachmentKey { get; set; }
        public string AttachmentID { get; private set; }
        public Catalog Catalog { get; private set; }

        public Result Load()
        {
            XElement oRecord = ServerApplication.StubData.Elements("ATTACHMENT")
                .FirstOrDefault(a => (string)a.Attribute("key") == AttachmentKey.ToString());
            if (oRecord == null) return Result.NoDataFound;
            AttachmentID = (string)oRecord.Attribute("id");
            Catalog = new Catalog { CatalogID = (string)oRecord.Attribute("catalog") };
            return Result.Success;
        }
    }

    public class AttachmentLinkCollection : List<object>, IAttachmentLinkCollection
    {
        object IAttachmentLinkCollection.this[int index] { get { return this[index]; } }
    }
}

namespace Welririx.Resources
{
    using Welririx.Core.Attachments;

    public interface IEmployee { IAttachmentLinkCollection Attachments { get; } }
    public interface IEmployeeAttachment { IAttachment Attachment { get; } }

    public class Employee : IEmployee
    {
        private readonly AttachmentLinkCollection m_Attachments = new AttachmentLinkCollection();
        public IAttachmentLinkCollection Attachments { get { return m_Attachments; } }
    }

    public class EmployeeAttachment : IEmployeeAttachment
    {
        public IAttachment Attachment { get; set; }
    }
}

namespace Welririx.Core.Correspondence
{
    public interface ICorrespondenceProcessSetup
    {
        object CorrespondenceProcessSetupKey { get; }
        string Name { get; }
        Result GetCorrespondenceSetupByTypeId(int typeId);
    }

    /// <summary>A correspondence process setup, one per correspondence type, kept in memory.</summary>
    public class CorrespondenceProcessSetup : ICorrespondenceProcessSetup
    {
        private static readonly Dictionary<int, CorrespondenceProcessSetup> s_Setups = new Dictionary<int, CorrespondenceProcessSetup>();
        public object CorrespondenceProcessSetupKey { get; private set; }
        public string Name { get; private set; }

        public Result GetCorrespondenceSetupByTypeId(int typeId)
        {
            CorrespondenceProcessSetup oSetup;
            if (!s_Setups.TryGetValue(typeId, out oSetup)) return new Result(-1, ResultSeverity.Error, "No correspondence process setup of type " + typeId + ".");
            CorrespondenceProcessSetupKey = oSetup.CorrespondenceProcessSetupKey;
            Name = oSetup.Name;
            return Result.Success;
        }

        public static void Save(int typeId, string name)
        {
            s_Setups[typeId] = new CorrespondenceProcessSetup { CorrespondenceProcessSetupKey = typeId * 100 + 1, Name = name };
            AppletHost.Log("store correspondence setup " + typeId + ": " + name);
        }
    }
}

namespace Welririx.Core.Report.Management.ReportProviders
{
    /// <summary>STAND-IN for the SSRS report server's web service: keeps the remote-errors setting
    /// per web service url; a url that is not an absolute http(s) address cannot be reached.</summary>
    public class SSRSServicesProxy
    {
        private static readonly Dictionary<string, bool> s_RemoteErrors = new Dictionary<string, bool>();
        private readonly Uri m_Url;

        public SSRSServicesProxy(string webServiceUrl)
        {
            if (!Uri.TryCreate(webServiceUrl, UriKind.Absolute, out m_Url) || !m_Url.Scheme.StartsWith("http"))
                throw new InvalidOperationException("The report server at '" + webServiceUrl + "' cannot be reached.");
        }

        public bool EnableRemoteErrors
        {
            set
            {
                s_RemoteErrors[m_Url.AbsoluteUri] = value;
                AppletHost.Log("ssrs " + m_Url.AbsoluteUri + " EnableRemoteErrors=" + value);
            }
        }
    }
}
