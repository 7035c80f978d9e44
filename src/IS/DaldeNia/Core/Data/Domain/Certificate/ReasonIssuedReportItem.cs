namespace IS.DaldeNia.Core.Data.Domain.Certificate
{
    /// <summary>
    /// Number of certificates issued for one reason.
    /// </summary>
    public class ReasonIssuedReportItem
    {
        public string ReasonIssued { get; set; }

        public int Count { get; set; }
    }
}
