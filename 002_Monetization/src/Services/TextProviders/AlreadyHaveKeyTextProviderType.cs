/*
 * Chooses which key entry texts IAlreadyHaveKeyTextProvidersFactory.Create returns, and SuperSpeed
 * is the only member.
 */
namespace Monetization.Services.TextProviders
{
    public enum AlreadyHaveKeyTextProviderType
    {
        SuperSpeed
    }
}
