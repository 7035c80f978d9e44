using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Certificate
{
    /// <summary>
    /// Which special marks an inspectorate may choose from.
    /// </summary>
    public class CertificateSpecialMarkQueryParam : BaseQueryParam
    {
        public int InspectorateCode { get; set; }

        public bool IsMain { get; set; }

        public bool IsCentralizedCertificateSpecialMarkReference { get; set; }
    }
}
