using System;
using System.Collections.Generic;
using System.Linq;

namespace FmUpdater
{
    /// <summary>
    /// The features that are off unless the command line names them (see IncompleteFeature).
    /// Adding a feature of a type already added replaces it.
    /// </summary>
    public static class IncompleteFeatures
    {
        private static readonly Dictionary<Type, IncompleteFeature> Features = new Dictionary<Type, IncompleteFeature>();

        public static void Add(IncompleteFeature feature)
        {
            Features[feature.GetType()] = feature;
        }

        public static bool IsEnabled<T>() where T : IncompleteFeature
        {
            IncompleteFeature feature;
            return Features.TryGetValue(typeof(T), out feature) && feature.IsEnabled;
        }

        public static string GetReport()
        {
            return string.Join(Environment.NewLine,
                Features.Values.Select(f => string.Format("{0}: {1}", f.Name, f.IsEnabled ? "on" : "off")));
        }
    }
}
