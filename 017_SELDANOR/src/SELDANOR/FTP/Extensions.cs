/*
 * List helpers the FTP clients use to filter directory listings. Any reports whether a list is
 * non-empty or holds a match. Except returns a new list of the elements the predicate rejects, in
 * their original order, and leaves the source list unchanged.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.FTP
{
    public static class Extensions
    {
        public static bool Any<T>(this List<T> list, Predicate<T> predicate = null) where T : class
        {
            if (predicate == null)
                return list.Count > 0;
            else
                return list.Find(predicate) != null;
        }

        public static List<T> Except<T>(this List<T> list, Predicate<T> predicate) where T : class
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            if (predicate == null)
                throw new ArgumentNullException(nameof(predicate));

            if (list.Count == 0)
                return new List<T>();

            var resultList = new List<T>();
            // An element stays in the result only when the predicate returns false for it, so
            // Except(e => e.Name == "a") keeps every entry not named "a".
            for (var i = 0; i < list.Count; i++)
                if (!predicate(list[i]))
                    resultList.Add(list[i]);

            return resultList;
        }
    }
}
