namespace Common.Tools.License
{
    /// <summary>
    /// The host's licence check of a typed key (or e-mail).
    /// </summary>
    public interface ILicenseChecker
    {
        KeyValidationResult CheckKey(string key, bool speedUpOnlyPack = false);
    }
}
