using System;

namespace FmUpdater
{
    /// <summary>
    /// A feature that is on when the command line it is made with (the program's own by default)
    /// has an argument of the feature's class name, e.g. <c>/ProductUpdaterPeepholeFeature</c>.
    /// </summary>
    public abstract class IncompleteFeature
    {
        protected IncompleteFeature(string commandLine)
        {
            IsEnabled = Arguments.Parse(commandLine ?? Environment.CommandLine).ArgumentDictionary.ContainsKey(Name);
        }

        public string Name => GetType().Name;

        public bool IsEnabled { get; }
    }

    /// <summary>Writes the diagnostic lines of the Peephole.</summary>
    public class ProductUpdaterPeepholeFeature : IncompleteFeature
    {
        public ProductUpdaterPeepholeFeature(string commandLine = null) : base(commandLine)
        {
        }
    }

    /// <summary>Uses the argument's value (<c>/SpecificCountryFeature=de</c>) as the user's country.</summary>
    public class SpecificCountryFeature : IncompleteFeature
    {
        public SpecificCountryFeature(string commandLine = null) : base(commandLine)
        {
        }
    }

    /// <summary>Uses the argument's value (<c>/SpecificLocalizationFeature=fr-FR</c>) as the UI culture.</summary>
    public class SpecificLocalizationFeature : IncompleteFeature
    {
        public SpecificLocalizationFeature(string commandLine = null) : base(commandLine)
        {
        }
    }
}
