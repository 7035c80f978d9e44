/*
 * Filters and sorts a sequence already in memory, using property names and text values as a web
 * list sends them. Each name is looked up on T by reflection, ignoring case. WhereDynamic applies
 * the filters one after another through IsMatch. OrderDynamic sorts by the first of sortBy and
 * defaultSortBy that names a property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Filtering and sorting of a loaded list by property names, as the web lists send them.
    /// </summary>
    public static class DynamicQueryExtensions
    {
        /// <summary>
        /// Keeps the items that match every filter; searchByType gives each filter's kind:
        /// "string" (contains, ignoring case), "numeric", "date" or "boolean".
        /// </summary>
        public static IEnumerable<T> WhereDynamic<T>(this IEnumerable<T> source, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            // With no filters or no kinds, the source comes back unchanged and is not enumerated.
            if (searchBy == null || searchBy.Count == 0 || searchByType == null || searchByType.Count == 0)
                return source;
            foreach (var filter in searchBy)
            {
                // A filter is skipped silently when its name is not a public instance property of
                // T or has no kind in searchByType.
                var property = GetProperty<T>(filter.Key);
                string type;
                if (property == null || !searchByType.TryGetValue(filter.Key, out type))
                    continue;
                var item = filter.Value;
                // ToList runs each filter at once, so later filters read an already narrowed list
                // and the result is a List whenever any filter applied.
                source = source.Where(x => IsMatch(property.GetValue(x), type, item)).ToList();
            }
            return source;
        }

        /// <summary>
        /// Sorts by "Name" or "Name DESC"; defaultSortBy is used when sortBy names no property.
        /// </summary>
        public static IEnumerable<T> OrderDynamic<T>(this IEnumerable<T> source, string sortBy, string defaultSortBy)
        {
            // Example: sortBy "Missing" names no property, so defaultSortBy "Fullname DESC" is
            // tried next. If neither names a property, the source is returned unsorted.
            foreach (var sort in new[] { sortBy, defaultSortBy })
            {
                var parts = (sort ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var property = parts.Length > 0 ? GetProperty<T>(parts[0]) : null;
                if (property == null)
                    continue;
                // Any second word other than DESC, such as ASC, sorts ascending, and words after
                // the second are ignored.
                return parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)
                    ? source.OrderByDescending(x => property.GetValue(x))
                    : source.OrderBy(x => property.GetValue(x));
            }
            return source;
        }

        private static PropertyInfo GetProperty<T>(string name)
        {
            // With IgnoreCase, two properties whose names differ only by case make GetProperty
            // throw AmbiguousMatchException.
            return typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        private static bool IsMatch(object value, string type, SearchItem item)
        {
            // An item whose property is null never matches, so it drops out of any filtered list.
            if (value == null || item == null || item.Value == null)
                return false;
            int compared;
            switch (type)
            {
                case "string":
                    // An empty filter text is found in every value and keeps each non-null item.
                    return value.ToString().IndexOf(item.Value, StringComparison.OrdinalIgnoreCase) >= 0;
                case "boolean":
                    // bool.Parse accepts only true or false, in any case; other text throws
                    // FormatException.
                    return Convert.ToBoolean(value) == bool.Parse(item.Value);
                case "numeric":
                    // Both sides use the invariant culture, so "1.5" is one and a half. Text that
                    // is not a number throws.
                    compared = Convert.ToDecimal(value, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(item.Value, CultureInfo.InvariantCulture));
                    break;
                case "date":
                    // Only the date parts are compared, so the time of day on either side does not
                    // matter.
                    compared = Convert.ToDateTime(value).Date.CompareTo(DateTime.Parse(item.Value, CultureInfo.InvariantCulture).Date);
                    break;
                default:
                    // An unknown kind keeps every item with a non-null value.
                    return true;
            }
            // Example: value 5, filter "3" with "gt" gives CompareTo 1, so the item is kept. A
            // null or unknown comparison means equality.
            switch (item.Comparison)
            {
                case "lt":
                    return compared < 0;
                case "gt":
                    return compared > 0;
                default:
                    return compared == 0;
            }
        }
    }
}
