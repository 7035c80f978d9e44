namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// The signed-in user's context, set by the program that uses the library.
    /// </summary>
    public static class Current
    {
        public static long Inspectorate_Id { get; set; }
    }
}
