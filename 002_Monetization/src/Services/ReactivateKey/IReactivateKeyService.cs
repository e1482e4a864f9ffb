using Common.Tools;

namespace Monetization.Services.ReactivateKey
{
    /// <summary>
    /// The host's key reactivation: it sees each key check result and reactivates a key on request.
    /// </summary>
    public interface IReactivateKeyService
    {
        void HandleKeyValidationResult(KeyValidationResult keyValidationResult);

        bool TryReactivateKey(string key);
    }
}
