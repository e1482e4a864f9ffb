namespace Common.Services
{
    /// <summary>
    /// Tells whether the host can run the in-app checkout.
    /// </summary>
    public interface ICompatibilityChecker
    {
        bool IsCompatible();
    }
}
