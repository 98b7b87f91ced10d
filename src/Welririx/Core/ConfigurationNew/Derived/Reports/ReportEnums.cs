namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// How a report is located and run. Stored by name, so members must not be renamed.
    /// </summary>
    public enum ReportType
    {
        SSRSReport,
        SSRSDorverenReport,
        CrystalEmbeddedReport,
        UrlReport,
        FileSystemReport,
        AttachmentReport,
        CorrespondanceReport,
        FormulaReport,
        DorverenReport
    }

    /// <summary>
    /// The types offered on the General page. The chosen name is parsed as a ReportType, so
    /// every member except EntitlementsAwarded must also be a ReportType name.
    /// </summary>
    public enum GeneralReportType
    {
        SSRSDorverenReport,
        CrystalEmbeddedReport,
        CorrespondanceReport,
        EntitlementsAwarded
    }

    public enum ReportOutput
    {
        Dataset,
        Pdf,
        Excel,
        Word
    }

    public enum KeywordReportOutput
    {
        Html,
        Pdf
    }

    public enum ReportEmailDeliveryMethod
    {
        Attachment,
        Link
    }

    public enum CrystalReportsVersion
    {
        CrystalReportsXI,
        CrystalReports2008
    }

    public enum AdHocReportsReportTypes
    {
        None,
        Crystal,
        Xslt
    }
}
