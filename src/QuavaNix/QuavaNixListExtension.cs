/*
 * Extension forms of QuavaNixUtility.CopyList. Each passes the list and any filter through
 * unchanged and returns that method's result.
 */
using System.Collections.Generic;

namespace QuavaNix
{
    /// <summary>
    /// QuavaNixUtility's list copies, callable on the list itself.
    /// </summary>
    public static class QuavaNixListExtension
    {
        public static List<T> CopyList<T>(this List<T> origin)
        {
            return QuavaNixUtility.CopyList(origin);
        }

        public static List<T> CopyList<T>(this List<T> origin, HashSet<T> removeSet)
        {
            return QuavaNixUtility.CopyList(origin, removeSet);
        }

        public static List<T> CopyList<T>(this List<T> origin, SystemDelegate.TFunc<T> removeFunc)
        {
            return QuavaNixUtility.CopyList(origin, removeFunc);
        }
    }
}
