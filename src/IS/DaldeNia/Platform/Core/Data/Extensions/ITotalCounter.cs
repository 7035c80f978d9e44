namespace IS.DaldeNia.Platform.Core.Data.Extensions
{
    /// <summary>
    /// Number of rows a paged query matched before paging.
    /// </summary>
    public interface ITotalCounter
    {
        int Count { get; }
    }

    public class TotalCounter : ITotalCounter
    {
        public TotalCounter(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }
}
