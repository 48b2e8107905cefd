using System;

namespace norvito
{
    /// <summary>
    /// Filter-by-example matcher: any property left null in the filter acts as a wildcard, so a
    /// filter with every property null matches every non-null target.
    /// </summary>
    public static class ObjectComparer
    {
        /// <summary>
        /// Compares two objects of the same type, only checking properties that are not null in the filter object
        /// </summary>
        /// <typeparam name="T">Type of objects to compare</typeparam>
        /// <param name="filter">Object containing filter values (null properties are ignored)</param>
        /// <param name="target">Object to compare against the filter</param>
        /// <returns>True if all non-null properties in the filter match the target object's values</returns>
        public static bool MatchesFilter<T>(T filter, T target)
        {
            // A null filter or target never matches, even when both are null.
            if (filter == null || target == null)
                return false;

            // Get all properties of the type
            var properties = typeof(T).GetProperties();

            // Check each property
            foreach (var prop in properties)
            {
                // Get filter value
                var filterValue = prop.GetValue(filter);

                // If filter value is not null, check for match
                if (filterValue != null)
                {
                    // Equals is used rather than ==, so boxed value-type properties compare by
                    // value and strings by content; string comparison stays case-sensitive.
                    var targetValue = prop.GetValue(target);

                    // If values don't match, return false
                    if (!Equals(filterValue, targetValue))
                        return false;
                }
            }

            // All specified properties matched
            return true;
        }
    }
}
