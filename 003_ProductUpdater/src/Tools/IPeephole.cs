namespace ProductUpdater.Tools
{
    /// <summary>
    /// Diagnostic output.
    /// </summary>
    public interface IPeephole
    {
        void WriteLine(string line);
    }
}
