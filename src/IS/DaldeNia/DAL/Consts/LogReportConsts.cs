namespace IS.DaldeNia.DAL.Consts
{
    /// <summary>
    /// Names of the certificate registers in the report log.
    /// </summary>
    public static class LogReportConsts
    {
        public const string RegisterTimeResolution = "RegisterTimeResolution";
    }
}
