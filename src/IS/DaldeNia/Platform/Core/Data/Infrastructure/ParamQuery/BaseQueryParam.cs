namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Parameters of a list query; a null inspectorate means all of them.
    /// </summary>
    public class BaseQueryParam
    {
        public long? inspectorate_Id { get; set; }
    }

    /// <summary>
    /// One filter of a web list: the value typed and, for numbers and dates, "lt", "gt" or "eq".
    /// </summary>
    public class SearchItem
    {
        public string Value { get; set; }

        public string Comparison { get; set; }
    }
}
