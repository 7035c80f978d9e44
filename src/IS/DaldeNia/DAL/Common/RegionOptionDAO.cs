/*
 * Reads region settings stored as text by id and gives one back as an int.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// Region settings (RegionOptionSet), read by id.
    /// </summary>
    public class RegionOptionDAO : AbstractDAO<RegionOption>
    {
        public RegionOptionDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public int GetIntOption(long id)
        {
            // Convert.ToInt32 returns 0 for a null Value and throws FormatException for text that
            // is not a whole number.
            return Convert.ToInt32(GetById(id).Value);
        }
    }
}
