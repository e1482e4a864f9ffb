namespace ProductUpdater.Tools
{
    /// <summary>
    /// One registry key; each session opens it anew and closes it when disposed.
    /// </summary>
    public interface IRegedit
    {
        /// <summary>Opens the key for writing, creating it if missing.</summary>
        IRegistrySession OpenSession();

        /// <summary>Opens the key for reading; a missing key reads as empty.</summary>
        IReadonlyRegistrySession OpenReadonlySession();
    }
}
