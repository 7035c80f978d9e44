using System;
using System.Runtime.CompilerServices;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// Day bounds for date filters; a null date stays null.
    /// </summary>
    public static class DateHelper
    {
        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime? StartOfDay(this DateTime? date)
        {
            return date.HasValue ? StartOfDay(date.Value) : (DateTime?)null;
        }

        public static DateTime? EndOfDay(this DateTime? date)
        {
            return date.HasValue ? EndOfDay(date.Value) : (DateTime?)null;
        }
    }

    public static class ExceptionHelper
    {
        /// <summary>
        /// Name of the method that calls it.
        /// </summary>
        public static string GetCurrentMethodName([CallerMemberName] string methodName = "")
        {
            return methodName;
        }
    }
}
