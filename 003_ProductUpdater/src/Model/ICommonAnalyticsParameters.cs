namespace ProductUpdater.Model
{
    /// <summary>
    /// Who and where the user is, sent with every web payment.
    /// </summary>
    public interface ICommonAnalyticsParameters
    {
        string UserId { get; }

        string Language { get; }

        string ShortAppName { get; }

        string Country { get; }
    }
}
