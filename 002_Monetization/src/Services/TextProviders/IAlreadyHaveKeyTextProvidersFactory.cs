namespace Monetization.Services.TextProviders
{
    /// <summary>
    /// The host's texts for the key entry shown by the one-click flow.
    /// </summary>
    public interface IAlreadyHaveKeyTextProvidersFactory
    {
        IKeyValidationTextProvider Create(AlreadyHaveKeyTextProviderType type);
    }
}
