using System;
using Common.Tools;
using FmUpdater;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Writes diagnostic lines to standard output, only while ProductUpdaterPeepholeFeature is on
    /// (in either environment).
    /// </summary>
    public class Peephole : IPeephole
    {
        public Peephole(IEnvironmentProvider environment)
        {
        }

        public void WriteLine(string line)
        {
            if (IncompleteFeatures.IsEnabled<ProductUpdaterPeepholeFeature>())
            {
                Console.WriteLine(line);
            }
        }
    }
}
