namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Ids of the SpecialDocumentTypeSet rows: the kinds of form a special document is.
    /// </summary>
    public static class PlatformSpecialDocumentTypeConsts
    {
        public const long Certificate = 1;

        public const long TempCertificateIssueOperation = 2;

        public const long TimeResolution = 3;
    }

    /// <summary>
    /// Names of the registers in the report log.
    /// </summary>
    public static class LogReportConsts
    {
        public const string RegisterCar = "RegisterCar";
    }
}
