namespace IS.DaldeNia.Platform.DAL.Common.Common.Interface
{
    /// <summary>
    /// DAO that keeps a reference list in memory; Load fills it.
    /// </summary>
    public interface IChacheDAO
    {
        void Load();
    }
}
