using Common.Models;

namespace Monetization.Packs
{
    /// <summary>
    /// A pack of the host application that a key unlocks.
    /// </summary>
    public interface IPack
    {
        bool IsInstalled { get; }

        ILicense GetLicense();

        void Activate(string key);
    }
}
