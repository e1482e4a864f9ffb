namespace ProductUpdater.Tools
{
    public interface IRegistrySession : IReadonlyRegistrySession
    {
        /// <summary>Stores an int as a DWORD, anything else as a string (invariant culture).</summary>
        void SetValue<T>(string name, T value);
    }
}
