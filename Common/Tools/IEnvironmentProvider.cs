namespace Common.Tools
{
    /// <summary>
    /// Tells which backend (staging or production) the program talks to.
    /// </summary>
    public interface IEnvironmentProvider
    {
        ApplicationEnvironment GetEnvironment();
    }
}
