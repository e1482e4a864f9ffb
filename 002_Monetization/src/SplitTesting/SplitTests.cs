using System;
using System.Collections.Concurrent;

namespace SplitTesting
{
    /// <summary>
    /// The split tests this user takes part in, each with the group the user was put in.
    /// </summary>
    public static class SplitTests
    {
        private static readonly ConcurrentDictionary<Type, SplitTestGroup> Groups = new ConcurrentDictionary<Type, SplitTestGroup>();

        public static void Add<T>(SplitTestGroup group)
        {
            Groups[typeof(T)] = group;
        }

        public static void Clear()
        {
            Groups.Clear();
        }

        public static bool WasAdded<T>()
        {
            return Groups.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Throws KeyNotFoundException when the split test was not added.
        /// </summary>
        public static SplitTestGroup GetSplitTestGroupFor<T>()
        {
            return Groups[typeof(T)];
        }
    }
}
