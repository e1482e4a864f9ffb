namespace Common.Tools.Utils
{
    /// <summary>
    /// The host's email check.
    /// </summary>
    public interface IEmailValidator
    {
        bool IsEmailValid(string email);
    }
}
