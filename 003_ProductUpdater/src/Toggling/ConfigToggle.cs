/*
 * Each toggle is a distinct subclass so Configuration can key it by type; the subclasses add
 * nothing but a type name over the fixed on or off value.
 */
namespace Toggling
{
    /// <summary>
    /// A switch holding the value it is made with.
    /// </summary>
    public abstract class ConfigToggle
    {
        protected ConfigToggle(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Read-only after construction, so a toggle's state is set once; changing it takes adding
        /// a new instance.
        /// </summary>
        public bool IsEnabled { get; }
    }

    public class FreeFvdConfigToggle : ConfigToggle
    {
        public FreeFvdConfigToggle(bool isEnabled) : base(isEnabled)
        {
        }
    }

    public class FreeFvdForWebDownloaderConfigToggle : ConfigToggle
    {
        public FreeFvdForWebDownloaderConfigToggle(bool isEnabled) : base(isEnabled)
        {
        }
    }

    public class GrowthTeamConfigToggle : ConfigToggle
    {
        public GrowthTeamConfigToggle(bool isEnabled) : base(isEnabled)
        {
        }
    }

    public class SendCrashesConfigToggle : ConfigToggle
    {
        public SendCrashesConfigToggle(bool isEnabled) : base(isEnabled)
        {
        }
    }
}
